/*
 * Defines string-backed IDs for car appearances and sorts them into kinds: three fixed IDs,
 * per-chassis local custom IDs and index-based network IDs. Each kind check only tests the
 * string's prefix, so a generated ID's kind depends only on the prefix it was built with.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

using DORNEMEX;
using DORNEMEX.UI.TextureBuilder;

[System.Serializable]
public class CarAppearanceId : BaseIdType<string, CarAppearanceId>
{
    /// <summary>
    /// Local custom IDs are this prefix, a hyphen and the chassis resource id, so each chassis
    /// yields one ID and all of them pass IsLocalCustomAppearanceId.
    /// </summary>
    private const string CUSTOM_PLAYER_APPEARANCE_PREFIX = "CUSTOM_PLAYER";
    private const string NET_CUSTOM_APPEARANCE_PREFIX = "CUSTOM_NET";

    // Initiation
    public CarAppearanceId() { }
    /// <summary>
    /// Code outside this class gets IDs only from the constants, the generators below, or
    /// FabricateCarAppearanceId, which wraps any string without checking its form.
    /// </summary>
    private CarAppearanceId(string val) : base(val) { }
    public static CarAppearanceId FabricateCarAppearanceId(string val) { return new CarAppearanceId(val); }

    // Constant IDs
    public static readonly CarAppearanceId CAREER_ID = new CarAppearanceId("CAREER_CAR_APPEARANCE");  // Your car from the career
    public static readonly CarAppearanceId PACE_CAR_ID = new CarAppearanceId("PACE_CAR_APPEARANCE");
    public static readonly CarAppearanceId INVALID_ID = new CarAppearanceId("INVALID_APPEARANCE");

    // Generated Appearance IDs
    public static bool IsLocalCustomAppearanceId(CarAppearanceId id)        { return id.ToString().StartsWith(CUSTOM_PLAYER_APPEARANCE_PREFIX); }
    public static CarAppearanceId GetLocalCustomAppearanceId(IChassisInfo id) { return new CarAppearanceId(string.Format("{0}-{1}", CUSTOM_PLAYER_APPEARANCE_PREFIX, id.resourceId)); }

    /// <summary>
    /// Index 3 gives "CUSTOM_NET-3".
    /// </summary>
    public static CarAppearanceId CreateNetCustomAppearanceId(int idx)      { return new CarAppearanceId(string.Format("{0}-{1}", NET_CUSTOM_APPEARANCE_PREFIX, idx)); }
    public static bool IsNetCustomAppearanceId(CarAppearanceId id)          { return id.ToString().StartsWith(NET_CUSTOM_APPEARANCE_PREFIX); }

    // Mixed
    public static bool IsCustomOrCareerId(CarAppearanceId id)               { return id == CAREER_ID || IsLocalCustomAppearanceId(id); }
}
