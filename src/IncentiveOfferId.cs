/*
 * A string-valued id type for incentive offers, with its matching asset type declared alongside.
 */
using System;

[Serializable]
public class IncentiveOfferId : BaseIdType<string, IncentiveOfferId>
{
    // needed for serialization
    public IncentiveOfferId() {}
    private IncentiveOfferId(string val) : base(val) {}
}

public class IncentiveOfferIdAsset : BaseIdAsset<string, IncentiveOfferId> {}
