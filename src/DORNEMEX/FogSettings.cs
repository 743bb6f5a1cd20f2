using System;

namespace DORNEMEX
{
    /// <summary>
    /// The fog of an event's lighting, kept in a FogInfo asset.
    /// </summary>
    [Serializable]
    public class FogSettings
    {
    }
}
