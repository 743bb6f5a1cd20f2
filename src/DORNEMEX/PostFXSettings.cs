using System;
using UnityEngine;

namespace DORNEMEX
{
    [Serializable]
    public class MotionBlurSettings
    {
        public float shutterAngle = 180f;
    }

    [Serializable]
    public class DepthOfFieldSettings
    {
        public bool enabled;
        public float focusDistance;
        public float aperture;
        public float focalLength;
    }

    [Serializable]
    public class ColorGradingSettings
    {
    }

    [Serializable]
    public class LutifySettings
    {
    }

    /// <summary>
    /// The image effects a camera draws with. A camera's settings are its own object, so
    /// changing a field changes that camera at once.
    /// </summary>
    [Serializable]
    public class PostFXSettings
    {
        public FogSettings fog = new FogSettings();
        public ColorGradingSettings colorGrading = new ColorGradingSettings();
        public LutifySettings lutify = new LutifySettings();
        public MotionBlurSettings motionBlur = new MotionBlurSettings();
        public DepthOfFieldSettings depthOfField = new DepthOfFieldSettings();
    }

    /// <summary>
    /// Post effects kept as an asset, such as the garage's.
    /// </summary>
    [CreateAssetMenu(fileName = "New PostFX Profile.asset", menuName = "DORNEMEX/Rendering/PostFX Profile")]
    public class PostFXProfile : ScriptableObject
    {
        public PostFXSettings settings = new PostFXSettings();
    }
}
