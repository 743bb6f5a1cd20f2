/*
 * Shows one race in a season schedule list: title, place and track text, an image, and a playoff
 * marker shown when the item's GetBool is true. Visual state is played through an Animator when
 * one is assigned. Without one, the code falls back to toggling a darkener object. Regular and
 * disabled both darken the entry; in the fallback, only selection and ShowNonDarkenedState hide
 * the darkener. The interface SetData restores selection, sets visibility and fills the fields,
 * while the public SetData only fills them. Update refreshes the fields every frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachSeasonScheduleListDisplayElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable> , IMGIAnimatable
{
    /// <summary>
    /// Animator state hashes are computed once per instance and passed to Play.
    /// </summary>
    int darkened_anim = Animator.StringToHash("Button_Darkened");
    int highlighted_anim = Animator.StringToHash("Button_Highlighted");
    int normal_anim = Animator.StringToHash("Button_Normal");
    [SerializeField] private Image m_image = null;
    [SerializeField] private TextMeshProUGUI m_title_text = null;
    [SerializeField] private TextMeshProUGUI m_place_text = null;
    [SerializeField] private TextMeshProUGUI m_track_text = null;
    [SerializeField] private GameObject m_darkener = null;
    [SerializeField] private GameObject m_playoff_display = null;
    /// <summary>
    /// Mirrors the last GetBool value and drives the playoff marker.
    /// </summary>
    private bool m_is_chase = false;
    [SerializeField] private Animator m_button_animator = null;
    /// <summary>
    /// Set on selection and cleared on deselection; the interface SetData reads it to keep a
    /// rebound entry highlighted.
    /// </summary>
    private bool m_is_selected = false;
    IMachMenuButtonDisplayable m_data = null;

    void set_state_to_regular()
    {
        if(m_button_animator != null)
            m_button_animator.Play(darkened_anim);
        else
            set_to_darkened();
    }

    void set_state_to_disabled()
    {
        if(m_button_animator != null)
            m_button_animator.Play(darkened_anim);
        else
            set_to_darkened();
    }
    
    void set_state_to_selected()
    {
        if (m_button_animator != null)
            m_button_animator.Play(highlighted_anim);
        else
            set_to_highlight();
        m_is_selected = true;
    }

    /// <summary>
    /// Clears the darkened look without marking the entry selected, so a later SetData still treats
    /// it as unselected and darkens it again.
    /// </summary>
    public void ShowNonDarkenedState()
    {
        if (m_button_animator != null)
            m_button_animator.Play(normal_anim);
        else
            set_to_normal();
    }

    void set_state_to_deselected()
    {
        if (!m_data.IsEnabled())
        {
            set_state_to_disabled();
        }
        else
        {
            set_state_to_regular();
        }
        m_is_selected = false;
    }

    void set_to_darkened()
    {
        m_darkener.SetActive(true);
    }

    /// <summary>
    /// Highlight and normal differ only through the Animator; in the fallback both just hide the
    /// darkener.
    /// </summary>
    void set_to_highlight()
    {
        m_darkener.SetActive(false);
    }

    void set_to_normal()
    {
        m_darkener.SetActive(false);
    }

    void update_helper(string title,string sub_heading,string label, Sprite image, bool bool_check)
    {
        m_title_text.text = title;
        m_place_text.text = sub_heading;
        m_track_text.text = label;
        m_image.sprite = image;
        m_is_chase = bool_check;
        m_playoff_display.SetActive(m_is_chase);
    }
    void do_update()
    {
        if (m_data != null)
        {
            update_helper(m_data.GetTitle(), m_data.GetSubHeading(), m_data.GetLabel(), m_data.GetImage(), m_data.GetBool());
        }
        else
        {
            // With no bound item, every field is cleared and the playoff marker hidden.
            update_helper("","","",null,false);
        }
    }

    void Update()
    {
        do_update();
    }

    /// <summary>
    /// Binds and refills the fields without touching visibility or selection state, unlike the
    /// interface SetData below.
    /// </summary>
    public void SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        do_update();
    }

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        if (m_data.IsEnabled())
        {
            if (m_is_selected)
            {
                set_state_to_selected();
            }
            else
            {
                set_state_to_regular();
            }
        }
        else
        {
            set_state_to_disabled();
        }
        gameObject.SetActive(m_data.IsVisible());
        // Fields are filled here too, since Update does not run while the object is inactive.
        do_update();
    }

    void IMachListable<IMachMenuButtonDisplayable>.OnSelected() 
    {
        set_state_to_selected();
    }

    IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() 
    {
        yield break;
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
