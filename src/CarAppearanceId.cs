using System;
using UnityEngine;
using Newtonsoft.Json;

using DORNEMEX;
using DORNEMEX.UI.TextureBuilder;

[System.Serializable]
public class BaseIdAsset<TVal, TId> : ReadOnlyScriptableObject where TVal : IEquatable<TVal>, IComparable<TVal> where TId : BaseIdType<TVal, TId>
{
    [JsonProperty][SerializeField] private TId m_id;
    public TId id { get { return m_id; } }
}

[System.Serializable]
public abstract partial class BaseIdType<TVal, TId> : System.IEquatable<TId>   where TId : BaseIdType<TVal, TId> where TVal : IEquatable<TVal>
{
    [JsonProperty][SerializeField] TVal m_val;
    protected TVal Id { get { return m_val; } }

    private bool eq(object obj)
    {
        if (obj is TId)
        {
            // Same reference, including both null, means equal. A null on only one side means not
            // equal.
            if ((object)m_val == (object)((TId)obj).m_val) { return true; }
            if (m_val == null || ((TId)obj).m_val == null) { return false; }
            return eq((TId)obj);
        }
        return false;
    }
    protected BaseIdType(TVal val) { m_val = val; }
    protected BaseIdType() { }
    // Satisfying IEquatable<TId>
    public bool Equals(TId other) { if (((object)other) == null) { return false; } return eq(other); }

    // Followed Recommended Pattern For Equality and Mono
    public override bool Equals(object obj) { if (obj == null) { return false; } return eq(obj); }
    /// <summary>
    /// A null value hashes to 0, matching the rule that two null values are equal.
    /// </summary>
    public override int GetHashCode() { if(m_val == null) { return 0; } return m_val.GetHashCode(); }
    public override string ToString() { return m_val.ToString(); }
    /// <summary>
    /// Both sides are compared as object first, so null operands never reach eq.
    /// </summary>
    public static bool operator ==(BaseIdType<TVal, TId> left, BaseIdType<TVal, TId> right) { if (((object)left) == ((object)right)) { return true; } if (((object)left) == null || ((object)right) == null) { return false; } return left.eq((object)right); }
    public static bool operator !=(BaseIdType<TVal, TId> left, BaseIdType<TVal, TId> right) { return !(left == right); }
}

[System.Serializable]
public class CarAppearanceId : BaseIdType<string, CarAppearanceId>
{
    private const string CUSTOM_PLAYER_APPEARANCE_PREFIX = "CUSTOM_PLAYER";
    private const string NET_CUSTOM_APPEARANCE_PREFIX = "CUSTOM_NET";

    // Initiation
    public CarAppearanceId() { }
    /// <summary>
    /// The parameterless constructor leaves m_val to be filled by Unity or Json deserialization.
    /// </summary>
    private CarAppearanceId(string val) : base(val) { }
    /// <summary>
    /// No prefix check: a raw string starting with "CUSTOM_NET" or "CUSTOM_PLAYER" is classed as a
    /// net or local custom id.
    /// </summary>
    public static CarAppearanceId FabricateCarAppearanceId(string val) { return new CarAppearanceId(val); }

    // Constant IDs
    public static readonly CarAppearanceId CAREER_ID = new CarAppearanceId("CAREER_CAR_APPEARANCE");  // Your car from the career
    public static readonly CarAppearanceId PACE_CAR_ID = new CarAppearanceId("PACE_CAR_APPEARANCE");
    public static readonly CarAppearanceId INVALID_ID = new CarAppearanceId("INVALID_APPEARANCE");

    // Generated Appearance IDs
    public static bool IsLocalCustomAppearanceId(CarAppearanceId id)        { return id.ToString().StartsWith(CUSTOM_PLAYER_APPEARANCE_PREFIX); }
    /// <summary>
    /// A chassis with resourceId "A" gives "CUSTOM_PLAYER-A". Neither prefix starts the other, so
    /// local and net ids never overlap.
    /// </summary>
    public static CarAppearanceId GetLocalCustomAppearanceId(IChassisInfo id) { return new CarAppearanceId(string.Format("{0}-{1}", CUSTOM_PLAYER_APPEARANCE_PREFIX, id.resourceId)); }

    /// <summary>
    /// Index 3 gives "CUSTOM_NET-3".
    /// </summary>
    public static CarAppearanceId CreateNetCustomAppearanceId(int idx)      { return new CarAppearanceId(string.Format("{0}-{1}", NET_CUSTOM_APPEARANCE_PREFIX, idx)); }
    public static bool IsNetCustomAppearanceId(CarAppearanceId id)          { return id.ToString().StartsWith(NET_CUSTOM_APPEARANCE_PREFIX); }

    // Mixed
    public static bool IsCustomOrCareerId(CarAppearanceId id)               { return id == CAREER_ID || IsLocalCustomAppearanceId(id); }
}
