/*
 * Binds a horizontal list of MachVListSubDataElement entries to AMachVerticalListBase display
 * elements through one Initialize call.
 */
using UnityEngine;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class BasicHorizontalListController : HorizontalListController<MachVListSubDataElement, AMachVerticalListBase>
    {
        public void Initialize(List<MachVListSubDataElement> data_list, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            // The display elements come from get_display_elements, so the caller supplies only the
            // data, the starting id and the animation system.
            init_list_controller(data_list, get_display_elements(), starting_id, anim_system);
        }
    }
}
