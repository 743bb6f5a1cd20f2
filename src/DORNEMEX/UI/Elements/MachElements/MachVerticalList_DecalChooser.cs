/*
 * A switchable vertical list row that shows the name of the chosen decal from the item's
 * GetLabel2, or the word None. SetData sets visibility and the text, then applies selected,
 * regular or disabled styling, with m_is_selected keeping a rebound row selected. The three styles
 * change only font size, colour and alignment. Size and colour come from MachStyleSupplier, and
 * alignment is always centred. Update rewrites the text every frame and clears it while no item is
 * bound; the stepping and arrow hooks are empty.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachVerticalList_DecalChooser : AMachVListSwitchable
{
    [SerializeField] private TextMeshProUGUI m_text = null;
    /// <summary>
    /// Shown in place of a missing decal name.
    /// </summary>
    const string NO_DECAL_TEXT = "None";
    protected bool m_is_selected = false;

	public override IEnumerator Increment( bool is_at_edge)
	{
	     yield break;
	}

	public override IEnumerator Decrement( bool is_at_edge)
	{
		yield break;
	}

	public override void InitVisuals(bool is_at_low_edge,bool is_at_high_edge,DORNEMEXAnimationSystem anim_system)
	{
	}

    public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
    {
    }

	public override void SetEnabled(bool enable)
	{
	}

    #region IMachListable

	public override void SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;

		gameObject.SetActive(m_data.IsVisible());
		m_text.text = m_data.GetLabel2();
		if (m_text.text == null)
		{
			m_text.text = NO_DECAL_TEXT;
		}

		if(m_data.IsEnabled())
		{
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
	}
    #endregion

    void set_state_to_selected()
    {
        m_text.fontSize = MachStyleSupplier.verticalListSwitchSelectedTextSize;
        m_text.color = MachStyleSupplier.verticalListSelectedTextColor;
        m_text.alignment = TextAlignmentOptions.Center;
		// Only the selected and regular styles change m_is_selected. Disabled leaves it as it was,
		// so an item that becomes enabled again gets back its earlier selection on the next
		// SetData.
		m_is_selected = true;
    }
    void set_state_to_disabled()
    {
		m_text.fontSize = MachStyleSupplier.verticalListSwitchUnselectedTextSize;
        m_text.color = MachStyleSupplier.verticalListDisabledTextColor;
        m_text.alignment = TextAlignmentOptions.Center;
    }

    void set_state_to_regular()
    {
		m_text.fontSize = MachStyleSupplier.verticalListSwitchUnselectedTextSize;
        m_text.color = MachStyleSupplier.verticalListTextColor;
        m_text.alignment = TextAlignmentOptions.Center;
		m_is_selected = false;
    }

    /// <summary>
    /// Selection applies whatever IsEnabled says; only deselection checks it.
    /// </summary>
    public override void OnSelected()
    {
        set_state_to_selected();
    }

    public override void OnDeselected()
    {
        if (m_data.IsEnabled())
        {
            set_state_to_regular();
        }
        else
        {
            set_state_to_disabled();
        }
    }

    void Update()
    {
        if (m_data != null)
        {
            m_text.text = m_data.GetLabel2();
            if (m_text.text == null)
            {
                m_text.text = NO_DECAL_TEXT;
            }
        }
        else
        {
            // With no bound item, the text is cleared rather than set to None.
            m_text.text = "";
        }
    }
}
}
