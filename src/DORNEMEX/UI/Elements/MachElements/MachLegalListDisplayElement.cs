/*
 * Shows one entry of a legal text list as two Text fields: the page text from the item's GetTitle
 * and the body from GetLabel. SetData stores the item, makes the GameObject active only when the
 * item is visible, and fills the text at once. Update then refills both fields every frame, so
 * later changes in the item show up, and blanks them while no item is bound. The regular, disabled
 * and selected state methods have no bodies, so selection changes nothing on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using DORNEMEX.UI.Elements;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachLegalListDisplayElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable> , IMGIAnimatable
{
    [SerializeField] private Text m_page_text = null;
    [SerializeField] private Text m_legal_text = null;
    /// <summary>
    /// Null until SetData runs; the interface queries and set_state_to_deselected read it without a
    /// null check.
    /// </summary>
    IMachMenuButtonDisplayable m_data = null;

    void set_state_to_regular()
    {
    }

    void set_state_to_disabled()
    {
    }
    
    void set_state_to_selected()
    {
        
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
    }

    void update_helper(string page_text, string legal_text)
    {
        m_page_text.text = page_text;
        m_legal_text.text = legal_text;
    }
    void do_update()
    {
        if (m_data != null)
        {
            update_helper(m_data.GetTitle(), m_data.GetLabel());
        }
        else
        {
            // With no bound item, both fields are cleared rather than left with stale text.
            update_helper("","");
        }
    }

    void Update()
    {
        do_update();
    }

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;
        if (m_data.IsEnabled())
        {
            set_state_to_regular();
        }
        else
        {
            set_state_to_disabled();
        }
        gameObject.SetActive(m_data.IsVisible());
        // Fills the text right away. If IsVisible was false, the object is now inactive and its
        // Update will not run, so this is the only refresh it gets.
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
