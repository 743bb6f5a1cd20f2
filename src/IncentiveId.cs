/*
 * A string-valued id type for incentives, with a matching asset type.
 */
using System;

[Serializable]
public class IncentiveId : BaseIdType<string, IncentiveId>
{
    // needed for serialization
    public IncentiveId() {}
    private IncentiveId(string val) : base(val) {}
}

public class IncentiveIdAsset : BaseIdAsset<string, IncentiveId> {}
