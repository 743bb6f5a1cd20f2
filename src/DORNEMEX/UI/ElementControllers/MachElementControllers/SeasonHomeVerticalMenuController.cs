using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    /// <summary>
    /// Season home vertical menu whose buttons are supplied by the caller.
    /// </summary>
    public class SeasonHomeVerticalMenuController : MachVerticalMenuController<BasicTitleImageDataElement, SeasonHomeMenuButton>
    {
        /// <summary>
        /// Thin public wrapper over init_list_controller; the data, buttons, starting ID and
        /// animation system are passed through unchanged.
        /// </summary>
        public void Initialize(List<BasicTitleImageDataElement> data_els, List<SeasonHomeMenuButton> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            this.init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }
    }
}
