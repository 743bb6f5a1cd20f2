/*
 * Shows a make-selection button with a logo and marks focus by playing the Button_Normal or
 * Button_Highlighted animator state. SetData replays the highlighted state if the button had
 * focus. Disabled buttons play the normal state.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;

using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class Mach_MyDriver_MakeSelectButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

    [SerializeField] private UI.Image logoImage;
    [SerializeField] private Animator m_button_animator;

    /// <summary>
    /// Each state name is hashed once per instance, so Play receives an int.
    /// </summary>
    private int normal_anim = Animator.StringToHash("Button_Normal");
    private int highlighted_anim = Animator.StringToHash("Button_Highlighted");
    private bool m_is_selected;
    private IMachMenuButtonDisplayable m_data;

    private void set_state_to_regular()
    {
        m_button_animator.Play(normal_anim);
    }

    private void set_state_to_disabled()
    {
        m_button_animator.Play(normal_anim);
    }

    private void set_state_to_selected()
    {
        m_button_animator.Play(highlighted_anim);
        m_is_selected = true;
    }

    /// <summary>
    /// The disabled and regular paths both play Button_Normal, and the flag is cleared after
    /// either.
    /// </summary>
    private void set_state_to_deselected()
    {
        if (m_data.IsEnabled() == false)
        {
            set_state_to_disabled();
        }
        else
        {
            set_state_to_regular();
        }
        m_is_selected = false;
    }

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;


        if (m_data.IsEnabled())
        {
            // The logo is set only for enabled data, so a disabled button keeps whichever logo it
            // had last.
            logoImage.sprite = m_data.GetImage();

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
