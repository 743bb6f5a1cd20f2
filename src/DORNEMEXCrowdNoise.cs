/*
 * Drives the crowd-cheer sounds from one smoothed excitement value. In normal racing the target
 * comes from the spotter's cheer timer, and in burnout mode from a small simulation fed by the
 * focus car's crowd-pleasing factor. Setup is split in two: Start subscribes to the race relayer,
 * and notify_late_start gathers the sound controllers that own a cheer, creates the crowd snapshot
 * and only then sets m_enabled. Each update eases m_excitement toward the target and pushes it,
 * with the faster focus car's speed, to every gathered controller.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.AudioSystem;
using DORNEMEX.Globals;
using DORNEMEX.GameState;
using DORNEMEX.TrackSupport;

public class DORNEMEXCrowdNoise : MonoBehaviour {

    /// <summary>
    /// Smoothed crowd excitement in the range 0 to 1, eased toward the per-update target.
    /// </summary>
    private float m_excitement = 0.0f;
    private bool m_enabled = false;

    /// <summary>
    /// Chooses the excitement source in notify_update and forces the snapshot level to 1.0 while
    /// set.
    /// </summary>
    private bool m_is_burnout_mode = false;

    private BurnoutData m_burnout;

    private List<DORNEMEXCrowdSoundController> m_crowd_sounds;

    private const string CROWD_LEVEL =
        "volume_crowd";
    private DORNEMEXAudioEvent m_crowd_snapshot;
    /// <summary>
    /// The player's crowd level from settings, restored whenever the race mode is not burnout.
    /// </summary>
    private float m_crowd_snapshot_level;

    //----------------------------------------------------------------
    // Callbacks
    //----------------------------------------------------------------

    private void cb_new_race_mode(PhysType.RaceMode rm) {
        m_is_burnout_mode =
            (rm == PhysType.RaceMode.VRM_BURNOUT_MODE);
        set_crowd_snapshot_level(
            m_is_burnout_mode ? 1.0f : m_crowd_snapshot_level);
        // m_burnout is created in Start, so this relies on Start having run in game-project mode
        // before a mode change is raised.
        m_burnout.Reset();
    }

    private void notify_late_start() {
        m_excitement = 0.0f;

        DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent +=
            cb_new_race_mode;

        DORNEMEXCrowdSoundController[] tmp =
            FindObjectsOfType<DORNEMEXCrowdSoundController>();
        m_crowd_sounds =
            new List<DORNEMEXCrowdSoundController>(64);
        foreach (DORNEMEXCrowdSoundController sc in tmp) {
            // Controllers that found another cheer within range keep no cheer of their own and are
            // left out, so each cheer gets parameters once.
            if (sc.HasCrowdCheer()) {
                m_crowd_sounds.Add(sc);
            }
        }

        // Sound preferences.
        Settings.Data spd =
            GSProxy.playerState.GetSettingsData();
        m_crowd_snapshot_level = spd.sfx_crowdLevel;
        m_crowd_snapshot =
            DORNEMEXAudio.raceDayAudio.CreateCrowdSnapshot();
        set_crowd_snapshot_level(m_crowd_snapshot_level);

        // Set last, so notify_update stays idle until the controller list and snapshot exist.
        m_enabled = true;
    }

    new
    private void Start() {
        // Outside game-project mode nothing subscribes, so the component stays inert.
        if (!AppManager.AppRunModeIsGameProject()) {
            return;
        }
                
        m_burnout = new BurnoutData();

        DORNEMEXRaceMessageRelayer.Instance.e_OnLateStart
            += notify_late_start;
        DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate
            += notify_update;
    }

    private void OnDestroy() {
        if (m_crowd_snapshot != null) {
            m_crowd_snapshot.Stop(false);
            m_crowd_snapshot.DestroyInstance();
            m_crowd_snapshot = null;
        }
    }

    /// <summary>
    /// Play is called before every parameter write. The null check makes calls made before
    /// notify_late_start do nothing.
    /// </summary>
    private void set_crowd_snapshot_level(float v) {
        if (m_crowd_snapshot != null) {
            m_crowd_snapshot.Play();
            m_crowd_snapshot.SetParameter(CROWD_LEVEL, v);
            m_crowd_snapshot.FlushParameters();
        }
    }

    //----------------------------------------------------------------
    // Filtering the data.
    //----------------------------------------------------------------

    private float get_spotter_excitement() {
        // 0.6 matches DORNEMEXCrowdSoundController.DEFAULT_EXCITEMENT, the level each cheer starts
        // at.
        if (DORNEMEXReplayController.GetGlobal().IsPlaybackMode()) {
            // if we are in playback mode, keep
            // the excitement at its resting level
            return 0.6f;
        }

        // Returns the number of seconds until
        // the cheer is done or 0 for no cheer.
        // Two seconds should be a decent amount of time.
        if (PhysDLL.SpotterGetCheerTimeRemaining() > 2.0f) {
            // Full excitement only while more than two seconds of a spotter cheer remain. Shorter
            // remainders fall back to the resting level.
            return 1.0f;
        }
        return 0.6f;
    }

    private float get_burnout_excitement() {
        int focus_car =
            DORNEMEXGameMaster.GetGlobal().GetFocusCar(0);
        float cpf =
            DORNEMEXPhysXProvider.GetGlobal().GetCrowdPleasingFactor(focus_car);
        // Advances the burnout simulation one step per notify_update call, so its rise and decay
        // are counted in update calls.
        m_burnout.FixedUpdate(cpf);
        return m_burnout.GetExcitement();
    }

    private float get_vehicle_speed() {
        DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
        DORNEMEXPhysXProvider pxp = DORNEMEXPhysXProvider.GetGlobal();
        float focus_speed =
            pxp.GetCarPacket(gm.GetFocusCar(0)).speed;
        float speed = focus_speed;
        if (Overlay.OverlayHelper.IsSplitscreen()) {
            float focus_2_speed =
                pxp.GetCarPacket(gm.GetFocusCar(1)).speed;
            // In splitscreen the crowd follows whichever focus car is faster.
            speed = DORNEMEXMath.Max(focus_speed, focus_2_speed);
        }
        return DORNEMEXRaceDayAudio.KPH(speed);
    }
    //----------------------------------------------------------------
    // Update.
    //----------------------------------------------------------------

    private void notify_update() {
        if (DORNEMEXPauseController.GetGlobal().IsPaused() || !m_enabled) {
            return;
        }

        float target =
            m_is_burnout_mode ?
            get_burnout_excitement() :
            get_spotter_excitement();
        // Clamps the target to 0..1 before it is used as the easing goal.
        target = DORNEMEXMath.Bound(target, 0, 1);

        // iOS feedback noted that the crowd sound always seemed
        // to be just under the vehicle engine sound, which was
        // hurting the signal to noise ratio and just generally
        // not sounding great.

        // Increased the rate of increase of the crowd noise,
        // and to accomodate that, decreased the rate of decrease
        // of the crowd noise.
        if (target > m_excitement) {
            // Rises at 2 per second but falls at only 0.5 per second. At 60 fps, going from 0.6 to
            // 1.0 takes about 0.2 s, and falling back takes about 0.8 s.
            m_excitement = DORNEMEXMath.Min(m_excitement + 2.0f * Time.deltaTime, target);
        }
        else {
            m_excitement = DORNEMEXMath.Max(m_excitement - 0.5f * Time.deltaTime, target);
        }

        foreach (DORNEMEXCrowdSoundController mcsc in m_crowd_sounds) {
            // The speed is fetched again for each controller, but it gives the same value within
            // one update.
            mcsc.SetParams(m_excitement, get_vehicle_speed());
        }
    }

    //----------------------------------------------------------------
    // Burnout excitement tracking.
    //----------------------------------------------------------------

    private class BurnoutData {
        /// <summary>
        /// Rate of change of m_p. Capped at 100 above and not bounded below.
        /// </summary>
        private float m_v = 0.0f;
        /// <summary>
        /// Accumulated burnout level, capped at MAX_P. After each step it is either 0 or at least
        /// 0.1.
        /// </summary>
        private float m_p = 0.0f;

        private const float MAX_P = 10000.0f;

        public void FixedUpdate(float cpf) {
            // Crowd pleasing pushes the rate up,
            // a constant drag pulls it down.
            m_v += cpf;
            m_v += -0.2f;
            if (m_v > 0.0f) {
                // Only a positive rate decays. With a steady cpf of 1 the rate settles where v =
                // (v + 0.8) * 0.975, about 31.2 per step.
                m_v *= 0.975f;
            }

            m_p += m_v;
            m_p = DORNEMEXMath.Min(m_p, MAX_P);
            m_v = DORNEMEXMath.Min(m_v, 100.0f);

            // Settle completely once the level has died out.
            if (m_p < 0.1f) {
                m_v = 0.0f;
                m_p = 0.0f;
            }
        }

        public float GetExcitement() {
            // Because m_p is kept between 0 and MAX_P, level stays within 0 to 1, and
            // notify_update clamps it again.
            float level = m_p / MAX_P;
            return DORNEMEXMath.Map(0.0f, 1.0f, 0.0f, 1.0f, level);
        }

        public void Reset() {
            m_v = 0.0f;
            m_p = 0.0f;
        }
    }
}
