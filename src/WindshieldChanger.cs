/*
 * Swaps the windshield material's texture and tint when the time of day changes, choosing between
 * the serialized day and night pairs; other time values leave the material unchanged.
 */
using UnityEngine;
using DORNEMEX.EventData;
using DORNEMEX.TrackSupport;

[RequireComponent(typeof(MeshRenderer))]
public class WindshieldChanger : MonoBehaviour {
  [SerializeField] Texture m_day_texture;
  [SerializeField] Color m_day_tint;

  // This is used if maximum lighting is desired.
  [SerializeField] Texture m_night_texture;
  [SerializeField] Color m_night_tint;
  private Material m_windshield_mat = null;

  private void maybe_update_windshield(TimeOfDay tod) {
    // Updates that arrive before Start has cached the material are ignored.
    if(m_windshield_mat != null) {
      switch (tod) {
        case TimeOfDay.DAY: {
            m_windshield_mat.SetTexture("_MainTex", m_day_texture);
            m_windshield_mat.SetColor("_Color", m_day_tint);
            break;
          }

        // Sunset shares the night look.
        case TimeOfDay.SUNSET: // fall
        case TimeOfDay.NIGHT: {
            m_windshield_mat.SetTexture("_MainTex", m_night_texture);
            m_windshield_mat.SetColor("_Color", m_night_tint);
            break;
          }
          default: break;

      }
    }

  }



  private void Start() {
    var meshRenderer = GetComponent<MeshRenderer>();
    // Reading material gives this renderer its own instance, which OnDestroy destroys.
    m_windshield_mat = meshRenderer.material;

    // Subscribed only after the material is cached, so every handled update can apply at once.
    TimeOfDayToggle.GetGlobal().TimeOfDayUpdateEvent += maybe_update_windshield;
  }

  private void OnDestroy() {
    if(m_windshield_mat != null) {
      Destroy(m_windshield_mat);
      m_windshield_mat = null;
    }
  }
}
