/*
 * Defines a string track id type and its id asset; the public FabricateTrackId builds ids from raw
 * strings.
 */
using System;

[Serializable]
public class TrackId : BaseIdType<string, TrackId>
{
    // needed for serialization
    public TrackId() {}
    protected TrackId(string val) : base(val) {}
    public static TrackId FabricateTrackId(string val) { return new TrackId(val); }
}

public class TrackIdAsset : BaseIdAsset<string, TrackId> {}
