/*
 * Component holding sky, equator and ground colours for ambient lighting.
 */
using UnityEngine;

namespace DORNEMEX
{
  public class AmbientLightData : MonoBehaviour
  {
    public Color SkyColor;
    public Color EquatorColor;
    public Color GroundColor;
  }
}
