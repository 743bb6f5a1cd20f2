/*
 * Scrolling horizontal list that shows CareerSeriesDataElement data on CareerSeriesSelectElement
 * cards, with all behaviour inherited unchanged.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CareerSeriesSelectHorizontalListController : BasicScrollingHorizontalMenuController<CareerSeriesDataElement, CareerSeriesSelectElement>
    {
    }
}
