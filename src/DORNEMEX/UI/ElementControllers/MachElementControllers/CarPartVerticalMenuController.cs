/*
 * Vertical menu of CarPartDataElement entries shown on CarPartCard elements that the caller
 * provides.
 */
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CarPartVerticalMenuController : MachVerticalMenuController<CarPartDataElement, CarPartCard>
    {
        public void Initialize(List<CarPartDataElement> data_els, List<CarPartCard> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // The list setup runs directly, with no edge update or scrolling afterward.
            init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }
    }
}
