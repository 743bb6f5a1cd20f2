/*
 * Plain loading screen implementing ILoadingIndicator. Awake caches the canvas and image and hides
 * the object. StartLoad shows the object, camera and canvas, makes the image fully opaque and
 * disables controller input, and EndLoad undoes each of these. SetLoadingText appends lines to a
 * buffer that StartLoad resets to a header.
 */
using DORNEMEX.Globals;
using DORNEMEX.Input;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LevelLoadingIndicator : MonoBehaviour, ILoadingIndicator
{
    Canvas m_canvas;
    /// <summary>
    /// Public and used without a null check by StartLoad and EndLoad, so it must be assigned.
    /// </summary>
    public Camera m_camera;
    Image m_image;
    StringBuilder m_load_text;

    void Awake()
    {
        m_load_text = new StringBuilder(4096);

        m_image = GetComponentInChildren<Image>();
        m_canvas = GetComponent<Canvas>();
        gameObject.SetActive(false);
    }

    string ILoadingIndicator.Name()
    {
        return "LevelLoadingIndicator";
    }

    void ILoadingIndicator.StartLoad()
    {
        // Setting Length to 0 empties the builder and keeps its 4096-character capacity.
        m_load_text.Length = 0;
        m_load_text.Append("Load Times:");
        gameObject.SetActive(true);
        m_camera.gameObject.SetActive(true);
        m_camera.enabled = true;
        m_canvas.enabled = true;
        m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 1.0f);
        DORNEMEX_ControllerInput.SetInputActive(false);
    }

    void ILoadingIndicator.EndLoad()
    {
        m_camera.enabled = false;
        m_camera.gameObject.SetActive(false);
        m_canvas.enabled = false;
        DORNEMEX_ControllerInput.SetInputActive(true);
        gameObject.SetActive(false);
    }

    void ILoadingIndicator.SetLoadingText(string text)
    {
        m_load_text.Append("\n");
        m_load_text.Append(text);
    }
}
