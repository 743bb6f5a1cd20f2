/*
 * Displays one response option as a list tile. The tile is highlighted and fully opaque when
 * selected and dimmed to 0.4 alpha otherwise, and the disabled look is the same as the regular
 * one. Selection is kept in its own m_is_selected flag, so re-binding data with SetData keeps a
 * selected tile selected. The message text is refreshed from the bound data every frame in Update.
 * The vertical list control members are empty, except SetEnabled, which only applies the regular
 * look.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
public class TweetResponseTile : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable, IMachVListControlDisplayable
{
    [SerializeField] private TextMeshProUGUI m_response_message;
    [SerializeField] private GameObject m_highlight;

    private IMachMenuButtonDisplayable m_data;
    /// <summary>
    /// Set and cleared only by the state methods; SetData reads it to restore the selection after
    /// new data is bound.
    /// </summary>
    private bool m_is_selected;

    // STATES
    private void set_state_to_regular()
    {
        m_is_selected = false;

        m_highlight.SetActive(false);
        m_response_message.alpha = 0.4f;
    }

    private void set_state_to_selected()
    {
        m_is_selected = true;

        m_highlight.SetActive(true);
        m_response_message.alpha = 1.0f;
    }

    private void set_state_to_disabled()
    {
        set_state_to_regular();
    }


    // HELPERS
    private void set_visuals_from_data(bool is_data_valid)
    {   
        if(is_data_valid)
        {
            m_response_message.text = m_data.GetTitle();
        }
        else
        {
            m_response_message.text = "";
        }
    }

	private void OnAwake()
	{
        set_state_to_regular();
	}

	private void Update()
	{
        // Each frame the title is copied from the data, or the text is cleared while no data is
        // bound.
        set_visuals_from_data(m_data != null);
	}

	void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;

        if(m_data.IsEnabled())
        {
            // A tile that was selected before re-binding stays selected; otherwise it returns to
            // the regular look.
            if(m_is_selected)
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

        this.gameObject.SetActive(data.IsVisible());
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
        // Enabled and disabled both end in the regular look and clear the selection flag.
        if(m_data.IsEnabled())
        {
            set_state_to_regular();
        }
        else
        {
            set_state_to_disabled();
        }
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

    /*
     * Not Needed but included as a safety measure
     */
    IEnumerator IMachVListControlDisplayable.Increment(bool value)
    {
		// Increment and Decrement finish at once without changing anything.
		yield break;
    }

    IEnumerator IMachVListControlDisplayable.Decrement(bool value)
    {
		yield break;
    }

    void IMachVListControlDisplayable.InitVisuals(bool value1, bool value2, DORNEMEXAnimationSystem anim_system)
    {
        // this one is pretty safe to just not do anything with
    }

    void IMachVListControlDisplayable.SetArrowStatus(bool value1, bool value2)
    {
		// this one is pretty safe to just not do anything with
    }

    void IMachVListControlDisplayable.SetEnabled(bool enable)
    {
        // Either argument leaves the tile unselected with the dimmed look.
        if(enable)
        {
            set_state_to_regular();
        }
        else
        {
            set_state_to_disabled();
        }
    }

    void IMachVListControlDisplayable.SetTitle(string title)
    {
		// this one is pretty safe to just not do anything with
    }

    GameObject IMachVListControlDisplayable.GetAttachPoint()
    {
        // No attach point is offered, so callers get null.
        return null;
    }
}
}
