// Stand-in for the engine's rendering enums that the game names.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity defines more members than these, for example ShadowCastingMode's TwoSided and
    /// ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum AmbientMode
    {
        Trilight = 1,
        Flat = 3
    }

    public enum TextureDimension
    {
        Tex2D = 2
    }

    public enum CameraEvent
    {
        AfterReflections = 3,
        BeforeImageEffectsOpaque = 12
    }

    public enum GraphicsDeviceType
    {
        Null = 4
    }

    public enum BuiltinRenderTextureType
    {
        CameraTarget = 2,
        MotionVectors = 10
    }
}
