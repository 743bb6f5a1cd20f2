/*
 * Manages the attached camera's render texture. Awake picks the texture: the serialized asset if
 * set, otherwise whatever the camera already had, and none when headless. OnEnable then creates
 * and binds that texture, and OnDisable unbinds and releases it, so the GPU memory lives only
 * while the component is enabled.
 */
using UnityEngine;
using DORNEMEX;

[RequireComponent(typeof(Camera))]
public class CameraRenderTargetResourceManager : MonoBehaviour
{
    [SerializeField] private RenderTexture m_rt_asset;

    private RenderTexture m_rt;
    private Camera m_cam;

    void Awake()
    {
        m_cam = GetComponent<Camera>();
        if (m_rt_asset != null)
            m_cam.targetTexture = m_rt_asset;
        // Headless mode clears the target even when an asset was assigned, so m_rt ends up null
        // and OnEnable and OnDisable do nothing.
        if (Policy.IsHeadless())
            m_cam.targetTexture = null;
        m_rt = m_cam.targetTexture;
    }

    void OnEnable()
    {
        if (m_rt != null)
        {
            m_rt.Create();
            m_cam.targetTexture = m_rt;
        }
    }

    void OnDisable()
    {
        if (m_rt != null)
        {
            m_cam.targetTexture = null;
            m_rt.Release();
        }
    }
}
