/*
 * Asset holding a car's rim material and the four per-wheel tire loader assets.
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
    [CreateAssetMenu(fileName = "New TiresData", menuName = "DORNEMEX/CarBundles/TiresData")]
    public class TiresData : UnityEngine.ScriptableObject
    {
        [FormerlySerializedAs("forceRimMaterial")]
        public Material rimMaterial;

        [HideInInspector]
        [SerializeField]
        public Material instancedRimMaterial;

        [Header("0: Left Front  1: Right Front  2: Left Rear  3: Right Rear")]
        public TireLoaderData[] tires = new TireLoaderData[4];
    }
}
