/*
 * Plays a vertex animation on the GPU by computing a looping playback time every late update and
 * writing the current and previous frame numbers into the renderer's MaterialPropertyBlock. Awake
 * reads the frame length and the frame count (x of _AnimTexRes) from the shared material, seeds
 * the block and subscribes do_late_update to the relayer's late-update event, which OnDestroy
 * removes. Time only advances when no global pause controller exists or it is not paused;
 * otherwise the same frame is sent again.
 */
using System;
using UnityEngine;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;

// Requires this component. Adds mesh renderer if it doesn't exist
[RequireComponent(typeof(MeshRenderer))]
public class GPUAnimInstance : MonoBehaviour
{
    [HideInInspector] public bool RandomStartFrame;
    [HideInInspector] public float DefaultSpeed = 1;

    // Internal use. m_ prefix are cached components
    private MaterialPropertyBlock m_mpb;
    private MeshRenderer m_renderer;
    private float m_frame_length;
    private float m_anim_cycle_time;
    private float m_current_time;
    private float m_speed_factor;
    private float m_current_frame;
    private float m_prev_frame;
    private float m_scale_knob;
    private DORNEMEXRaceMessageRelayer m_relayer;

    // Use this to scale the magnitude of the animation
    public void SetAnimMagnitude(float magnitude) {
        // Only stored in the block here; it reaches the renderer on the next do_late_update, which
        // calls SetPropertyBlock.
        m_mpb.SetFloat("_ScaleKnob", magnitude);
    }

    // Use this to scale the speed of the animation playback.
    public void SetAnimSpeedFactor(float factor) {
        m_speed_factor = factor;
    }

    // Private Behind-The-Scenes Logic -----------------------------
    private void do_late_update() {
        if (DORNEMEXPauseController.TryGlobal() == null || !DORNEMEXPauseController.GetGlobal().IsPaused()) {
            float dt = Time.deltaTime;
            // Wraps playback into one cycle, e.g. frame length 0.1 and 30 frames give a 3.0 cycle,
            // so 2.95 + 0.1 becomes 0.05 and frame 0.5.
            m_current_time = (m_current_time + dt * m_speed_factor) % m_anim_cycle_time;
            m_current_frame = m_current_time / m_frame_length;
        }
        m_mpb.SetFloat("_CurrentFrame", m_current_frame);
        m_mpb.SetFloat("_PrevFrame", m_prev_frame);
        m_renderer.SetPropertyBlock(m_mpb);
        // Saved after the upload, so the shader receives the frame from the previous late update
        // as _PrevFrame.
        m_prev_frame = m_current_frame;
    }

    void Awake() {
        m_mpb = new MaterialPropertyBlock();
        m_renderer = GetComponent<MeshRenderer>();
        Vector4 res = m_renderer.sharedMaterial.GetVector("_AnimTexRes");
        m_frame_length = m_renderer.sharedMaterial.GetFloat("_FrameLength");
        // Total loop duration is frame length times frame count.
        m_anim_cycle_time = m_frame_length * res.x;
        if (RandomStartFrame) {
            // Only offsets the shader through _StartFrame; m_current_time still starts at zero.
            float random_start_frame = UnityEngine.Random.Range(0f, res.x);
            m_mpb.SetFloat("_StartFrame", random_start_frame);
        }
        m_speed_factor = DefaultSpeed;
        m_mpb.SetFloat("_CurrentFrame", 0);
        m_mpb.SetFloat("_PrevFrame", 0);
        m_mpb.SetFloat("_ScaleKnob", 1);
        m_renderer.SetPropertyBlock(m_mpb);
        m_relayer = MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance;
        // Per-frame updates depend on this subscription, so OnDestroy must remove it to stop
        // callbacks on a destroyed instance.
        m_relayer.e_OnLateUpdate += do_late_update;
    }

    void OnDestroy() {
        if (m_relayer != null) {
            m_relayer.e_OnLateUpdate -= do_late_update;
        }
    }
}
