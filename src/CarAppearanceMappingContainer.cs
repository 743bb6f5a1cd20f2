using System;
using System.Collections.Generic;

/// <summary>
/// One persona's entry in the master car appearance map: the looks the persona can drive, the
/// first regular one being its default. An entry with an event set is that event's own look.
/// </summary>
[Serializable]
public class CarAppearanceMappingContainer
{
    [Serializable]
    public class Entry
    {
        public CarAppearanceId appearance;
        /// <summary>
        /// Null for a regular look; set for a look used only at that event.
        /// </summary>
        public EventId eventOnly;
        /// <summary>
        /// Empty when the look needs no unlock.
        /// </summary>
        public string unlockKey;
        public bool ageRestricted;
    }

    public PersonaId personaId;
    public List<Entry> appearances = new List<Entry>();
}
