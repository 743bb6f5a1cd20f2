/*
 * Drives a CanvasScaler. On PC, it switches the scaler to screen-size scaling against a 1920x1080
 * reference, expanding to fit. Each frame, it copies the player's screen scale setting into
 * scaleFactor whenever that setting differs from the last value applied.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

public class ScreenScaler : MonoBehaviour
{   
    [SerializeField] private CanvasScaler m_cs;

    void Start()
    {
        if (m_cs != null)
        {
            if (PlatformProxy.platformFeatures.GetPlatformType().isPC == true)
            {
                m_cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                m_cs.referenceResolution = new Vector2(1920f, 1080f);
                m_cs.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            }
            // Seeding with the canvas's current factor means the first Update writes only if the
            // setting differs from it.
            m_previous_scale = m_cs.scaleFactor;
        }
    }

    void Update()
    {
        if (m_cs != null)
        {
            float scale = 0f;
            // In the editor outside play mode, the scale is fixed at 1.
            if (Application.isPlaying == true)
            {
                scale = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData().screenScaleFactor;
            }
            else
            {
                scale = 1f;
            }
            if (Mathf.Approximately(scale, m_previous_scale) == false)
            {
                m_previous_scale = scale;
                m_cs.scaleFactor = m_previous_scale;
            }
        }
    }

    private float m_previous_scale = -1f;
};
