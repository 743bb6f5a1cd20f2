/*
 * Vertical list that shows CareerStatsDataElement entries on LeagueStatsPanel elements provided by
 * the caller.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CareerStatsVerticalListController : MachVerticalMenuController<CareerStatsDataElement, LeagueStatsPanel>
    {
        public void Initialize(List<CareerStatsDataElement> data_els, List<LeagueStatsPanel> display_btns, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // Only the list setup runs here, so selectable edges are not updated and no scrolling
            // happens.
            init_list_controller(data_els, display_btns, starting_id, anim_sys);
        }
    }
}
