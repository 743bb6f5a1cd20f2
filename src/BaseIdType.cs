/*
 * Gives ids a typed wrapper: BaseIdType holds one TVal in m_val, which both Unity and Json.NET
 * serialize, and compares ids by that value, while BaseIdAsset is a read-only asset carrying one
 * such id. TId is the concrete id class itself, so an id only equals objects of that same class.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class BaseIdAsset<TVal, TId> : ReadOnlyScriptableObject where TVal : IEquatable<TVal>, IComparable<TVal> where TId : BaseIdType<TVal, TId>
{
    [JsonProperty][SerializeField] private TId m_id;
    public TId id { get { return m_id; } }
}

[System.Serializable]
public abstract class BaseIdType<TVal, TId> : System.IEquatable<TId>   where TId : BaseIdType<TVal, TId> where TVal : IEquatable<TVal>
{
    [JsonProperty][SerializeField] TVal m_val;

    private bool eq(object obj)
    {
        if (obj is TId)
        {
            // Values that are the same reference, or both null, are equal without calling Equals.
            if ((object)m_val == (object)((TId)obj).m_val) { return true; }
            // When exactly one value is null the ids are unequal, which keeps m_val.Equals from
            // running on null.
            if (m_val == null || ((TId)obj).m_val == null) { return false; }
            return eq((TId)obj);
        }
        return false;
    }
    private bool eq(TId other) { return m_val.Equals(other.m_val); }
    protected BaseIdType(TVal val) { m_val = val; }
    protected BaseIdType() { }
    // Satisfying IEquatable<TId>
    public bool Equals(TId other) { if (((object)other) == null) { return false; } return eq((object)other); }

    // Followed Recommended Pattern For Equality and Mono
    public override bool Equals(object obj) { if (obj == null) { return false; } return eq(obj); }
    /// <summary>
    /// A null value hashes to 0, in step with two null values comparing equal.
    /// </summary>
    public override int GetHashCode() { if(m_val == null) { return 0; } return m_val.GetHashCode(); }
    public override string ToString() { return m_val.ToString(); }
    public static bool operator ==(BaseIdType<TVal, TId> left, BaseIdType<TVal, TId> right) { if (((object)left) == ((object)right)) { return true; } if (((object)left) == null || ((object)right) == null) { return false; } return left.eq((object)right); }
    public static bool operator !=(BaseIdType<TVal, TId> left, BaseIdType<TVal, TId> right) { return !(left == right); }
}
