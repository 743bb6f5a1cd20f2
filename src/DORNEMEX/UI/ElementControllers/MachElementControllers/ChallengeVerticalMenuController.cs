/*
 * Vertical menu of challenge buttons built from caller-supplied display elements. It can also play
 * a check-mark animation on the button that is currently selected.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ChallengeVerticalMenuController : MachVerticalMenuController<MachChallengeMenuDataElement, Mach_ChallengeButton>
    {
        public void Initialize(List<MachChallengeMenuDataElement> data_els, List<Mach_ChallengeButton> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }

        public IEnumerator PlayCheckMark()
        {
            // The display index picks a visible button, so the check mark plays on the selected
            // button as it is shown. The nested yield lets a calling coroutine wait for that
            // button's animation.
            Mach_ChallengeButton btn = this.m_display_btns[this.m_selected_display_idx];
            yield return btn.PlayCheckMark();
            yield break;
        }
    }
}
