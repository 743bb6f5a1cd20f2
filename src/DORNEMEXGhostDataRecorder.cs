using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Records the player car during a lap; a finished lap becomes the pending recording that the UI
/// offers to save.
/// </summary>
public class DORNEMEXGhostDataRecorder : MonoBehaviour
{
    /// <summary>
    /// State.
    /// </summary>
    private enum State { WAITING_FOR_LAP_START, RECORDING }
    private State m_state;

    /// <summary>
    /// Recording which is to be saved.
    /// </summary>
    private List<DORNEMEXGhostDataAsset.GhostPoint> m_pending_recording;

    /// <summary>
    /// Laptime of the recording which is to be saved.
    /// </summary>
    private float m_pending_laptime;

    /// <summary>
    /// Sample interval.
    /// </summary>
    /// <returns>Sample interval (s).</returns>
    private static float get_record_interval()
        { return 0.10f; }

    /// <summary>
    /// Longest laptime a recording is sized for.
    /// </summary>
    /// <returns>180s.</returns>
    private static float get_max_supported_laptime()
        {return 180.0f;}

    /// <summary>
    /// How many ghostcar points to allocate to disk.
    /// </summary>
    /// <returns>count</returns>
    private static int get_max_frames()
        { return  (int) (get_max_supported_laptime() / get_record_interval()); }

    /// <summary>
    /// Accumulated time used to sample.
    /// </summary>
    private float m_per_point_accum;

    /// <summary>
    /// Runtime recording which is immediately updated.
    /// </summary>
    private List<DORNEMEXGhostDataAsset.GhostPoint> m_active_recording;

    /// <summary>
    /// Accumulated laptime runtime state.
    /// </summary>
    private float m_active_laptime;


    /// <summary>
    /// Index of the car we record.
    /// </summary>
    private int m_player_car_idx;

    /// <summary>
    /// RBody on which we generate ghost data.
    /// </summary>
    private Rigidbody m_player_rbody;

    /// <summary>
    /// Must be called before this can do anything.
    /// </summary>
    /// <param name="car_idx">The PHysX target rigidbody.</param>
    public void SetPlayerCar(int car_idx)
    {
        // FixedUpdate reads this body while recording, so it must be set before the first
        // NotifyNewPlayerLap.
        m_player_rbody = DORNEMEXPhysXProvider.GetGlobal().GetRigidBody(car_idx);
        m_player_car_idx = car_idx;
    }

    /// <summary>
    /// Begins a new recording session.
    /// </summary>
    public void NotifyNewPlayerLap()
    {
        // A lap in progress becomes pending. The state drops to waiting so the next block starts a
        // fresh recording in the same call.
        if (State.RECORDING == m_state)
        {
            m_pending_laptime = m_active_laptime;
            m_pending_recording = m_active_recording;
            m_state = State.WAITING_FOR_LAP_START;
        }

        if (State.WAITING_FOR_LAP_START == m_state)
        {
            // Capacity is 180 / 0.1 = 1800 points.
            m_active_recording = new List<DORNEMEXGhostDataAsset.GhostPoint>(get_max_frames());
            m_active_laptime = 0.0f;
            m_per_point_accum = 0.0f;
            m_state = State.RECORDING;
        }
    }

    /// <summary>
    /// Hook for saving a recording as a ghostcar asset; has no effect here.
    /// </summary>
    /// <param name="ghostcar_name">DORNEMEXGhostDataAsset instance leafname.</param>
    /// <param name="gp">The recording to save.</param>
    /// <param name="laptime">Associated with the recording.</param>
    public static void SaveGhostcarAsset(string ghostcar_name,
        DORNEMEXGhostDataAsset.GhostPoint[] gp, float laptime)
    {
    }

    /// <summary>
    /// Save the pending asset.
    /// </summary>
    /// <param name="ghostcar_name">Name of the ghostcar we write to.</param>
    private void save_asset(string ghostcar_name)
        { SaveGhostcarAsset(ghostcar_name, m_pending_recording.ToArray(),
            m_pending_laptime); }

