/*
 * An asset holding an array of blend spheres, eight slots by default.
 */
using UnityEngine;

namespace DORNEMEX {
  [CreateAssetMenu(menuName = "DORNEMEX/Car Blend Sphere Set")]
  public class CarBlendSphereSet : ScriptableObject {
    public CarBlendSphere[] spheres = new CarBlendSphere[8];
  }
}
