using System;
using UnityEngine;

namespace DORNEMEX
{
/// <summary>
/// Editor-created asset holding one SetOfDecals, made from the DORNEMEX/PaintKit menu.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New PKDecalList.asset", menuName = "DORNEMEX/PaintKit/PKDecalList")]
public class PKDecalList : ScriptableObject
{
    public SetOfDecals decal_sets;
}


[Serializable]
public class DecalInfo
{
    public int idx_in_set;
    public string name;
    public Sprite Square_image;
    public Sprite Rect_image;
}

[Serializable]
public class SetOfDecals
{
    public int set;
    public DecalInfo[] decals;
}
}
