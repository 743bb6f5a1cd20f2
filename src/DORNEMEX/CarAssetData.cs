/*
 * Serializable containers for a car's bundled assets: shell object, blend spheres, animator
 * settings and raw vertex bytes per LOD.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{
    [Serializable]
    public class CarVertexData
    {
        public byte[] bytes;
    }

    [Serializable]
    public class BundledCarData : ScriptableObject
    {
        public GameObject shell;
        public CarBlendSphereSet blendSpheres;
        public CarAnimatorData[] animatorData;
        // LOD 0, LOD 1, LOD 2
        public CarVertexData[] lods;
    }

    [Serializable]
    public class CarAnimatorData
    {
        /// <summary>
        /// Compared against in each animator's Init to decide which animator accepts this entry.
        /// </summary>
        public CarAnimatorType type;
        public SkeletalSuspensionAnimator.Data skeletalSuspensionData;
    }
}
