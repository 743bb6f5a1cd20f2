/*
 * Serializable list of Override entries, each pairing a submesh name with one of five TextureSpace
 * modes.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Maps submesh name -> TextureSpace.
/// </summary>
[CreateAssetMenu(fileName = "TrackTextureSpaceOverrideAsset.asset", menuName = "DORNEMEX/TrackExtruder/TrackTextureSpaceOverrideAsset")]
public class TrackTextureSpaceOverrideAsset : ScriptableObject
{
    public enum TextureSpace
    {
        World,
        SimpleLon,
        LonFixedLatAspect,
        DirectFromProfile,
        DirectFixedLatAspect,
    }

    [System.Serializable]
    public class Override
    {
        public string submesh_name;
        public TextureSpace texture_space;
    }

    /// <summary>
    /// Entries are not checked here, so the list can be null or repeat a submesh name.
    /// </summary>
    public List<Override> list;
}
