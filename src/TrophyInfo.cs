/*
 * Defines a string-backed trophy id type and a Unity asset that exposes a trophy's serialized
 * name, size, stand flag and sprite as read-only properties.
 */
using System;
using UnityEngine;
using DORNEMEX.TrophyData;

[Serializable]
public class TrophyId : BaseIdType<string, TrophyId>
{
    public TrophyId() { }
    /// <summary>
    /// The string constructor is private, so outside code can only use the empty public
    /// constructor.
    /// </summary>
    private TrophyId(string val) : base(val) { }
}

[Serializable]
public class TrophyInfo : ScriptableObject, ITrophyInfo, IIdResourceType<TrophyId>
{
    [SerializeField]
    TrophyId _id;
    [SerializeField]
    string _trophyName;
    [SerializeField]
    TrophySize _size;
    [SerializeField] 
    bool _hideStand;
    [SerializeField]
    Sprite _trophySprite;

    #region ITrophyInfo
    public TrophyId id { get { return _id; } }

    public string trophyName { get { return _trophyName; } }

    public TrophySize size { get { return _size; } }

    public bool hideStand { get { return _hideStand; } }

    public Sprite trophySprite { get { return _trophySprite; } }
    #endregion

}
