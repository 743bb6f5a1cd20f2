/*
 * Handles overlay input for the driving-aids options screen and routes navigation messages to a
 * multi-selector box. The box is built on the first Activate and refreshed on later ones.
 * Deactivate applies the chosen aids for the current league's chassis asset and the event's track
 * type. One selector holds the preset, and each user-adjustable aid gets a percentage selector
 * that can only be edited while the preset is CUSTOM. Values map to indices in steps of 5%, so
 * index 7 is 35%.
 */
using UnityEngine;
using DORNEMEX;

public class VSDrivingAids : MonoBehaviour
{
    [SerializeField]
    OverlayMultiSelectorBox         m_options_box;

    /// <summary>
    /// Used as maxIndex for each aid selector; the values themselves are scaled by 20 in normalized
    /// and to_index.
    /// </summary>
    const int STEPS = 21;

    public void NotifyOverlayMessage(Overlay.OverlayMessage m)
    {
        switch(m.msg)
        {
        case Overlay.Message.Deactivate:
            DORNEMEX.AudioSystem.DORNEMEXAudio.PlayUISound(DORNEMEX.AudioSystem.UISound.Back);

            // The box goes back to its selectable state before the settings are applied to the
            // driving-aid system.
            m_options_box.SetSelectable();
            DrivingAidManager.ApplyDrivingAids( DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.GetUIDrivingAidsAsset(), DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.trackType );
            break;
        case Overlay.Message.Left:
        case Overlay.Message.AnalogLeft:
            m_options_box.Left();
            break;
        case Overlay.Message.Right:
        case Overlay.Message.AnalogRight:
            m_options_box.Right();
            break;
        case Overlay.Message.Up:
        case Overlay.Message.AnalogUp:
            m_options_box.Up();
            break;
        case Overlay.Message.Down:
        case Overlay.Message.AnalogDown:
            m_options_box.Down();
            break;
        case Overlay.Message.Activate:
            DORNEMEX.AudioSystem.DORNEMEXAudio.PlayUISound(DORNEMEX.AudioSystem.UISound.Action);

            // Init runs once per box; later activations only reload the indices through
            // reset_options_box.
            if( !m_options_box.IsInitialized() )
            {
                init_options_box();
            }
            else
            {
                reset_options_box();
            }
            m_options_box.SetSelected();
            break;
        case Overlay.Message.SecondarySelect:
            DORNEMEX.AudioSystem.DORNEMEXAudio.PlayUISound(DORNEMEX.AudioSystem.UISound.Action);

            m_options_box.SetCurrentSelectorToDefault();
            break;
        }
    }

    void init_options_box()
    {
        var driving_aids_asset = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.GetUIDrivingAidsAsset();
        var settings = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
        // The preset data sets each aid's starting index, so the selectors open at the values the
        // current settings yield.
        DORNEMEX.DrivingAidConfiguration preset_data = DrivingAidManager.GetPresetData( driving_aids_asset, settings );

        m_options_box.Init
        (
            ( OverlayValueSelector ovs ) =>
            {
                var driving_aid_tag = ovs.GetComponent<DrivingAidTag>();
                // Aids that the asset marks as not user adjustable get no initializer; a selector
                // without a DrivingAidTag is treated as the preset selector.
                if( driving_aid_tag != null && !driving_aids_asset.IsUserAdjustable( driving_aid_tag.GetDrivingAid() ) ) return null;
                // Preset selector: its index is cast directly to DrivingAidPreset, and default
                // index 1 is used. A change writes the setting and calls reset_options_box, so
                // every aid selector jumps to the new preset's values.
                if( driving_aid_tag == null )
                {
                    //  This is the selector for the preset value.
                    return new OverlayMultiSelectorBox.ValueSelectorInitializer
                    {
                        maxIndex            =   5,
                        initialIndex        =   (int)settings.drivingAidsPreset,
                        defaultIndex        =   1,
                        titleName           =   "Preset",
                        displayFunction     =   ( int x ) => { return DrivingAidHelper.GetPresetFriendlyName((DORNEMEX.DrivingAidPreset)x); },
                        valueChangedAction  =   ( int x ) => { settings.drivingAidsPreset = (DORNEMEX.DrivingAidPreset)x; reset_options_box(); }
                    };
                }
                else
                {
                    //  This is one of the specific driving aid selectors.
                    var da = driving_aid_tag.GetDrivingAid();
                    // The aid's current value becomes both the initial and the default index, so
                    // 0.35 gives index 7. Edits write normalized(x) into customDrivingAids, and
                    // the text shows "---" where the aid cannot be used on this track.
                    var index = to_index( preset_data.Get( da ) );
                    return new OverlayMultiSelectorBox.ValueSelectorInitializer
                    {
                        maxIndex            =   STEPS,
                        initialIndex        =   index,
                        defaultIndex        =   index,
                        titleName           =   DrivingAidHelper.GetDrivingAidFriendlyName( da ),
                        displayFunction     =   ( int x ) => { return can_be_selected_at_this_track(da) ? ( normalized(x) * 100.0f ) + "%" : "---"; },
                        valueChangedAction  =   ( int x ) => { settings.customDrivingAids.Set( da, normalized(x) ); },
                        canBeSelectedPredicate= () => { return settings.drivingAidsPreset == DORNEMEX.DrivingAidPreset.CUSTOM && can_be_selected_at_this_track( da ); }
                    };
                }
            }
        );
    }

    void reset_options_box()
    {
        var driving_aids_asset = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.GetUIDrivingAidsAsset();
        var settings = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
        DORNEMEX.DrivingAidConfiguration preset_data = DrivingAidManager.GetPresetData( driving_aids_asset, settings );

        // Settings and preset data are read again on each call, so the indices reflect any preset
        // change made since Init.
        m_options_box.Reset( ( OverlayValueSelector ovs ) =>
        {
            var driving_aid_tag = ovs.GetComponent<DrivingAidTag>();
            if( driving_aid_tag == null )
                return (int)settings.drivingAidsPreset;
            var da = driving_aid_tag.GetDrivingAid();
            return to_index( preset_data.Get( da ) );
        });
    }
    
    static PhysicsConfig.GameConfig get_physics_gameconfig()
    {
        return DORNEMEXProviderManager.GetGlobal().GetPhysicsGameConfig();
    }

    static bool can_be_selected_at_this_track( DORNEMEX.DrivingAid aid )
    {
        // Wall avoidance is unavailable on road courses, as reported by the physics game config;
        // every other aid is allowed everywhere.
        if( aid == DORNEMEX.DrivingAid.WallAvoidance )
        {
            if( get_physics_gameconfig().IsRoadCourse() ) return false;
        }
        return true;
    }

    /// <summary>
    /// normalized(7) is 0.35 and to_index(0.35) is 7. RoundToInt snaps values between steps, so
    /// 0.33 gives 6.6 and then 7.
    /// </summary>
    static float normalized( int x ) { return x / 20f; }
    static int to_index( float x ) { return Mathf.RoundToInt( x * 20f ); }
}
