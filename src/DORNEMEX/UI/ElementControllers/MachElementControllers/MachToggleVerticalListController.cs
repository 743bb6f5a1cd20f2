/*
 * Vertical list of toggle rows. Its Initialize collects the visuals from the wrapper's children
 * through get_display_elements and passes them with the data to the base setup.
 */
using System.Collections.Generic;

using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachToggleVerticalListController : 
    MachVerticalListController<MachVListSubToggleDataElement, AMachVerticalListBase>
    {
        public void Initialize(
            List<MachVListSubToggleDataElement> data_list, 
            string starting_id,
            DORNEMEXAnimationSystem anim_system)
        {
            init_list_controller(data_list, get_display_elements(), starting_id, anim_system);
        }
    }
}
