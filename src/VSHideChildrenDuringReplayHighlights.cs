/*
 * Hides all direct children while the replay plays highlights and shows them otherwise. Children
 * are captured once in Awake, so children added later are never toggled. OnEnable applies the
 * current state, and Update polls the controller each frame and reapplies only when the state
 * flips.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class VSHideChildrenDuringReplayHighlights : MonoBehaviour
{   
    List<GameObject>        m_children;
    bool                    m_is_highlight_mode;

    static DORNEMEXReplayHighlightsController GetController ()
    {
        return DORNEMEXGameMaster.GetGlobal().GetReplayHighlightsController();
    }

    void set_hidden_based_on_state ()
    {
        int     num_children = m_children.Count;
        
        for ( int i = 0; i < num_children; ++i )
            m_children[i].SetActive ( !m_is_highlight_mode );
    }

    void Awake ()
    {
        m_children = new List<GameObject>(16);
        Transform   tx = transform;
        int         num_children = tx.childCount;
        
        for ( int i = 0; i < num_children; ++i ) {
            m_children.Add ( tx.GetChild(i).gameObject );
        }
    }

    void OnEnable ()
    {
        // Applying unconditionally here resyncs the children after any time spent disabled, when
        // Update was not polling.
        m_is_highlight_mode = GetController().ReplayIsHighlight();
        set_hidden_based_on_state();
    }

    void Update ()
    {
        bool    is_highlighting = GetController().ReplayIsHighlight();
        bool    has_changed_state = false;

        if ( is_highlighting != m_is_highlight_mode )
            has_changed_state = true;
     
        m_is_highlight_mode = is_highlighting;

        if ( has_changed_state ) {
            set_hidden_based_on_state();
        }
    }
}
