/*
 * Defines the string-based UpgradeId type with its well-known ids, an asset wrapper for it, a
 * plain row type for upgrade CSV imports, and UpgradeInfo. UpgradeInfo is a ScriptableObject that
 * holds one upgrade's serialized data behind read-only properties. It gets its id from a
 * referenced UpgradeIdAsset instead of storing it, and its prerequisite is an UpgradeId, with
 * NullUpgradeId meaning none.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UpgradeId : BaseIdType<string, UpgradeId>
{
	public UpgradeId() : base() { }
	/// <summary>
	/// Private, so ids with a value can only be made inside this class, as the static fields below
	/// are.
	/// </summary>
	private UpgradeId( string val) :base(val) {}

    /// <summary>
    /// Sentinel that UpgradeInfo.hasPrerequisite treats as no prerequisite.
    /// </summary>
    public static UpgradeId NullUpgradeId = new UpgradeId("<NULL>");

	public readonly static UpgradeId MOMENTUM_UPGRADE_ID = new UpgradeId("momentum");

	public readonly static UpgradeId CAREER_CLASS_C_SHORT_UPGRADE_ID = new UpgradeId("career_class_c_short");
	public readonly static UpgradeId CAREER_CLASS_C_SPEEDWAY_UPGRADE_ID = new UpgradeId("career_class_c_speedway");
	public readonly static UpgradeId CAREER_CLASS_C_SUPER_SPEEDWAY_UPGRADE_ID = new UpgradeId("career_class_c_super_speedway");
	public readonly static UpgradeId CAREER_CLASS_C_ROAD_UPGRADE_ID = new UpgradeId("career_class_c_road");
	public readonly static UpgradeId CAREER_CLASS_C_BANKED_UPGRADE_ID = new UpgradeId("career_class_c_banked");
	public readonly static UpgradeId CAREER_CLASS_C_FLAT_UPGRADE_ID = new UpgradeId("career_class_c_flat");
}

public class UpgradeIdAsset : BaseIdAsset<string, UpgradeId>
{
}



public class UpgradeInfoCSVImportData
{
    /// <summary>
    /// One CSV row per upgrade; prerequisiteId is a raw string here, while UpgradeInfo holds an
    /// UpgradeId.
    /// </summary>
    public string id;
    public DORNEMEX.UpgradeData.UpgradeType type;
    public int sortValue;
    public string prerequisiteId;
    public int price;
    public string upgradeName;
    public string shortName;
    public string displayBenefit;
    public string displayDescription;
    // these are blank until ready for import
    public float upg_powerFactor;
    public float upg_redlineFactor;
    public float upg_torquePeakRpmFactor;
    public float upg_powerPeakRpmFactor;
    public float upg_massFactor;
    public float upg_dragFactor;
    public float upg_frontGrip;
    public float upg_rearGrip;
    public float upg_frontDownforce;
    public float upg_rearDownforce;
    public float upg_frontCompliance;
    public float upg_rearCompliance;
    public float upg_brakeForce;
    public float upg_damageFactor;
    public float upg_breakdownFactor;
    public float upg_pitcrewSpeed;
    public float upg_pitcrewAccuracy;
    // these are blank until a track is added to the track type
    public float upg_ss_dragFactor;
    public float upg_ss_powerFactor;
    public float upg_dirt_powerFactor;
    public float upg_dirt_frontGrip;
    public float upg_dirt_rearGrip;
}

[System.Serializable]
public class UpgradeInfo : UnityEngine.ScriptableObject, IUpgradeInfo, ICSVImporter<UpgradeInfoCSVImportData>
{

	/// <summary>
	/// Supplies the id property, so this reference must be assigned before id is read.
	/// </summary>
	[SerializeField] private UpgradeIdAsset _id_asset;
	[SerializeField] private DORNEMEX.UpgradeData.UpgradeType _type;
	[SerializeField] private int _sortValue;
	[SerializeField] private UpgradeId _prerequisite;
	[SerializeField] private int _price;
	[SerializeField] private string _upgradeName;
	[SerializeField] private string _shortName;
	[SerializeField] private string _displayBenefit;
	[SerializeField] private string _displayDescription;
	[SerializeField] private DORNEMEX.UpgradeData.CarUpgradeDeltas _upgradeDeltas;

    private const string BASE_PATH = "Assets/DORNEMEX/Data/GameData/Upgrades/";


	public bool ImportFromCSVData(UpgradeInfoCSVImportData csv)
	{
        return true;
    }

    public DORNEMEX.UpgradeData.UpgradeType type
	{
		get { return this._type; }
	}

	public int sortValue
	{
		get { return this._sortValue; }
	}

	public int price
	{
		get { return this._price; }
	}

	public string upgradeName
	{
		get { return this._upgradeName; }
	}

	public string shortName
	{
		get { return this._shortName; }
	}

	public string displayBenefit
	{
		get { return this._displayBenefit; }
	}

	public string displayDescription
	{
		get { return this._displayDescription; }
	}

	public bool hasPrerequisite
	{
		// Compares against the NullUpgradeId sentinel, so a prerequisite set to that id counts as
		// none.
		get { return this._prerequisite != UpgradeId.NullUpgradeId; }
	}

	public UpgradeId prerequisite
	{
		get { return this._prerequisite; }
	}

	public DORNEMEX.UpgradeData.ICarUpgradeDeltas upgradeDeltas
	{
		// Exposes the serialized concrete deltas through the read-only interface.
		get { return this._upgradeDeltas; }
	}

	public UpgradeId id
	{
		get { return this._id_asset.id; }
	}
}
