/*
 * Displays one track choice as a selectable list button with a title, a resource name, and a DLC
 * tag and scrim driven by the data's bool flag. The list owner binds data with SetData and reports
 * selection changes, which map to the overlapping-button animation system's selected flag.
 * Interaction waits on that system's interaction routine. Text is only written in SetData, and
 * only for enabled entries, so a disabled entry keeps whatever labels it showed before.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DORNEMEX;


namespace DORNEMEX.UI.Elements.MachElements
{
public class TrackSelectionMenuButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{
    [SerializeField] private TextMeshProUGUI m_title = null;
    [SerializeField] private TextMeshProUGUI m_resource_name = null;
    [SerializeField] private GameObject m_dlc_tag;
    [SerializeField] private GameObject m_dlc_scrim;
    [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

    // Private members
    private IMachMenuButtonDisplayable m_data;

    #region State Machine
    // State Transitions
    private void set_state_to_regular(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }
    private void set_state_to_disabled(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(false, instant);
    }
    private void set_state_to_selected(bool instant)
    {
        m_overlaping_button_anim_sys.SetSelected(true, instant);
    }

    /// <summary>
    /// Disabled entries go to the disabled state and enabled ones to regular, both animated; both
    /// only clear the selected flag.
    /// </summary>
    private void set_state_to_deselected()
    {
        if (!m_data.IsEnabled())
        {
            set_state_to_disabled(false);
        }
        else
        {
            set_state_to_regular(false);
        }
    }
    #endregion

    // MonoBehaviour Methods
    private void Start()
    {
        m_overlaping_button_anim_sys.Init();
    }

    // IMachListable Methods
    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        
        if (m_data.IsEnabled())
        {
            m_title.text = m_data.GetLabel();
            m_resource_name.text = m_data.GetLabel2();
            m_dlc_tag.SetActive(m_data.GetBool());
            m_dlc_scrim.SetActive(m_data.GetBool());
            
            // If the animation system still reports selected when new data arrives, the selected
            // state is re-applied with animation; otherwise the regular state snaps instantly.
            if (m_overlaping_button_anim_sys.GetSelected())
            {
                set_state_to_selected(instant: false);
            }
            else
            {
                set_state_to_regular(instant: true);
            }
        }
        else
        {
            set_state_to_disabled(instant: true);
        }

        // Visibility is applied last, after the labels and state are set.
        this.gameObject.SetActive(m_data.IsVisible());
    }

    void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
    {
        set_state_to_selected(instant: false);
    }

    IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
    {
        // The caller's coroutine waits until the animation system's interaction routine finishes.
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
