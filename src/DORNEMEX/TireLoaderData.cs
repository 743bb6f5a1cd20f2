/*
 * Asset bundling a tire's in-game and UI prefabs with its low-speed and high-speed materials.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

#region typedefs
using GameObject = UnityEngine.GameObject;
using Material = UnityEngine.Material;
#endregion

namespace DORNEMEX
{
    [Serializable]
    [CreateAssetMenu(fileName = "New TireLoaderData", menuName = "DORNEMEX/CarBundles/TireLoaderData")]
    public class TireLoaderData : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// FormerlySerializedAs lets assets saved under the older m_-prefixed field names load
        /// their values into these public fields.
        /// </summary>
        [FormerlySerializedAs("m_prefab")]
        [SerializeField]
        public GameObject prefab;

        [FormerlySerializedAs("m_uiPrefab")]
        [SerializeField]
        public GameObject uiPrefab;

        [FormerlySerializedAs("m_lowSpeedMaterial")]
        [SerializeField]
        public Material lowSpeedMaterial;

        [FormerlySerializedAs("m_highSpeedMaterial")]
        [SerializeField]
        public Material highSpeedMaterial;
    }
}
