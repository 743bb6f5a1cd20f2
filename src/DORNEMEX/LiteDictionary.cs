using System;
using System.Linq;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace DORNEMEX {

// An allocation-conservative, non-hashing Dictionary-like container. Because it reuses the
// key-value storage objects stored in List.elements[], it generates less garbage than a
// traditional Dictionary<>, when many elements are added and removed over a short period of time.
//
// It uses linear search for all lookup operations. This is faster than a hashed lookup when N's
// small (i.e., fewer than 100 elements); when the number of elements stored is high, it will be
// slow and inefficient.
//
// Due to implementation similarities with SortedList<,> and SortedDictionary<,>, most likely the
// performance profile while adding elements will be similar. It has not been tuned nor optimized;
// the only optimization it has is the 1-element head cache provided by CacheItem.
//
// This class supports serialization and deserialization by exploiting List<>'s native
// serialization implementation. No other means or careful implementation is required.
[Serializable]
public class LiteDictionary<TKey,TValue>
    : IDictionary<TKey,TValue>, ISerializable
{
    /// <summary>
    /// Name under which m_tab is stored when serializing; the deserializing constructor reads the
    /// same name, so changing it makes previously saved data unreadable.
    /// </summary>
    const string SER_TAB_NAME = "tab";

    // EqualityComparer to avoid C# bug with interact between generics and enum classes in le MAC
    readonly EqualityComparer<TKey> m_key_eq;
    readonly EqualityComparer<TValue> m_val_eq;

    /// <summary>
    /// Entries stay in insertion order. RemoveAt shifts every later entry down one index, which is
    /// why removal clears the cache.
    /// </summary>
    List<KeyValuePair<TKey,TValue>> m_tab;

    // care needed when modifying an element in m_tab: call the sequence 1) clear_cache(), modify
    // m_tab[i]; 2) maybe_set_cache(i)
    struct CacheItem {
        readonly EqualityComparer<TKey> m_key_eq;
        readonly EqualityComparer<TValue> m_val_eq;
        bool m_valid;
        public TKey k { get; private set; }
        public TValue v { get; private set; }
        public int i { get; private set; }
        public CacheItem(EqualityComparer<TKey> key_eq, EqualityComparer<TValue> val_eq)
            : this() {
            m_key_eq = key_eq;
            m_val_eq = val_eq;
        }
        public bool HasKey(TKey key) {
            return m_valid && m_key_eq.Equals(k, key);
        }
        public bool HasValue(TValue val) {
            return m_valid && m_val_eq.Equals(v, val);
        }
        public void Set(TKey key, TValue val, int idx) {
            k = key;  v = val;  i = idx;
            m_valid = true;
        }
        public void Clear() {
            k = default(TKey);  v = default(TValue);  i = default(int);
            m_valid = false;
        }
    }
    /// <summary>
    /// Remembers the last entry found or added, with its index. It is only valid while m_tab's
    /// indices stay unchanged.
    /// </summary>
    CacheItem m_cache;

    void maybe_set_cache(int idx) {
        if (idx >= 0) {
            KeyValuePair<TKey,TValue> kvp = m_tab[idx];
            m_cache.Set(kvp.Key, kvp.Value, idx);
        }
    }
    void clear_cache() { m_cache.Clear(); }

    bool eq(TKey a, TKey b) { return m_key_eq.Equals(a,b); }
    bool eq(TValue a, TValue b) { return m_val_eq.Equals(a,b); }

    /// <summary>
    /// A cache hit returns without scanning. A miss does a linear scan and caches the result. A
    /// result of -1 leaves the cache cleared.
    /// </summary>
    int get_key_idx(TKey key) {
        if (m_cache.HasKey(key))
            return m_cache.i;
        clear_cache();
        int idx = m_tab.FindIndex(x => eq(x.Key, key));
        maybe_set_cache(idx);
        return idx;
    }
    /// <summary>
    /// Finds the entry holding val, scanning from the oldest entry. A cached entry whose value
    /// matches is returned without scanning.
    /// </summary>
    int get_val_idx(TValue val) {
        if (m_cache.HasValue(val))
            return m_cache.i;
        clear_cache();
        int idx = m_tab.FindIndex(x => eq(x.Value, val));
        maybe_set_cache(idx);
        return idx;
    }
    /// <summary>
    /// Matches only when both key and value are equal. A key hit with a different value returns -1.
    /// </summary>
    int get_kvp_idx(KeyValuePair<TKey,TValue> kvp) {
        int idx = get_key_idx(kvp.Key);
        if (idx >= 0 && eq(m_tab[idx].Value, kvp.Value))
            return idx;
        return -1;
    }

    bool has_kvp(KeyValuePair<TKey,TValue> kvp) { return get_kvp_idx(kvp) >= 0; }
    bool has_key(TKey key) { return get_key_idx(key) >= 0; }
    bool has_val(TValue val) { return get_val_idx(val) >= 0; }

    TValue get_val(TKey key) {
        int idx = get_key_idx(key);
        if (idx >= 0)
            return m_tab[idx].Value;
        throw new KeyNotFoundException();
    }

    /// <summary>
    /// A duplicate key throws ArgumentException, as Dictionary&lt;&gt; does. A new entry always
    /// goes at the end and becomes the cached entry.
    /// </summary>
    void add_kvp(KeyValuePair<TKey,TValue> kvp) {
        if (has_key(kvp.Key))
            throw new ArgumentException();
        int idx = m_tab.Count;
        m_tab.Add(kvp);
        maybe_set_cache(idx);
    }
    void add_val(TKey key, TValue val) {
        add_kvp(new KeyValuePair<TKey,TValue>(key, val));
    }
    /// <summary>
    /// Overwrites in place, so the index is unchanged and the cache is refreshed rather than
    /// cleared.
    /// </summary>
    void set_val(TKey key, TValue val, int idx) {
        m_tab[idx] = new KeyValuePair<TKey,TValue>(key, val);
        maybe_set_cache(idx);
    }
    void set_or_add_val(TKey key, TValue val) {
        int idx = get_key_idx(key);
        if (idx >= 0)
            set_val(key, val, idx);
        else
            add_val(key, val);
    }

    /// <summary>
    /// The cache is cleared before RemoveAt because the indices shift. An out-of-range idx,
    /// including -1 from a failed lookup, returns false.
    /// </summary>
    bool remove_idx(int idx) {
        clear_cache();
        if (idx >= 0 && idx < m_tab.Count) {
            m_tab.RemoveAt(idx);
            return true;
        }
        return false;
    }
    bool remove_key(TKey key) {
        int idx = get_key_idx(key);
        return remove_idx(idx);
    }

    void clear() {
        clear_cache();
        m_tab.Clear();
    }

    // Constructors
    public LiteDictionary(List<KeyValuePair<TKey, TValue>> _tab) {
        m_tab = _tab;
        m_key_eq = EqualityComparer<TKey>.Default;
        m_val_eq = EqualityComparer<TValue>.Default;
        m_cache = new CacheItem(m_key_eq, m_val_eq);
    }
    // These two constructors mimic Dictionary<K,V>'s constructors
    public LiteDictionary()
        : this(new List<KeyValuePair<TKey, TValue>>()) { }
    public LiteDictionary(int capacity)
        : this(new List<KeyValuePair<TKey, TValue>>(capacity)) { }

    // Implicit and explicit functions
    public TValue this[TKey key] {get { return get_val(key); } set { set_or_add_val(key, value); }}
    /// <summary>
    /// Keys and Values build a new list on each call; editing them never changes the dictionary.
    /// </summary>
    public ICollection<TKey> Keys { get { return m_tab.ConvertAll(x => x.Key); }}
    public ICollection<TValue> Values { get { return m_tab.ConvertAll(x => x.Value); }}
    public void Add(TKey key, TValue val) { add_val(key, val); }
    public void Clear() { clear(); }
    public bool ContainsKey(TKey key) { return has_key(key); }
    public bool ContainsValue(TValue val) { return has_val(val); }
    public bool Remove(TKey key) { return remove_key(key); }
    public int Count { get {return m_tab.Count;} }
    /// <summary>
    /// On a miss, val is default(TValue) and the result is false.
    /// </summary>
    public bool TryGetValue(TKey key, out TValue val) {
        int idx = get_key_idx(key);
        if (idx >= 0) {
            val = m_tab[idx].Value;
            return true;
        } else {
            val = default(TValue);
            return false;
        }
    }

    // Explicit implementations of ICollection interface
    int ICollection<KeyValuePair<TKey,TValue>>.Count { get {return m_tab.Count;} }
    bool ICollection<KeyValuePair<TKey,TValue>>.IsReadOnly { get { return false; }}
    void ICollection<KeyValuePair<TKey,TValue>>.Add(KeyValuePair<TKey,TValue> kvp) { add_kvp(kvp); }
    void ICollection<KeyValuePair<TKey,TValue>>.Clear() { Clear(); }
    bool ICollection<KeyValuePair<TKey,TValue>>.Contains(KeyValuePair<TKey,TValue> kvp) { return has_kvp(kvp); }
    void ICollection<KeyValuePair<TKey,TValue>>.CopyTo(KeyValuePair<TKey,TValue>[] array, int start_idx) { m_tab.CopyTo(array, start_idx); }
    bool ICollection<KeyValuePair<TKey,TValue>>.Remove(KeyValuePair<TKey,TValue> item) {
        int idx = get_kvp_idx(item);
        return remove_idx(idx);
    }

    // Explicit implementations of IEnumerable interface
    IEnumerator<KeyValuePair<TKey,TValue>> IEnumerable<KeyValuePair<TKey,TValue>>.GetEnumerator() {
        // Hands out the List's own enumerator, so changing the dictionary mid-enumeration throws
        // InvalidOperationException.
        return m_tab.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator() {
        return m_tab.GetEnumerator();
    }

    // Explicit implementation of ISerializable interface
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddValue(SER_TAB_NAME, m_tab, typeof(List<KeyValuePair<TKey,TValue>>));
    }

    // Constructor invoked when deserializing
    public LiteDictionary(SerializationInfo info, StreamingContext context)
        : this((List<KeyValuePair<TKey, TValue>>)info.GetValue(SER_TAB_NAME, typeof(List<KeyValuePair<TKey, TValue>>)))
    { ; }
}

}
