using UnityEngine;

namespace DORNEMEX.Types
{
    /// <summary>
    /// Takes an object out of its scene so that it survives the scene's unload and later scene
    /// loads.
    /// </summary>
    public static class MonoPersister
    {
        public static void MakePersistent(GameObject go)
        {
            // Only a root object can be kept across loads.
            go.transform.SetParent(null);
            Object.DontDestroyOnLoad(go);
        }
    }
}
