/*
 * Scrolling horizontal menu of CareerHistoryDataElement entries on CareerHistoryCard elements,
 * adding no behaviour.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CareerHistoryHorizontalMenuController : BasicScrollingHorizontalMenuController<CareerHistoryDataElement, CareerHistoryCard>
    {
    }
}
