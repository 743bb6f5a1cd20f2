using System;

namespace DORNEMEX
{
    /// <summary>
    /// The shadow cascades of the render pipeline: the far end of each, nearest first. The last
    /// one is as far as shadows reach.
    /// </summary>
    [Serializable]
    public class ShadowSettings
    {
        public float[] cascadeDistances = new float[0];

        public ShadowSettings()
        {
        }

        public ShadowSettings(ShadowSettings src)
        {
            if (src != null && src.cascadeDistances != null) {
                cascadeDistances = (float[])src.cascadeDistances.Clone();
            }
        }

        public float GetShadowDistance()
        {
            return cascadeDistances.Length == 0 ? 0.0f : cascadeDistances[cascadeDistances.Length - 1];
        }
    }
}
