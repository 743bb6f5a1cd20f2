/*
 * Shows one global multiplayer leaderboard row: ordinal position, user name and lap time, plus a
 * highlight object for the selected row. SetData hides the three text fields for disabled items.
 * For enabled items it fills them from GetInt, GetTitle and GetSubHeading, then reapplies selected
 * or regular styling from m_is_selected, so a rebound row keeps its highlight. Selected and
 * regular styling differ only in text colour and the highlight; both use the primary regular font.
 * Disabled rows draw the same as regular ones.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachMultiplayerGlobalLeaderboardRow : AMachVisual, IMachListable<IMachMenuButtonDisplayable> , IMGIAnimatable
{
    [SerializeField] private TextMeshProUGUI m_position = null;
	[SerializeField] private TextMeshProUGUI m_user_name = null;
	[SerializeField] private TextMeshProUGUI m_lap_time = null;
	[SerializeField] private GameObject m_highlight = null;
	/// <summary>
	/// Set by set_state_to_selected and cleared by set_state_to_deselected; SetData reads it to
	/// restore the look after rebinding.
	/// </summary>
	private bool m_is_selected = false;

	IMachMenuButtonDisplayable m_data = null;

	void set_state_to_regular()
	{
		// The font is reassigned on every state change; the as-cast gives null if the supplied
		// font is not a TMP_FontAsset.
		m_position.font = MachStyleSupplier.primaryRegularFont as TMP_FontAsset;
		m_lap_time.font = MachStyleSupplier.primaryRegularFont as TMP_FontAsset;
		m_user_name.font = MachStyleSupplier.primaryRegularFont as TMP_FontAsset;

		m_position.color = MachStyleSupplier.ingameOverlaysLeaderboardTextDeselected;
		m_lap_time.color = MachStyleSupplier.ingameOverlaysLeaderboardTextDeselected;
		m_user_name.color = MachStyleSupplier.ingameOverlaysLeaderboardTextDeselected;
		m_highlight.SetActive(false);
	}

	void set_state_to_disabled()
	{
		set_state_to_regular();
	}

	void set_state_to_selected()
	{
		m_position.font = MachStyleSupplier.primaryRegularFont as TMP_FontAsset;
		m_lap_time.font = MachStyleSupplier.primaryRegularFont as TMP_FontAsset;
		m_user_name.font = MachStyleSupplier.primaryRegularFont as TMP_FontAsset;

		m_position.color = MachStyleSupplier.ingameOverlaysLeaderboardTextSelected;
		m_lap_time.color = MachStyleSupplier.ingameOverlaysLeaderboardTextSelected;
		m_user_name.color = MachStyleSupplier.ingameOverlaysLeaderboardTextSelected;
		m_highlight.SetActive(true);
		m_is_selected = true;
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

    /// <summary>
    /// Turns a zero-based rank into a one-based ordinal string via StringUtil, so rank 0 becomes
    /// the ordinal of 1. Negative ranks give an empty string and leave the position cell blank.
    /// </summary>
    string entry_list_ordinal(int num)
    {
        if (num < 0)
        {
            return ("");
        }

        return(StringUtil.MakeOrdinalString(num+1));
    }
    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;
        // Text fields are shown only for enabled items, so a disabled entry appears as an empty
        // row that still takes the regular styling.
        m_position.gameObject.SetActive(m_data.IsEnabled());
        m_lap_time.gameObject.SetActive(m_data.IsEnabled());
        m_user_name.gameObject.SetActive(m_data.IsEnabled());

        if (m_data.IsEnabled())
        {
            m_position.text = entry_list_ordinal(m_data.GetInt());
            m_user_name.text = m_data.GetTitle();
            m_lap_time.text = m_data.GetSubHeading();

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

	/// <summary>
	/// Public, so it serves as the interface method and can also be called directly.
	/// </summary>
	public void OnSelected()
	{
		set_state_to_selected();
	}

	IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
	{
		yield break;
	}

	/// <summary>
	/// Chooses disabled or regular styling from the bound item and clears m_is_selected either way.
	/// </summary>
	public void OnDeselected()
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
