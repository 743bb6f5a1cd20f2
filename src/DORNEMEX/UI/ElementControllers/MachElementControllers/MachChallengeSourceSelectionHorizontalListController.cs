/*
 * Horizontal list pairing challenge source data with challenge pack status buttons; it adds no
 * behaviour.
 */
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachChallengeSourceSelectionHorizontalListController : MachHorizontalListController<ChallengeSourceDataElement, Mach_ChallengePackStatusButton>
    {
    }
}
