using System;


namespace DORNEMEX.AudioSystem.SerializableTypes
{
  /// <summary>
  /// Used to serialize FMOD string paths using a custom Editor drawer.
  /// </summary>
  [Serializable]
  public struct FMOD_EventWrapper
  {
    /// <summary>
    /// The attribute lets the Unity inspector offer an FMOD event picker for this field, so the
    /// stored value is an FMOD event path rather than free text.
    /// </summary>
    [FMODUnity.EventRef]
    public string FMOD_Event;
  }
}
