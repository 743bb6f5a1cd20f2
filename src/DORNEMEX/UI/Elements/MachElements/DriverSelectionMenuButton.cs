/*
 * Drives one driver entry in a menu list. The list that owns the data calls SetData, OnSelected,
 * OnDeselected and OnInteracted through the explicit IMachListable interface, and the button turns
 * each call into a selected flag on its OverlapingButtonAnimationSystem. SetData must run before
 * any other interface call, because those calls read m_data. The regular and disabled states both
 * clear the selected flag, so they differ only in which path reaches them.
 */
using System.Collections;
using DORNEMEX;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
public class DriverSelectionMenuButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{
	[SerializeField] private TextMeshProUGUI m_first_name;
	[SerializeField] private TextMeshProUGUI m_last_name;
    [SerializeField] private GameObject m_dlc_tag;
    [SerializeField] private GameObject m_dlc_scrim;
    [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;
    /// <summary>
    /// Set only by SetData. The enabled, selectable and visible queries forward to it.
    /// </summary>
    private IMachMenuButtonDisplayable m_data;

    void set_state_to_regular(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }

    void set_state_to_disabled(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }

    void set_state_to_selected(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(true, instant);
    }

    /// <summary>
    /// Picks an animated return state from the current data, so a button whose data became disabled
    /// while it was selected still clears its highlight.
    /// </summary>
    void set_state_to_deselected()
    {
        if (!m_data.IsEnabled()) {
            set_state_to_disabled(false);
            return;
        }

        set_state_to_regular(false);
    }

    void Start()
    {
        m_overlaping_button_anim_sys.Init();
    }

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        // Labels and both DLC objects are written only for enabled data. For disabled data they
        // keep whatever an earlier call wrote.
        if(m_data.IsEnabled()) {
            m_first_name.text = m_data.GetLabel();
            m_last_name.text = m_data.GetLabel2();
            m_dlc_tag.SetActive(m_data.GetBool());
            m_dlc_scrim.SetActive(m_data.GetBool());
            // A highlight that was already on when the data is refreshed is kept and replayed with
            // animation, while other enabled buttons snap to regular at once.
            if(m_overlaping_button_anim_sys.GetSelected()) {
                set_state_to_selected(false);
            } else {
                set_state_to_regular(true);
            }
        } else {
            set_state_to_disabled(true);
        }
        // Visibility is applied last and in both branches, so hidden data deactivates the whole
        // GameObject even when the data is enabled.
        this.gameObject.SetActive(m_data.IsVisible());
	}

    void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
    {
        set_state_to_selected(false);
    }

    IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
    {
        // Yields the animation system's enumerator, so a caller running this as a coroutine waits
        // for the press animation to finish.
        yield return m_overlaping_button_anim_sys.OnInteracted();
    }

    void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
    {
        set_state_to_deselected();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
    {
        return m_data.IsEnabled();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
    {
        return m_data.IsSelectable();
    }

    bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
    {
        return m_data.IsVisible();
    }
}
}
