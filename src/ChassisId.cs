/*
 * A string-based id type with a serialization constructor and an asset type holding one.
 */
using System;

[Serializable]
public class ChassisId : BaseIdType<string, ChassisId>
{
    // needed for serialization
    public ChassisId() {}
    private ChassisId(string val) : base(val) {}
}

public class ChassisIdAsset : BaseIdAsset<string, ChassisId> {}
