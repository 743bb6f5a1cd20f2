/*
 * Shares one fade canvas among several requesters. Each caller gets a VSFadeHandle from
 * AllocHandle and sets a level in it. Every frame the handle with the highest level sets the
 * CanvasGroup alpha, and the canvas object is deactivated when that level is 0.01 or less. The
 * same dominant handle supplies the audio level reported to callers.
 */
using System.Collections.Generic;
using DORNEMEX;       // Game Namespace
using UnityEngine;
using UnityEngine.UI;

public class VSActualFade : MonoBehaviour
{
    /// <summary>
    /// Holds one requester's fade level and the audio level to use when fully faded, which defaults
    /// to 0.
    /// </summary>
    public class VSFadeHandle
    {
        public void Set(float v) { m_val = v; }
        public float Get() { return m_val; }
        // get a good audio level based on the overlay's current state given to this
        // handle.
        public float GetAudioLevel()
        {
            return DORNEMEXMath.Interpolate(1.0f, m_audio_f, m_val);
        }

        // when completely faded, what is the audio drop level?
        // 1.0f = _not_ muting.
        public void SetMinAudioLevel(float f)
        {
            m_audio_f = f;
        }

        private float m_val;
        private float m_audio_f;
        public VSFadeHandle()
        {
            m_audio_f = 0.0f;
        }
    };

    List<VSFadeHandle> m_h;
    [SerializeField] private GameObject m_fade_canvas;
    private CanvasGroup m_cg;

    /// <summary>
    /// Returns the handle with the highest value; on ties the earliest allocated handle wins, and a
    /// null or empty list gives null.
    /// </summary>
    private static VSFadeHandle get_dominant_fade_handle(List<VSFadeHandle> l) 
    {
        if (l == null || l.Count == 0)
        {
            return null;
        }

        var ret = l[0];
        var ret_val = ret.Get();
        for(int i = 1; i < l.Count; i++)
        {
            var val = l[i].Get();
            if (val <= ret_val)
            {
                continue;
            }
            ret_val = val;
            ret = l[i];
        }
        return ret;
    }

    void Awake()
    {
        // m_fade_canvas must be assigned in the inspector and carry a CanvasGroup, because Update
        // writes m_cg.alpha every frame.
        m_cg = m_fade_canvas.GetComponent<CanvasGroup>();
    }

    void Update()
    {
        var h = get_dominant_fade_handle(m_h);
        // 0 means nobody is listening. 1 means someone has set it to fully blur.
        var level = h == null ? 0.0f : h.Get();

        var want_active = level > 0.01f;
        if (want_active != m_fade_canvas.activeSelf)
        {
            m_fade_canvas.SetActive(want_active);
        }
        m_cg.alpha = level;
    }

    public float GetAlpha()
    {
        var h = get_dominant_fade_handle(m_h);
        return h == null ? 0.0f : h.Get();
    }

    public float GetAudioLevel()
    {
        var h = get_dominant_fade_handle(m_h);
        // With no handles allocated, audio is reported at the full level of 1.0.
        return h == null ? 1.0f : h.GetAudioLevel();
    }

    public VSFadeHandle AllocHandle()
    {
        if (m_h == null)
        {
            m_h = new List<VSFadeHandle>();
        }

        VSFadeHandle h = new VSFadeHandle();
        m_h.Add(h);
        return h;
    }
};
