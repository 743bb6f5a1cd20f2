/*
 * Puts a quad with m_material 50 units in front of the attached camera. Each frame it scales the
 * quad to fill a 16:9 frustum and shrinks the camera viewport so that 16:9 area fits the screen.
 * Awake builds the quad as a child on the same layer, Update runs only once both camera and quad
 * exist, and enable, disable and destroy mirror onto the quad.
 */
using UnityEngine;

public class PrerenderedSceneFacade : MonoBehaviour
{
	[SerializeField] private Material m_material;
	[SerializeField] private Mesh m_quad_mesh;

	private const float PLANE_DISTANCE = 50.0f;
	private Camera m_camera;
	private GameObject m_quad_obj;

	private void Awake()
	{
		m_camera = GetComponent<Camera>();
		m_quad_obj = new GameObject("SceneFacade");
		m_quad_obj.layer = gameObject.layer;
		var quad_transform = m_quad_obj.transform;

		quad_transform.SetParent(transform);
		quad_transform.localRotation = Quaternion.identity;
		quad_transform.localPosition = PLANE_DISTANCE * Vector3.forward;

		var quad_meshfilter = m_quad_obj.AddComponent<MeshFilter>();
		var quad_renderer = m_quad_obj.AddComponent<MeshRenderer>();

		quad_meshfilter.sharedMesh = m_quad_mesh;
		quad_renderer.sharedMaterials = new Material[] { m_material };
		quad_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}

	private void Update()
	{
		if (m_camera != null && m_quad_obj != null)
		{
			float device_ar = (float)Screen.width / (float)Screen.height;
			float fov = m_camera.fieldOfView;

			// Need to set the camera's AR, so Unity will generate a correct view space rect.
			m_camera.aspect = 16.0f / 9.0f;

			// Frustum height at the plane is 2·d·tan(fov/2) with fov in degrees, so fov 60 gives
			// 2·50·0.577 ≈ 57.7 tall and ≈ 102.6 wide.
			float render_target_height = 2.0f * PLANE_DISTANCE * Mathf.Tan(Mathf.PI * fov / 360.0f);
			float render_target_width = 16.0f / 9.0f * render_target_height;

			m_quad_obj.transform.localScale = new Vector3(render_target_width, render_target_height, 1.0f);
			
			var viewport_rect = new Rect(0, 0, 1.0f, 1.0f);

			// If the device AR is narrower than the render target
			if (device_ar < 16.0f / 9.0f)
			{
				// A 4:3 screen gives sc = 0.75, so the view spans y 0.125 to 0.875, leaving bars
				// top and bottom.
				float sc = device_ar / (16.0f / 9.0f);
				viewport_rect.y = 0.5f * (1.0f - sc);
				viewport_rect.height = sc;
			}
			else // Device AR is wider than the render target.
			{
				float sc = (16.0f / 9.0f) / device_ar;
				viewport_rect.x = 0.5f * (1.0f - sc);
				viewport_rect.width = sc;
			}

			m_camera.rect = viewport_rect;
		}
	}

	private void OnEnable()
	{
		if (m_quad_obj != null)
		{
			m_quad_obj.SetActive(true);
		}
	}

	private void OnDisable()
	{
		if (m_quad_obj != null)
		{
			m_quad_obj.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (m_quad_obj != null)
		{
			Destroy(m_quad_obj);
			m_quad_obj = null;
		}
	}
}
