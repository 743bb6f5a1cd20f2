/*
 * Picks the shadow settings the render pipeline should use and hands them to it. A quality tier
 * asset is chosen first, from the platform and run mode or from the player's saved shadow quality.
 * A field of that tier is then picked from the raceday flag, the split-screen view mode or the
 * first camera's properties. The raceday flag is the only state kept between calls.
 */
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using UnityEngine;
using shadow_settings = DORNEMEX.ShadowSettings;

public class DORNEMEXShadowQualitySettings : MonoPersistentLazySingleton<DORNEMEXShadowQualitySettings>
{
    [SerializeField] private DORNEMEXQualitySettings m_low;
    [SerializeField] private DORNEMEXQualitySettings m_medium;
    [SerializeField] private DORNEMEXQualitySettings m_high;

    /// <summary>
    /// Kept across calls, so ApplyDaySettings and ApplyNightSettings also return raceday settings
    /// until the flag is cleared.
    /// </summary>
    private bool m_raceday = false;

    protected override void Awake()
    {
        base.Awake();
    }

    public void UseRacedaySettings(bool raceday)
    {
        // Stored before choosing, so the settings applied below follow the new flag. Passing false
        // re-applies the normal choice at once, while ClearRacedaySettingsFlag only clears the
        // flag and applies nothing.
        m_raceday = raceday;

        var mode                  = BaseMonoSingleton<RaceCameras.RaceCameraPackage, RaceCameras.RaceCameraPackage>.Instance.GetMode();
        var camera_props          = DORNEMEXGameMaster.GetGlobal().GetCameraProperties(0);
        bool isDaytime            = TimeOfDayToggle.GetGlobal().GetCurrentTimeOfDay() == DORNEMEX.EventData.TimeOfDay.DAY;
        var setting               = get_shadow_settings(mode, camera_props, isDaytime, m_raceday);

        apply_shadow_settings(setting);
    }

    public void ClearRacedaySettingsFlag()
    {
        m_raceday = false;
    }

    public void ApplyDaySettings(RaceCameras.VIEW_MODE rc_mode, CamTypeProperties vp0_cam_props)
    {
        var setting = get_shadow_settings(rc_mode, vp0_cam_props, true, m_raceday);
        apply_shadow_settings(setting);
    }

    public void ApplyNightSettings(RaceCameras.VIEW_MODE rc_mode, CamTypeProperties vp0_cam_props)
    {
        var setting = get_shadow_settings(rc_mode, vp0_cam_props, false, m_raceday);
        apply_shadow_settings(setting);
    }

    public void ApplyCharacterCreatorSettings()
    {
        var setting = get_quality_settings_from_player_state();

        apply_shadow_settings(setting.characterCreatorShadowSettings);
    }

    public void ApplyDefaultUISettings()
    {
        var setting = get_quality_settings_from_player_state();

        apply_shadow_settings(setting.defaultUIShadowSettings);
    }

    /// <summary>
    /// Order settles overlaps: raceday beats split screen, which beats the camera checks. Those are
    /// tried as chase, TV, pit box, then default. For example, a split view with raceday set still
    /// gets racedayShadowSettings.
    /// </summary>
    private shadow_settings get_shadow_settings(RaceCameras.VIEW_MODE rc_mode, CamTypeProperties vp0_cam_props, bool daytime, bool raceday)
    {
        var setting = get_quality_settings_from_player_state();

        if(raceday)
        {
            return setting.racedayShadowSettings;
        }

        if(rc_mode == RaceCameras.VIEW_MODE.SPLIT)
        {
            return setting.splitscreenShadowSettings;
        }
        else
        {
            if (vp0_cam_props.UseChaseCamShadowSettings()) { return setting.nearChaseShadowSettings; }
            else if (vp0_cam_props.UseTVShadowSettings()) { return setting.tvCamShadowSettings; }
            else if (vp0_cam_props.UsePitBoxShadowSettings()) { return setting.pitboxShadowSettings; }
            else { return setting.defaultShadowSettings; }
        }
    }

    private DORNEMEXQualitySettings get_quality_settings_from_player_state()
    {
        var platform = PlatformProxy.platformFeatures.GetPlatformType();

        // Non-PC platforms, and any run mode other than the game project, always get the high tier
        // whatever the saved option is.
        if (!platform.isPC) { return m_high; }
        if (!DORNEMEX.Globals.AppManager.AppRunModeIsGameProject()) { return m_high; }

        var sq = GSProxy.playerState.GetSettingsData().shadowQuality;
        return get_quality_settings(sq);
    }

    private DORNEMEXQualitySettings get_quality_settings(DORNEMEXShadowQuality sq)
    {
        switch (sq)
        {
            case DORNEMEXShadowQuality.HIGH:     return m_high;
            case DORNEMEXShadowQuality.MEDIUM:   return m_medium;
            case DORNEMEXShadowQuality.LOW:      return m_low;
            // Any value outside the three named tiers falls back to the low tier.
            default:                        return m_low;
        }
    }

    private static void apply_shadow_settings(shadow_settings s)
    {
        // Does nothing if no global pipeline exists, and settings chosen at that moment are not
        // kept for later.
        if(DORNEMEXRenderPipeline.TryGlobal() is { } pipeline) 
            pipeline.SetShadowSettings(s);
    }
}
