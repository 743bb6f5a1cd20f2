/*
 * Fills one row of a multiplayer entry list with the finishing position, rolling season total,
 * car-number image, user name, AI and chat icons, lap time and start position. SetData first shows
 * or hides every field from IsEnabled. For enabled data it then writes the values and overrides
 * some of that visibility from the data's flags. Selection recolours the text and the arrow and
 * toggles a selection bar. m_is_selected carries across SetData, so a focused row stays
 * highlighted when its data is refreshed.
 */
using DORNEMEX.UI.Elements.MachElements;

using System.Collections;

using UnityEngine;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
using UI = UnityEngine.UI;

public class MultiplayerEntryListDriverRow : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

    [SerializeField] private TextMeshProUGUI m_position;
    [SerializeField] private TextMeshProUGUI m_rolling_season_total;
    [SerializeField] private UI.Image m_car_num;
    [SerializeField] private UI.Image m_arrow;
    [SerializeField] private TextMeshProUGUI m_user_name;
    [SerializeField] private GameObject m_ai_icon;
    [SerializeField] private GameObject m_chat_icon;

    /// <summary>
    /// Hidden for rows where GetBool2 is true, and m_not_applicable_display is shown in their
    /// place.
    /// </summary>
    [SerializeField] private GameObject[] m_lap_and_start_display_items;
    [SerializeField] private GameObject m_not_applicable_display;

    [SerializeField] private TextMeshProUGUI m_lap_time;
    [SerializeField] private TextMeshProUGUI m_start_position;

    [SerializeField] private GameObject m_selection_bar;

    private bool m_is_selected;
    private IMachMenuButtonDisplayable m_data;

    private void set_state_to_regular()
    {
        m_position.color = MachStyleSupplier.verticalListTextColor;
        m_rolling_season_total.color = MachStyleSupplier.verticalListTextColor;
        m_lap_time.color = MachStyleSupplier.verticalListTextColor;
        m_start_position.color = MachStyleSupplier.verticalListTextColor;
        m_user_name.color = MachStyleSupplier.verticalListTextColor;
        m_arrow.color = MachStyleSupplier.verticalListTextColor;

        m_selection_bar.SetActive(false);
    }

    private void set_state_to_disabled()
    {
        set_state_to_regular();
    }

    private void set_state_to_selected()
    {
        m_position.color = MachStyleSupplier.verticalListSelectedTextColor;
        m_rolling_season_total.color = MachStyleSupplier.verticalListSelectedTextColor;
        m_lap_time.color = MachStyleSupplier.verticalListSelectedTextColor;
        m_start_position.color = MachStyleSupplier.verticalListSelectedTextColor;
        m_user_name.color = MachStyleSupplier.verticalListSelectedTextColor;
        m_arrow.color = MachStyleSupplier.verticalListSelectedTextColor;

        m_selection_bar.SetActive(true);

        m_is_selected = true;
    }

    private void set_state_to_deselected() {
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
   
    /// <summary>
    /// Converts a zero-based index into the one-based value passed to MakeOrdinalString, so 0
    /// passes 1 and 4 passes 5. Any negative number gives an empty string.
    /// </summary>
    private string entry_list_ordinal(int num)
    {
        if (num < 0)
        {
            return "";
        }
        return DORNEMEX.Utility.StringUtil.MakeOrdinalString(num + 1);
    }

    void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
    {
        m_data = data;

        // Every field, including the name, follows IsEnabled here, so a disabled row shows none of
        // them. The enabled branch below then sets several of them again.
        m_ai_icon.SetActive(m_data.IsEnabled());
        m_chat_icon.SetActive(m_data.IsEnabled());
        m_position.gameObject.SetActive(m_data.IsEnabled());
        m_rolling_season_total.gameObject.SetActive(m_data.IsEnabled());
        m_car_num.gameObject.SetActive(m_data.IsEnabled());
        m_lap_time.gameObject.SetActive(m_data.IsEnabled());
        m_start_position.gameObject.SetActive(m_data.IsEnabled());
        m_not_applicable_display.SetActive(m_data.IsEnabled());
        foreach (GameObject g in m_lap_and_start_display_items)
        {
            g.SetActive(m_data.IsEnabled());
        }
        
        m_user_name.gameObject.SetActive(m_data.IsEnabled());

        if (m_data.IsEnabled())
        {
            m_position.text = entry_list_ordinal(m_data.GetInt());
            // A negative GetInt2 leaves the total blank, and zero or more is written as its
            // number.
            if (m_data.GetInt2() >= 0)
            {
                m_rolling_season_total.text = "" + m_data.GetInt2();
            } else
            {
                m_rolling_season_total.text = "";
            }
            // The car-number object is hidden when GetImage is null, which replaces the IsEnabled
            // choice made above.
            m_car_num.gameObject.SetActive(m_data.GetImage() != null);
            m_car_num.sprite = m_data.GetImage();
            m_user_name.text = m_data.GetTitle();

            // GetBool2 turns on the AI icon and the not-applicable display and turns off the lap
            // and start items.
            m_ai_icon.SetActive(m_data.GetBool2());

            foreach (GameObject g in m_lap_and_start_display_items)
            {
                g.SetActive(!m_data.GetBool2());
            }
            m_not_applicable_display.SetActive(m_data.GetBool2());
            m_lap_time.text = m_data.GetSubHeading();
            // GetInt3 is converted with the same ordinal rule as the position.
            m_start_position.text = entry_list_ordinal(m_data.GetInt3());
            // GetBool3 alone decides whether the chat icon shows.
            m_chat_icon.SetActive(m_data.GetBool3());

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
            // Only the style changes here. Earlier text remains, but the objects holding it were
            // hidden above.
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
