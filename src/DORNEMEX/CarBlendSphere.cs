/*
 * A serializable sphere with a crush vector; points on its surface count as inside.
 */
using System;
using UnityEngine;

namespace DORNEMEX {
  [Serializable]
  public class CarBlendSphere {
    public Vector3 center;
    public float radius;
    public Vector3 crushVector;

    public bool ContainsPoint(Vector3 p) {
      return (p - center).sqrMagnitude <= radius * radius;
    }
  }
}
