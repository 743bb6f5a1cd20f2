using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Holds the inspector-assigned hood reflection material, which is null if unset.
    /// </summary>
    public class RaceDayAssetWarehouse : MonoSingleton<RaceDayAssetWarehouse>
    {
        [SerializeField]
        private Material m_hood_reflection_material;

        public Material GetHoodReflectionMaterial()
        {
            return m_hood_reflection_material;
        }
    }
}
