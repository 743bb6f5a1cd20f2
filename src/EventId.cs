/*
 * A string-valued id type for events; code can make one from any string through FabricateEventId.
 */
using System;

[Serializable]
public class EventId : BaseIdType<string, EventId>
{
    // needed for serialization
    public EventId() {}
    private EventId(string val) : base(val) {}

    public static EventId FabricateEventId(string val) { return new EventId(val); }
}

public class EventIdAsset : BaseIdAsset<string, EventId> {}
