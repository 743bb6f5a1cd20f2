/*
 * Scrolling vertical menu of TeamRatingCardDataElement entries on TeamRatingCard elements, adding
 * no behaviour.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CareerTeamRatingSummaryVerticalMenuController : BasicScrollingVerticalMenuController<TeamRatingCardDataElement, TeamRatingCard>
    {

    }
}
