/*
 * Each race frame, reads every player's car state from the physics provider and the physics
 * library, builds a TelemetryData record from it and pushes it to that player's input controls.
 * OnEnable attaches start and update to the race message relayer's start and update events. start
 * caches the physics provider, game master, redline and pit eligibility, and update does nothing
 * until those caches are set. Disabling sends zeroed telemetry and then detaches the handlers.
 * Destruction tells the controls of slots 0 and 1 that they have left the track, which pairs with
 * the enter-track events sent at start.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using PhysType;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Overlay;

namespace DORNEMEX
{
    /// <summary>
    /// Send player data to input devices
    /// </summary>
    public class DORNEMEXTelemetryObserver : MonoBehaviour
    {
        /// <summary>
        /// Cached by start and null until the relayer's start event fires, which keeps update and
        /// reset idle before then.
        /// </summary>
        private DORNEMEXPhysXProvider m_px;
        private DORNEMEXGameMaster m_gm;
        /// <summary>
        /// Taken once from the provider manager's example engine, so every player's rpm is divided
        /// by this same redline.
        /// </summary>
        private float m_redline_rpm;
        /// <summary>
        /// Computed once at start, so a change in pit eligibility during the race does not switch
        /// fuel telemetry on or off.
        /// </summary>
        private bool m_can_pit;

        /// <summary>
        /// Plain mean of the four wheels' skid amounts: for example, 0.2, 0.4, 0 and 0.2 give 0.2.
        /// </summary>
        private float get_avg_skid (LCarPacket cp)
        {
            return (cp.wheel_lf.skid_amount + cp.wheel_rf.skid_amount + cp.wheel_lr.skid_amount + cp.wheel_rr.skid_amount) / 4f;
        }

        private void start ()
        {
            m_px = DORNEMEXPhysXProvider.GetGlobal ();
            m_gm = DORNEMEXGameMaster.GetGlobal ();
            m_redline_rpm = DORNEMEXProviderManager.GetGlobal ().GetExampleEngine ().ui_damage_redline;
            m_can_pit = VSTireInfoPanel.SlowlyCalculateWhetherPlayerCanPit ();

            // Always notifies player slots 0 and 1, whatever player count the game master reports.
            for (int index = 0; index < 2; ++index)
            {
                InputSys.Global ().GetPlayerControls (index).NotifyEvent (PlayerControlsEvent.ENTER_TRACK);
            }
        }

        private void update ()
        {
            if (m_px != null && m_gm != null)
            {

                int playerCount = m_gm.GetPlayerCount ();

                for (int playerIndex = 0; playerIndex < playerCount; ++playerIndex)
                {
                    var playerSettings = GSProxy.playerState.GetPerPlayerSettingsData (playerIndex);
                    int carIndex = m_gm.GetPlayerCar (playerIndex);
                    LCarPacket packet = m_px.GetCarPacket (carIndex);
                    
                    // Truncated to an int before the division below, so the lamp fraction moves in
                    // whole-rpm steps.
                    int adj_rpm = (int) packet.ui_damage_redline_adjusted_rpm;
                    // Dividing by 0.444... multiplies by 2.25, and the absolute value removes the
                    // sign: for example, a speed of -40 rounds to -90 and is reported as 90.
                    int speedInMph = (int)DORNEMEXMath.Abs (Mathf.Round (packet.speed / 0.44444444444f));
                    IPlayerControls tappable = InputSys.Global ().GetPlayerControls (playerIndex);
                    // Fraction of the cached redline: for example, 7000 over 8000 gives 0.875. The
                    // engine rumble mapping below reads this fraction.
                    float rpm_in_lamp_units = adj_rpm / m_redline_rpm;

                    TelemetryData telem = default (TelemetryData);
                    telem.speed = speedInMph;
                    telem.rpm = rpm_in_lamp_units;

                    // When the setting is on, the rpm fraction is passed to DORNEMEXMath.Map with
                    // an input band of 0.6 to 1 and an output band of 0 to 1. When it is off,
                    // engine rumble is zero.
                    if (playerSettings.engineRumble)
                    {
                        telem.throttle_rumble = DORNEMEXMath.Map (0.6f, 1f, 0f, 1f, telem.rpm);
                    }
                    else
                    {
                        telem.throttle_rumble = 0;
                    }

                    float skid = get_avg_skid (packet);

                    if (playerSettings.skidRumble)
                    {
                        telem.brake_rumble = DORNEMEXMath.Map (0.1f, 0.6f, 0f, 1f, skid);
                    }
                    else
                    {
                        telem.brake_rumble = 0;
                    }

                    // A pause overrides both rumble values after they are computed, while the rest
                    // of the telemetry still updates.
                    if (DORNEMEXPauseController.GetGlobal ().IsPaused ())
                    {
                        telem.throttle_rumble = telem.brake_rumble = 0;
                    }

                    telem.num_disp_type = playerSettings.numDisplayType;
                    telem.gear = packet.gear;

                    // If no game master is found, flag keeps the value it got from the
                    // default(TelemetryData) initialiser.
                    var gm = DORNEMEXGameMaster.TryGlobal();
                    if (gm != null) {
                        switch (gm.GetRaceFlag()) {
                            case RaceFlag.RF_GREEN:
                                telem.flag = TelemetryData.FlagType.GREEN;
                                break;
                            case RaceFlag.RF_YELLOW_STAGE:
                            case RaceFlag.RF_YELLOW_MAYHEM:
                                telem.flag = TelemetryData.FlagType.YELLOW;
                                break;
                            case RaceFlag.RF_YELLOW_ROLLING_START:
                            case RaceFlag.RF_YELLOW_END_OF_RACE:
                                telem.flag = TelemetryData.FlagType.MINOR_YELLOW;
                                break;
                            default:
                                telem.flag = TelemetryData.FlagType.NONE;
                                break;
                        }
                    }

                    var stats = new LCarStats ();
                    PhysDLL.LMPhysicsGetCarStats (stats, carIndex);
                    telem.last_lap_t = stats.last_laptime;
                    telem.best_lap_t = stats.fastest_lap;

                    // Laps of fuel are the remaining fuel divided by the estimated fuel per lap,
                    // rounded: for example, 12.6 over 3 gives 4. A value of -1 marks that fuel is
                    // not reported.
                    if (m_can_pit) {
                        LCarComponentStatus stat;
                        PhysDLL.LMPhysicsGetCarComponentStatus (out stat, carIndex);
                        telem.fuel_laps_remaining = Mathf.RoundToInt (stat.fuel / stat.est_fuel_per_lap);
                    } else {
                        telem.fuel_laps_remaining = -1;
                    }

                    // A laps-to-go value of 999 or more is reported as -1. The helper is called
                    // twice with the same arguments.
                    if (VSLapPanelHelper.GetLapsToGo (m_gm, stats) < 999) {
                        telem.laps_remaining = VSLapPanelHelper.GetLapsToGo (m_gm, stats);
                    } else {
                        telem.laps_remaining = -1;
                    }

                    // Stays -1 for any display type other than the three cases below.
                    telem.num_display = -1;
                    switch (telem.num_disp_type) {
                        case TelemetryData.NumericDisplayType.SPEED:
                            telem.num_display = telem.speed;
                            break;
                        case TelemetryData.NumericDisplayType.FUEL_REMAINING:
                            telem.num_display = telem.fuel_laps_remaining;
                            break;
                        case TelemetryData.NumericDisplayType.LAPS_REMAINING:
                            telem.num_display = telem.laps_remaining;
                            break;
                    }

                    tappable.UpdateTelemetry (telem);
                }
            }
        }

        /// <summary>
        /// Clears the telemetry of each current player. Only speed, rpm and flag are set
        /// explicitly, and every other field takes its default. Does nothing if the input system or
        /// the start-time caches are missing.
        /// </summary>
        private void reset ()
        {
            if (BaseSingleton<InputSys>.isInstantiated && m_px != null && m_gm != null)
            {
                int playerCount = m_gm.GetPlayerCount ();

                for (int index = 0; index < playerCount; ++index)
                {
                    InputSys.Global ().GetPlayerControls (index).UpdateTelemetry (new TelemetryData {speed = 0, rpm = 0, flag = TelemetryData.FlagType.NONE});
                }
            }
        }

        private void OnEnable ()
        {
            MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnStart += start;
            MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate += update;
        }

        private void OnDisable ()
        {
            // Runs before the handlers are detached, while the caches from start are still set.
            reset ();

            // Detaches only when a relayer instance already exists, instead of going through
            // Instance.
            if (MonoLazySingleton<DORNEMEXRaceMessageRelayer>.IsInstantiated)
            {                
                MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnStart -= start;
                MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate -= update;
            }
        }

        private void OnDestroy ()
        {
            // Runs only when the input system exists and, like start, addresses slots 0 and 1
            // only.
            if (BaseSingleton<InputSys>.isInstantiated)
            {
                for (int index = 0; index < 2; ++index)
                {
                    InputSys.Global ().GetPlayerControls (index).NotifyEvent (PlayerControlsEvent.LEAVE_TRACK);
                }
            }
        }
    }
}
