/*
 * Shows one decal choice as an image and falls back to a no-decal sprite when the data has none.
 * SetData always switches the DLC tag and scrim off. The focus calls only record m_is_selected,
 * with no visual change.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;

using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class Mach_DecalPicker : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

    [SerializeField] private UI.Image decal_swatch;
    [SerializeField] private Sprite no_decal;
    [SerializeField] private GameObject m_dlc_tag;
    [SerializeField] private GameObject m_dlc_scrim;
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
    /// Turns the tag and the scrim on or off together.
    /// </summary>
    private void set_as_dlc(bool is_dlc)
    {
        m_dlc_tag.SetActive(is_dlc);
        m_dlc_scrim.SetActive(is_dlc);
    }


    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;

        // The sprite is assigned before the null check so that a missing image can be replaced by
        // no_decal.
        decal_swatch.sprite = m_data.GetImage();
        set_as_dlc(false);

        if (decal_swatch.sprite == null)
        {
            decal_swatch.sprite = no_decal;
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

        // Visibility is applied after all content, regardless of the enabled state.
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
