/*
 * Persistent singleton component exposing steering rate and lerp tuning values as editable fields.
 */
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX
{
  public class InputParamTester : MonoPersistentSingleton<InputParamTester>
  {
    public float steerRate = 10.0f;
    public float lerpFactor = 0.1f;
    public float returnSteerRate = 10.0f;
    public float returnLerpFactor = 0.1f;
  }
}
