/*
 * Vertical menu for multiplayer entry-list driver rows whose display rows come from the caller.
 * Changing its enabled state also shows or hides the increment and decrement arrows.
 */
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MultiplayerEntryListVerticalMenuController : MachVerticalMenuController<MultiplayerEntryListDriverRowDataElement, MultiplayerEntryListDriverRow>
    {
        /// <summary>
        /// Sets only the animation system and leaves data and rows as they were.
        /// </summary>
        public void InitializeAnimator(DORNEMEXAnimationSystem anim_sys)
        {
            m_anim_sys = anim_sys;
        }

        public void Initialize(List<MultiplayerEntryListDriverRowDataElement> data_els, List<MultiplayerEntryListDriverRow> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            this.init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }

        /// <summary>
        /// Each arrow is null-checked, so a prefab missing either arrow still works. The base
        /// set_enabled runs last, after the flag and arrows are updated.
        /// </summary>
        protected override void set_enabled(bool enabled)
        {
            m_is_enabled = enabled;

            if (m_decrement_arrow_anim != null)
                m_decrement_arrow_anim.gameObject.SetActive(enabled);
            if (m_increment_arrow_anim != null)
                m_increment_arrow_anim.gameObject.SetActive(enabled);

            base.set_enabled(enabled);
        }
    }
}
