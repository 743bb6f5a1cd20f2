/*
 * Serializable record holding a track's asset bundle name and scene name.
 */
using UnityEngine;

namespace DORNEMEX.TrackData
{
    [System.Serializable]
    public class TrackAssetInfo
    {
        public string assetBundle;
        public string sceneName;
    }
}
