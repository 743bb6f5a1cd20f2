/*
 * Lobby list menu that builds its rows from the children of its attach point. When disabled it
 * hides those rows and shows a panel whose title, optional subtitle and loading icon are set by
 * callers. Initialize always leaves the menu enabled.
 */
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MultiplayerLobbyVerticalMenuController : MachVerticalMenuController<MultiplayerLobbyListRowDataElement, MultiplayerLobbyListRow>
    {
        [SerializeField] private Transform m_button_attach_point;
        [SerializeField] private GameObject m_disabled_display;
        [SerializeField] private TextMeshProUGUI m_disabled_title;
        [SerializeField] private TextMeshProUGUI m_disabled_subtitle;
        [SerializeField] private GameObject m_loading_icon;

        public void Initialize(List<MultiplayerLobbyListRowDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // Rows are taken in child order; a child without a MultiplayerLobbyListRow adds a null
            // entry.
            List<MultiplayerLobbyListRow> display_btns = new List<MultiplayerLobbyListRow>();
            for (int i = 0; i < m_button_attach_point.childCount; i++)
            {
                MultiplayerLobbyListRow lobby_button = m_button_attach_point.GetChild(i).GetComponent<MultiplayerLobbyListRow>();
                display_btns.Add(lobby_button);
            }

            this.init_list_controller(data_els, display_btns, starting_id, anim_sys);
            // Forcing enabled here hides any disabled panel left from an earlier state.
            this.set_enabled(true);
        }
        
        /// <summary>
        /// Toggles the rows and disabled panel as opposites and sets the flag; unlike the
        /// entry-list menu, it does not call base.set_enabled.
        /// </summary>
        protected override void set_enabled(bool enabled)
        {
            m_button_attach_point.gameObject.SetActive(enabled);
            m_disabled_display.SetActive(!enabled);

            m_is_enabled = enabled;
        }

        public void SetDisabledTitle(string text)
        {
            m_disabled_title.text = text;
        }

        public void SetDisabledSubtitle(string text)
        {
            // An empty string hides the subtitle object, and the text is still assigned; a null
            // string is not equal to "", so it leaves the object shown.
            m_disabled_subtitle.gameObject.SetActive(text != "");
            m_disabled_subtitle.text = text;
        }

        public void ShowDisabledIcon (bool show)
        {
            // Independent of the enabled state; callers pair it with the disabled panel
            // themselves.
            m_loading_icon.SetActive(show);
        }
    }
}
