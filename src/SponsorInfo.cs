/*
 * Defines the sponsor id type, its id asset, and a sponsor asset read through getters. The asset
 * holds the name, description, payouts, requirements, logo indices, manufacturer and part
 * discount. The id comes from the linked id asset.
 */
using System;
using UnityEngine;

using DORNEMEX;

[Serializable]
public class SponsorId : BaseIdType<string, SponsorId>
{
    // needed for serialization
    public SponsorId() {}
    /// <summary>
    /// The string constructor is private, so no outside code can build a SponsorId from a raw
    /// value.
    /// </summary>
    private SponsorId(string val) : base(val) {}
}

[CreateAssetMenu(fileName = "New Sponsor Id.asset", menuName = "DORNEMEX/Career/Sponsor Id")]
public class SponsorIdAsset : BaseIdAsset<string, SponsorId> {}

[Serializable]
[CreateAssetMenu(fileName = "New Sponsor Info.asset", menuName = "DORNEMEX/Career/Sponsor Info")]
public class SponsorInfo : ScriptableObject, ISponsorInfo, IIdResourceType<SponsorId>
{
    [SerializeField] private SponsorIdAsset _id_asset;

	[SerializeField] string _sponsor_name;
	[SerializeField] string _description;

	[SerializeField] int _per_race_payout;
	[SerializeField] int _signing_bonus;

	[SerializeField] int _pos_req;
	[SerializeField] int _fan_req;
	[SerializeField] int _align_req;
	[SerializeField] int _rank;

	[SerializeField] int[] _logo_idxs;

	[SerializeField] DORNEMEX.ManufacturerInfo _manufacturer_info;
	[SerializeField] DORNEMEX.CarPartBrand _discountBrand;
	[SerializeField] float _partDiscount;

	public SponsorId id { get {return _id_asset.id;} }
	public string sponsorName { get { return _sponsor_name;} }
	public string description { get { return _description;} }

	public int perRacePayout { get { return _per_race_payout;} }
	public int signingBonus { get { return _signing_bonus;} }

	public int posReq { get { return _pos_req;} }
	public int fanReq { get { return _fan_req;} }
	public int alignReq { get { return _align_req;} }
	public int rank { get { return _rank;} }

	/// <summary>
	/// Returns the serialized array itself, so changes made by a caller alter the asset's data.
	/// </summary>
	public int[] logoIdxs { get { return _logo_idxs;} }

	public DORNEMEX.ManufacturerInfo manufacturer { get { return _manufacturer_info;} }
	public DORNEMEX.CarPartBrand discountBrand { get { return _discountBrand;} }
	public float partDiscount { get { return _partDiscount;} }

    /// <summary>
    /// Overwrites the serialized position requirement on this asset instance, so every holder of
    /// this SponsorInfo sees the new value from then on.
    /// </summary>
    public void AdjustPositionRequired(int newPos)
    {
        _pos_req = newPos;
    }
}
