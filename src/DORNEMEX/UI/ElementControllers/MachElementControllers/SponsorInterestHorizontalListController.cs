/*
 * A horizontal list controller that pairs sponsor-interest card data with SponsorInterestCard
 * visuals. It adds nothing to its base class.
 */
using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class SponsorInterestHorizontalListController : MachHorizontalListController<SponsorInterestCardDataElement, SponsorInterestCard>
    {
        
    }
}
