/// <summary>
/// What the current camera of a viewport shows, as the physics reports it in the viewport's
/// camera_flags: one bit a property.
/// </summary>
public class CamTypeProperties
{
    /// <summary>
    /// Each constant is one bit, so flags can combine several properties; for example, a TV camera
    /// focused on a car with its shell visible is 1 | 32 | 128 = 161.
    /// </summary>
    public const uint TV_CAMERA = 1u << 0;
    public const uint CHASE_CAMERA = 1u << 1;
    public const uint PITBOX_CAMERA = 1u << 2;
    public const uint BLIMP_CAMERA = 1u << 3;
    public const uint IN_CAR_CAMERA = 1u << 4;
    public const uint FOCUSED_ON_CAR = 1u << 5;
    public const uint COCKPIT_VISIBLE = 1u << 6;
    public const uint SHELL_VISIBLE = 1u << 7;
    public const uint WHEELS_VISIBLE = 1u << 8;
    public const uint DELUXE_HOOD_REFLECTIONS = 1u << 9;
    public const uint CAMERA_SLAMMER = 1u << 10;
    public const uint EXTRA_DUST = 1u << 11;

    /// <summary>
    /// These are the viewport's current flags. Set replaces them, and IsEqual compares all bits at
    /// once, so it reports whether any property differs.
    /// </summary>
    private uint m_flags;

    public CamTypeProperties(uint flags)
    {
        m_flags = flags;
    }

    public bool IsEqual(uint flags) { return m_flags == flags; }
    public void Set(uint flags) { m_flags = flags; }

    /// <summary>
    /// True when this bit is set, whatever the other bits are.
    /// </summary>
    private bool has(uint bit) { return (m_flags & bit) != 0; }

    public bool IsTVCamera() { return has(TV_CAMERA); }
    public bool IsCamFocusedOnCar() { return has(FOCUSED_ON_CAR); }
    public bool IsFocusCarCockpitVisible() { return has(COCKPIT_VISIBLE); }
    public bool IsFocusCarShellVisible() { return has(SHELL_VISIBLE); }
    public bool AreFocusCarWheelsVisible() { return has(WHEELS_VISIBLE); }
    /// <summary>
    /// This is the only query that reads IN_CAR_CAMERA.
    /// </summary>
    public bool IsInCarCameraForSound() { return has(IN_CAR_CAMERA); }
    public bool ShouldEnableBlimpControls() { return has(BLIMP_CAMERA); }
    public bool UseDeluxeHoodReflections() { return has(DELUXE_HOOD_REFLECTIONS); }
    public bool UseCameraSlammerEffect() { return has(CAMERA_SLAMMER); }
    public bool ShouldGenerateExtraDustParticles() { return has(EXTRA_DUST); }
    public bool UseChaseCamShadowSettings() { return has(CHASE_CAMERA); }
    /// <summary>
    /// This reads the same TV_CAMERA bit as IsTVCamera, so the two always agree.
    /// </summary>
    public bool UseTVShadowSettings() { return has(TV_CAMERA); }
    public bool UsePitBoxShadowSettings() { return has(PITBOX_CAMERA); }
}
