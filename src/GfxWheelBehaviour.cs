/*
 * Places a wheel model from the physics wheel pose and shows, hides or deactivates its child mesh
 * renderers.
 */
using UnityEngine;
using PhysType;

public class GfxWheelBehaviour : MonoBehaviour, IGfxWheel {
  Transform m_xform;
  MeshRenderer[] m_renderers;

  /// <summary>
  /// Hides or shows the meshes while their GameObjects stay active, unlike set_go_enabled.
  /// </summary>
  void set_vis(bool b) {
    for (int i = 0; i < m_renderers.Length; ++i) {
      m_renderers[i].enabled = b;
    }
  }

	void set_go_enabled(bool b) {
		for (int i = 0; i < m_renderers.Length; ++i) {
			m_renderers[i].gameObject.SetActive(b);
		}
	}

	void Awake() {
    m_xform = transform;
    // Collected once, so renderers added later are not affected.
    m_renderers = GetComponentsInChildren<MeshRenderer>();
  }
	
	void IGfxWheel.SetWheelPacket(LWheelPacket wp, float ignored_filth) {
		m_xform.position = wp.f.pos.Convert();
		m_xform.rotation = wp.f.q.Convert();
	}

	void IGfxWheel.SetTransparent(bool b) {
	}

	void IGfxWheel.SetVis(bool b) {
		set_vis(b);
	}

	void IGfxWheel.SetEnabled(bool b) {
		set_go_enabled(b);
	}
}
