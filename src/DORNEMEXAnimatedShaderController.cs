/*
 * Cycles four global fade properties, named from the target, so that one slot at a time is fully
 * on and neighbouring slots cross-fade, timed by the physics tick. update_timeline must run before
 * update, because it fills the per-slot tick windows and the period used as the tick modulus. Only
 * the TV target animates here; when the track effects ask for the camera feed, slot 3 is held on
 * and the rest are held off.
 */
using DORNEMEX;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using UnityEngine;

public class DORNEMEXAnimatedShaderController : MonoBehaviour {
  public enum TARGET {
    Crowd,
    Flag,
    TV
  }

  [SerializeField]
  private float[] m_durations = { 1.0f, 1.0f, 1.0f, 5.0f };

  [SerializeField]
  private float m_transition_time = 0.5f;

  [SerializeField]
  private TARGET m_target = TARGET.TV;

  private const int SLOT_MAX = 4;
  private const float TICKS_PER_SECOND = 60.0f;

  private int[] m_property_ids = new int[SLOT_MAX];
  private int[] m_start_transition1 = new int[SLOT_MAX];
  private int[] m_end_transition1 = new int[SLOT_MAX];
  private int[] m_start_sustain = new int[SLOT_MAX];
  private int[] m_end_sustain = new int[SLOT_MAX];
  private int[] m_start_transition2 = new int[SLOT_MAX];
  private int[] m_end_transition2 = new int[SLOT_MAX];

  private int m_period;

  /// <summary>
  /// Lays the slots end to end, each a sustain followed by a fade-out, and the next slot's fade-in
  /// spans the same ticks as that fade-out. With the defaults (0.5 s transition, durations 1, 1, 1
  /// and 5 s), a transition is 30 ticks and the period is 600: slot 0 holds over ticks 0–60 and
  /// fades over 60–90 while slot 1 fades in.
  /// </summary>
  private void update_timeline() {
    int transition_ticks = (int)(m_transition_time * TICKS_PER_SECOND);

    // compute the initial transition
    m_period = transition_ticks * SLOT_MAX;

    // add all durations
    for (int i = 0; i < SLOT_MAX; ++i)
      m_period += (int)(m_durations[i] * TICKS_PER_SECOND);

    int start = 0;

    for (int i = 0; i < SLOT_MAX; ++i) {
      int duration_ticks = (int)(m_durations[i] * TICKS_PER_SECOND);
      m_start_sustain[i] = start;
      m_end_sustain[i] = start + duration_ticks;
      m_start_transition2[i] = start + duration_ticks;
      m_end_transition2[i] = start + duration_ticks + transition_ticks;

      // fill in the next transition1 while we're at it
      int next_slot = (i + 1) % SLOT_MAX;
      // For the last slot this wraps to slot 0, whose fade-in then ends exactly at the period.
      m_start_transition1[next_slot] = start + duration_ticks;
      m_end_transition1[next_slot] = start + duration_ticks + transition_ticks;

      // move to the next start position
      start += duration_ticks + transition_ticks;
    }
  }

  private void Start() {
    for (int i = 0; i < SLOT_MAX; ++i) {
      // sequence of shader values we'll be setting
      string prop = string.Format("_{0}Fade{1}", m_target, i);
      m_property_ids[i] = Shader.PropertyToID(prop);
    }

    update_timeline();
    MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate += update;
  }

  private void update() {
    if (m_target != TARGET.TV)
      return;

    int t = DORNEMEXGameMaster.GetGlobal().GetPhysicsPacket().gameinfo.tick % m_period;

    if (MonoLazySingleton<AtTrackEffects>.Instance.ShowCameraFeedOnJumbotron()) {
      // ignore client data, show camera's video feed on screen
      Shader.SetGlobalFloat(m_property_ids[3], 1.0f);

      // make sure our normal screens are off
      for (int i = 0; i < 3; ++i)
        Shader.SetGlobalFloat(m_property_ids[i], 0.0f);
    } else {
      // show client data
      for (int i = 0; i < 4; ++i) {
        int id = m_property_ids[i];
        float value = 0.0f;

        if (m_start_transition1[i] <= t && t < m_end_transition1[i]) {
          // At t 75 with the defaults, slot 1 reads 15 / 60 / 0.5 = 0.5 here while slot 0 reads
          // 0.5 on its way down.
          value = (t - m_start_transition1[i]) / TICKS_PER_SECOND / m_transition_time;
        } else if (m_start_sustain[i] <= t && t < m_end_sustain[i]) {
          value = 1.0f;
        } else if (m_start_transition2[i] <= t && t < m_end_transition2[i]) {
          int dt = t - m_start_transition2[i];
          value = 1.0f - dt / TICKS_PER_SECOND / m_transition_time;
        }

        Shader.SetGlobalFloat(id, value);
      }
    }
  }
}
