/*
 * Scales the direct children of a chosen parent by the player's screen scale setting. Initialize
 * records each child's original localScale and applies the current scale. It skips children
 * without a RectTransform and children carrying InGameScreenScalerAbstainer. Update then reapplies
 * the scale only when the setting changes. Each scale is applied to the recorded original, so
 * repeated changes do not compound.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameScreenScaler : MonoBehaviour
{   
    [SerializeField] private GameObject m_element_parent;

    void Update ()
    {
        // Nothing happens until Initialize has built the list.
        if (m_rts == null)
            return;
        
        float scale = GetScale();
        if (Mathf.Approximately(scale, m_scale) == false)
        {
            m_scale = scale;
            apply_scale_to_rts();
        }
    }

    public void Initialize ()
    {
        collect_child_rts();
        m_scale = GetScale();
        apply_scale_to_rts();
    }
    
    public float GetScale ()
    {
        // Outside play mode the scale is fixed at 1 and player settings are not read.
        if (Application.isPlaying == true)
            return DORNEMEX.GameState.GSProxy.playerState.GetSettingsData().screenScaleFactor;
        else
            return 1f;
    }
    
    void apply_scale (RectTransformScaleData rt)
    {
        // For example, an original scale of (1,1,1) at 1.2 becomes (1.2,1.2,1.2), and returning to
        // 1 restores (1,1,1).
        rt.xf.localScale = rt.orig_scale*m_scale;
    }

    void apply_scale_to_rts ()
    {
        for (int idx = 0; idx < m_rts.Count; ++idx)
        {
            RectTransformScaleData rt = m_rts[idx];
            (this).apply_scale(rt);
        }
    }

    void collect_child_rts ()
    {
        m_rts = new List<RectTransformScaleData>();
        int child_cnt = m_element_parent.transform.childCount;
        for (int idx = 0; idx < child_cnt; ++idx)
        {
            // Only immediate children are scanned; deeper descendants keep their own scale.
            RectTransform rt = m_element_parent.transform.GetChild(idx).gameObject.GetComponent<RectTransform>();
            if (rt == null)
                continue;
            if (rt.GetComponent<InGameScreenScalerAbstainer>() != null)
                continue;

            RectTransformScaleData data = new RectTransformScaleData(rt);
            m_rts.Add(data);
        }
    }

    class RectTransformScaleData
    {
        public readonly RectTransform xf;
        public readonly Vector3 orig_scale;
        public RectTransformScaleData (RectTransform r)
        { if (r != null) { xf = r; orig_scale = r.localScale; } }
    }

    List<RectTransformScaleData> m_rts;
    float m_scale;

    [System.Diagnostics.Conditional("VERBOSE")]
    void log_verbose (string fmt, params object[] args)
    {
    }
}
