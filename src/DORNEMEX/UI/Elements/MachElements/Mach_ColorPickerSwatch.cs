/*
 * Shows one colour-picker swatch as a plain colour, a rainbow object or a hair-tone object, chosen
 * from two flags of an IMachMenuButtonDisplayable. The focus calls only set m_is_selected, with no
 * visual change, and interaction ends at once.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;

using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class Mach_ColorPickerSwatch : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

    [SerializeField] private UI.Image color_swatch;
    [SerializeField] private GameObject rainbow_swatch;
    [SerializeField] private GameObject hairtone_swatch;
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

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;

        // The colour is assigned even when the plain swatch is hidden. The plain swatch shows only
        // when both GetBool and GetBool2 are false.
        color_swatch.color = m_data.GetColor();
        color_swatch.gameObject.SetActive(m_data.GetBool() == false && m_data.GetBool2() == false);
        // GetBool shows the rainbow object and GetBool2 the hair-tone object. If both flags are
        // true, both objects show.
        rainbow_swatch.SetActive(m_data.GetBool());
        hairtone_swatch.SetActive(m_data.GetBool2());

        // The visuals above are set whether or not the item is enabled. This block only keeps the
        // selection flag.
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
