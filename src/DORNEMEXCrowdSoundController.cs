/*
 * Places crowd-cheer audio events in the track and feeds them excitement and speed. Each
 * controller checks a static list of cheers shared by all instances and creates its own cheer only
 * if none lies within 25 units. Controllers that skip stay cheerless and report false from
 * HasCrowdCheer. A static global volume, set through SetCrowdVolume, is copied into each owned
 * cheer on update when it changes. Pausing is forwarded to the cheer through IPauseListener.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Overlay;
using DORNEMEX.AudioSystem;
using DORNEMEX.Globals;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;

public class DORNEMEXCrowdSoundController :
    MonoBehaviour, IPauseListener
{
    public enum CrowdSize {
        SMALL, MEDIUM, LARGE
    }

[SerializeField]
    private CrowdSize
        m_crowd_size = CrowdSize.LARGE;

    private const string SMALL_CROWD_EVENT =
        "event:/Raceday/Environment/Crowd/CrowdCheer";
    private const string MEDIUM_CROWD_EVENT =
        "event:/Raceday/Environment/Crowd/CrowdCheer";
    private const string LARGE_CROWD_EVENT =
        "event:/Raceday/Environment/Crowd/CrowdCheer";

    /// <summary>
    /// Shared by every instance and used only to keep cheers at least 25 units apart.
    /// </summary>
    private static
    List<CrowdCheer> m_cheers = new List<CrowdCheer>();

    /// <summary>
    /// Last volume applied to this cheer. It starts equal to the global default, so SetVolume is
    /// called only after the global value changes.
    /// </summary>
    private float m_volume = 1.0f;
    private static float m_global_volume = 1.0f;

    private CrowdCheer m_cheer;

    public static void SetCrowdVolume(float v) {
        m_global_volume = v;
    }

    private static bool params_enabled() {
        return true;
    }

    public const float DEFAULT_EXCITEMENT = 0.6f;

    /// <summary>
    /// Does nothing on controllers that own no cheer.
    /// </summary>
    public void SetParams(float excitement, float vehicle_speed) {
        if (m_cheer != null) {
            m_cheer.SetParams(excitement, vehicle_speed);
        }
    }

    public bool HasCrowdCheer() {
        return (m_cheer != null);
    }

    new
    private void Start() {
        DORNEMEXRaceMessageRelayer.Instance.e_OnStart += cb_start;
        DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += cb_update;
    }

    private void OnDisable() {
        // Removes this cheer from the shared list so later spacing checks ignore it.
        m_cheers.Remove(m_cheer);
    }

    private void OnDestroy() {
        // Unsubscribes only while the relayer still exists.
        if (DORNEMEXRaceMessageRelayer.IsInstantiated) {
            DORNEMEXRaceMessageRelayer.Instance.e_OnStart -= cb_start;
            DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate -= cb_update;
        }
        if (m_cheer != null) {
            m_cheer.Stop();
            DORNEMEXPauseController pauser = DORNEMEXPauseController.TryGlobal();
            // Registration happens only when a cheer is created, so unregistering is tied to
            // m_cheer too.
            if (pauser != null) pauser.Unregister(this);
        }
    }

    private
    void cb_start() {
        DORNEMEXGameMaster.TryGlobal();

        // This could be slow, (per instance)
        // but we're only creating 3 per track
        // so far. Can optimize if this becomes
        // a problem later.

        bool cheer_exists = false;

        foreach (CrowdCheer cheer in m_cheers) {
            float distance =
                Vector3.Distance(
                    cheer.GetLocation().transform.position,
                    transform.position);
            // Any existing cheer within 25 units blocks creating another one here.
            if (distance <= 25.0f) {
                cheer_exists = true;
            }
        }

        if (!cheer_exists) {
            m_cheer = new CrowdCheer(
                m_crowd_size, gameObject, DEFAULT_EXCITEMENT);

            m_cheers.Add(m_cheer);
            // Pause notifications are registered only for instances that hold a cheer, so
            // NotifyPauseStatus always sees a non-null m_cheer.
            DORNEMEXPauseController.TryGlobal()
                .Register(this);
        }
    }

    private
    void cb_update() {
        if (m_cheers.Count <= 0) {
            return;
        }

        if (m_cheer == null) {
            return;
        }


        if (m_volume != m_global_volume) {
            // Copies the global volume across on the first update after it changes.
            m_cheer.SetVolume(m_global_volume);
            m_volume = m_global_volume;
        }
    }

    private static
    string get_event_string(CrowdSize size) {
        switch (size) {
            case CrowdSize.SMALL  : return SMALL_CROWD_EVENT;
            case CrowdSize.MEDIUM : return MEDIUM_CROWD_EVENT;
            case CrowdSize.LARGE  : return LARGE_CROWD_EVENT;
            // Any value outside the three sizes gives a null event path.
            default               : return null;
        }
    }

    void IPauseListener.NotifyPauseStatus(bool p) {
        m_cheer.Pause(p);
    }


    /// <summary>
    /// Wraps one audio event instance attached to the controller's GameObject and writes excitement
    /// and vehicle speed to it as parameters.
    /// </summary>
    private class CrowdCheer {
        private const string CROWD_EXCITEMENT = "crowd_excitement";
        private const string VEHICLE_SPEED = "vehicle_speed";

        private DORNEMEXAudioEvent m_event;
        private GameObject m_location;

        public CrowdCheer(
            CrowdSize size,
            GameObject location,
            float excitement)
        {
            m_location = location;
            m_event = new DORNEMEXAudioEvent();
            m_event.CreateInstance(
                DORNEMEXCrowdSoundController.get_event_string(size),
                DORNEMEXAudioEvent.CallbackMode.DISABLED);

            m_event.Play();
            m_event.AttachToGameObject(location);

            // Outside game-project mode the cheer plays at full excitement with a speed of 400. In
            // the game it starts at the given excitement with zero speed.
            if (!AppManager.AppRunModeIsGameProject()) {
                SetParams(1.0f, 400);
            } else {
                SetParams(excitement, 0.0f);
            }
        }

        public GameObject GetLocation() {
            return m_location;
        }

        public void SetVolume(float v) {
            m_event.volume = v;
        }

        public void Pause(bool p) {
            m_event.Pause(p);
        }

        public void Stop() {
            m_event.Stop();
            m_event.DestroyInstance();
        }

        public void SetParams(float excitement, float vehicle_speed) {
            if (DORNEMEXCrowdSoundController.params_enabled()) {
                m_event.SetParameter(CROWD_EXCITEMENT, excitement);
                m_event.SetParameter(VEHICLE_SPEED, vehicle_speed);
                // Both parameters are written before one flush, so they apply together.
                m_event.FlushParameters();
            }
        }
    };
}
