/*
 * Serializable pair of an FMOD bus path and a default volume, edited in the Unity inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;


namespace DORNEMEX.AudioSystem.SerializableTypes
{
  [Serializable]
  public struct MixerInfo
  {
    public string FMOD_Bus;

    [DelayedAttribute()]
    public float default_volume;
  }
}
