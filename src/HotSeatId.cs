/*
 * A string-valued id type for hot seats, with a matching asset type.
 */
using System;

[Serializable]
public class HotSeatId : BaseIdType<string, HotSeatId>
{
    // needed for serialization
    public HotSeatId() {}
    private HotSeatId(string val) : base(val) {}
}

public class HotSeatIdAsset : BaseIdAsset<string, HotSeatId> {}
