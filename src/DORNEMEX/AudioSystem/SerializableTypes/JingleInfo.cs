using System;

namespace DORNEMEX.AudioSystem.SerializableTypes
{
    /// <summary>
    /// One jingle of a category: its FMOD event path, and the id and display name taken from it.
    /// </summary>
    [Serializable]
    public class JingleInfo
    {
        public string FMOD_Event;
        public string displayName;
        [NonSerialized] public string id;
        [NonSerialized] public JingleCategory category;
    }
}
