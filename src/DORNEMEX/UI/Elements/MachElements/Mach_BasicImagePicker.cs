/*
 * Shows one picker tile as an image from an IMachMenuButtonDisplayable and substitutes a fallback
 * sprite when the data supplies none. The focus calls only flip m_is_selected and change nothing
 * on screen. Interaction ends at once.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;

using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class Mach_BasicImagePicker : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{
    
    [SerializeField] private UI.Image image_display;
    /// <summary>
    /// Assigned whenever GetImage returns null.
    /// </summary>
    [SerializeField] private Sprite display_for_missing_image;

    private IMachMenuButtonDisplayable m_data;
    private bool m_is_selected;


    private void set_state_to_disabled()
    {
    }

    private void set_state_to_selected()
    {
        m_is_selected = true;
    }

    private void set_state_to_deselected()
    {
        m_is_selected = false;
    }

    /// <summary>
    /// The sprite is set before any state handling, so a disabled item still shows its image.
    /// m_is_selected keeps its value from earlier focus calls. The object is then shown or hidden
    /// from IsVisible.
    /// </summary>
    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;

        image_display.sprite = m_data.GetImage();
        if (image_display.sprite == null)
        {
            image_display.sprite = display_for_missing_image;
        }

        if (m_data.IsEnabled())
        {
            if (m_is_selected)
            {
                set_state_to_selected();
            }
            else
            {
                set_state_to_deselected();
            }
        }
        else
        {
            set_state_to_disabled();
        }

        gameObject.SetActive(m_data.IsVisible());
    }

    public void InitVisuals(global::DORNEMEXAnimationSystem anim_sys)
    {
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
