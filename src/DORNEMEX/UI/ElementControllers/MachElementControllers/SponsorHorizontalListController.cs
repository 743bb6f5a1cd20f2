/*
 * A horizontal list controller that pairs SponsorCardDataElement data with SponsorCard visuals. It
 * adds nothing to its base class.
 */
using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class SponsorHorizontalListController : MachHorizontalListController<SponsorCardDataElement, SponsorCard>
    {
        
    }
}