    /// <summary>
    /// Handle generating the UI.
    /// </summary>
    private void OnGUI()
    {
        GUILayout.BeginVertical("Ghostcar Recording", GUIStyle.none);

        if (null == m_player_rbody)
        {
            GUILayout.Label("No target car.");
        }
        else
        {
            if (State.WAITING_FOR_LAP_START == m_state)
            {
                GUILayout.Label("Waiting for lap to start");
            }
            else if (State.RECORDING == m_state)
            {
                GUILayout.Label("Recording current lap");
            }

            // The pending lap stays until it is saved or the next completed lap replaces it.
            if (null != m_pending_recording)
            {
                GUILayout.Label("Pending Ghostcar " + m_pending_laptime);
                string race_direction_text = DORNEMEXProviderManager.GetGlobal().GetExportGhostCarName();
                // The Save button only appears when an export name is available.
                if (!string.IsNullOrEmpty(race_direction_text))
                {
                    if (GUILayout.Button("Save"))
                    {
                        save_asset(race_direction_text);
                        // Clearing the pending lap hides the Save button.
                        m_pending_recording = null;
                    }
                }
            }
        }

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Initial setup
    /// </summary>
    private void Awake()
    {
        m_player_rbody = null;
        m_active_recording = null;
        m_pending_recording = null;
        m_state = State.WAITING_FOR_LAP_START;
    }

    /// <summary>
    /// Convert into a bitmask.
    /// </summary>
    /// <param name="wp">Wheel to check.</param>
    /// <returns>1 if wheel touching ground.</returns>
    private static uint on_ground_bit(ref PhysType.LWheelPacket wp)
        { return ((wp.wheel_flags & (1 << 2)) != 0) ? 1U : 0U; }

    /// <summary>
    /// Convert into a mask that makes sense.
    /// </summary>
    /// <param name="lcp">Car packet holding the four wheels.</param>
    /// <returns>Bit 0 left front, 1 right front, 2 left rear, 3 right rear.</returns>
    private static uint on_ground_mask(PhysType.LCarPacket lcp)
    {
        // A wheel counts as grounded when bit 2 of its wheel_flags is set.
        return 0U
            | on_ground_bit(ref lcp.wheel_lf)
            | (on_ground_bit(ref lcp.wheel_rf) << 1)
            | (on_ground_bit(ref lcp.wheel_lr) << 2)
            | (on_ground_bit(ref lcp.wheel_rr) << 3)
            ;
    }

    /// <summary>
    /// Samples the car while recording; drops the recording when the car
    /// falls below the minimum speed.
    /// </summary>
    private void FixedUpdate()
    {
        if (State.RECORDING == m_state)
        {
            // Time.deltaTime inside FixedUpdate is the fixed step.
            m_active_laptime += Time.deltaTime;
            m_per_point_accum += Time.deltaTime;
            // The speed check below only runs when a sample is due.
            if (m_per_point_accum > get_record_interval())
            {
                // 32 km/h is about 8.89 m/s.
                float speed_mps = 32.0f * 1000.0f / 3600.0f;
                if (m_player_rbody.velocity.magnitude > speed_mps)
                {
                    // Subtracting the interval instead of zeroing it carries the remainder, so
                    // samples average 0.1 s apart. Only one point is added per step.
                    m_per_point_accum -= get_record_interval();

                    PhysType.LCarPacket lcp = DORNEMEXPhysXProvider.GetGlobal().
                        GetCarPacket(m_player_car_idx);

                    DORNEMEXGhostDataAsset.GhostPoint gp =
                        new DORNEMEXGhostDataAsset.GhostPoint();

                    gp.p = m_player_rbody.position;
                    gp.v = m_player_rbody.velocity;
                    gp.forward = m_player_rbody.transform.forward;
                    gp.on_ground = on_ground_mask(lcp);
                    gp.steering = lcp.steering;
                    gp.throttle = lcp.throttle;
                    // Brake and e-brake are always recorded as zero.
                    gp.brake = 0.0f;
                    gp.ebrake = 0.0f;

                    m_active_recording.Add(gp);
                }
                else
                {
                    // A lap that goes too slow is discarded and never becomes pending. The pending
                    // lap is left untouched.
                    m_active_recording = null;
                    m_state = State.WAITING_FOR_LAP_START;
                }
            }
        }
    }
}
