// STUNT RACING SPECIFIC.
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Screens.Common_TrackSelection;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class TrophyVerticalMenuController : MachVerticalMenuController<TrophyRowDataElement, TrophyMenuRow>
    {
        
        [SerializeField] private Transform m_button_attach_point = null;

        /// <summary>
        /// Rows are the attach point's children in hierarchy order. Each gets the trophy levels
        /// before the base controller binds data, so every row has them when it is first filled.
        /// </summary>
        public void Initialize(List<TrophyRowDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys, TrophyLevels trophy_levels)
        {
            List<TrophyMenuRow> visual_els = new List<TrophyMenuRow>();
            for(int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                TrophyMenuRow btn = m_button_attach_point.GetChild(i).GetComponent<TrophyMenuRow>();
                btn.SetTrophyLevels(trophy_levels);
                visual_els.Add(btn);
            }

            init_list_controller(data_els, visual_els, starting_id, anim_sys);
        }

        /// <summary>
        /// The row at the selected display index gets OnSelected or OnDeselected before the base
        /// controller handles the change. This step is skipped when there are no display buttons,
        /// so an empty list cannot be indexed.
        /// </summary>
        protected override void set_enabled(bool enabled)
        {
            if (m_display_btns != null && m_display_btns.Count > 0)
            {
                if (enabled)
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
