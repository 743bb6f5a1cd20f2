/*
 * Drives three global shader floats from the race flag on each relayed update. Under a green flag,
 * property 0 is set to 1 and the other two to 0. Under any other flag, property 0 is cleared and
 * properties 1 and 2 take turns every m_rate ticks, each eased toward its target rather than
 * switched at once.
 */
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using UnityEngine;

public class DORNEMEXAnimatedLightsShaderController : MonoBehaviour {
  [SerializeField]
  private int m_rate = 10;

  [SerializeField]
  private float m_smoothing = 0.6f;

  private float[][] m_weights = {
    new float[]{ 1.0f, 0.0f },
    new float[]{ 0.0f, 1.0f }
  };

  /// <summary>
  /// Last smoothed values survive green periods, so a later yellow phase eases on from where the
  /// previous one stopped.
  /// </summary>
  private float[] m_last_v = new float[2];
  private int[] m_property_ids = new int[3];

  private void Start() {
    clamp_smoothing();

    // pairs of Yellow shader value and a bool to be used to
    // turn them on and off respectively
    for (int i = 0; i < 3; ++i) {
      string prop = $"_LightFade{i}";
      m_property_ids[i] = Shader.PropertyToID(prop);
    }

    MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate += update;
  }

  private void OnValidate() {
    clamp_smoothing();
  }

  private void update() {
    DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
    PhysType.RaceFlag race_flag = gm.GetDeityMessage().race_flag;

    if (race_flag == PhysType.RaceFlag.RF_GREEN) {
      set_lights_green();
    } else {
      set_lights_yellow(gm.GetPhysicsPacket().gameinfo.tick);
    }
  }

  private void set_lights_yellow(int tick) {
    Shader.SetGlobalFloat(m_property_ids[0], 0);
    // With m_rate 10, ticks 0–9 give index 0 and ticks 10–19 index 1, so each row of m_weights
    // puts its light fully on in one phase and off in the other.
    int idx = (tick / m_rate) % 2;

    // set the value for each pair
    for (int i = 0; i < 2; ++i) {
      // Eases from the last value: at smoothing 0.6, a light moving from 0 toward 1 reads 0.6,
      // then 0.84.
      float v = smooth(m_last_v[i], m_weights[i][idx], m_smoothing);
      m_last_v[i] = v;
      Shader.SetGlobalFloat(m_property_ids[i + 1], v);
    }
  }

  private void set_lights_green() {
    Shader.SetGlobalFloat(m_property_ids[0], 1);
    Shader.SetGlobalFloat(m_property_ids[1], 0);
    Shader.SetGlobalFloat(m_property_ids[2], 0);
  }

  private void set_lights_off() {
    Shader.SetGlobalFloat(m_property_ids[0], 0);
    Shader.SetGlobalFloat(m_property_ids[1], 0);
    Shader.SetGlobalFloat(m_property_ids[2], 1);
  }

  private void clamp_smoothing() {
    // Kept within 0 to 1 so smooth lands between the old and new values.
    m_smoothing = Mathf.Clamp(m_smoothing, 0.0f, 1.0f);
  }

  private static float smooth(float old_v, float new_v, float smoothing) {
    return (new_v - old_v) * smoothing + old_v;
  }
}
