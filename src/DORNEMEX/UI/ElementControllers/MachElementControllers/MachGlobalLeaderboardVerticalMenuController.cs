/*
 * Vertical leaderboard menu that takes its rows from the children of an attach point. It marks the
 * selected row when the menu is enabled or disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachGlobalLeaderboardVerticalMenuController : MachVerticalMenuController<MachMultiplayerGlobalLeaderboardRowDataElement, MachMultiplayerGlobalLeaderboardRow>
    {
        [SerializeField] private Transform m_button_attach_point = null;
        /// <summary>
        /// Rows are gathered in sibling order, so list order follows the hierarchy. A child without
        /// the row component adds a null entry.
        /// </summary>
        public void Initialize(List<MachMultiplayerGlobalLeaderboardRowDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            //find display buttons in list
            List<MachMultiplayerGlobalLeaderboardRow> buttons = new List<MachMultiplayerGlobalLeaderboardRow>();
            for (int i = 0; i < m_button_attach_point.childCount; i++)
            {
                MachMultiplayerGlobalLeaderboardRow d = m_button_attach_point.GetChild(i).GetComponent<MachMultiplayerGlobalLeaderboardRow>();
                buttons.Add(d);
            }

            init_list_controller(data_els, buttons, starting_id, anim_sys);
        }

        protected override void set_enabled(bool enabled)
        {
            // Skipped when there are no rows, so the selected index is never used on an empty
            // list. The flag and the base call still run either way.
            if(m_display_btns != null && m_display_btns.Count > 0)
            {
                if(enabled)
                {
                    m_display_btns[m_selected_display_idx].OnSelected();
                }
                else
                {
                    m_display_btns[m_selected_display_idx].OnDeselected();
                }
            }

            m_is_enabled = enabled;
            base.set_enabled(enabled);
        }
    }

}
