/*
 * Vertical list that shows BasicTitleImageDataElement entries on ChassisSimpleCard elements passed
 * in by the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ChassisPurchaseSelectionVerticalListController : MachVerticalMenuController<BasicTitleImageDataElement, ChassisSimpleCard>
    {
        public void Initialize(List<BasicTitleImageDataElement> data_els, List<ChassisSimpleCard> visual_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // Only the list setup runs here, with no edge update or scrolling afterward.
            init_list_controller(data_els, visual_els, starting_id, anim_sys);
        }
    }
}
