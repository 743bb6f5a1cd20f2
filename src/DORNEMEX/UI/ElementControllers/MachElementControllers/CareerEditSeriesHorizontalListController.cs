/*
 * Scrolling horizontal list that shows SeriesInvolvementCardDataElement data on
 * CareerEditSeriesElement cards, with all behaviour inherited unchanged.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CareerEditSeriesHorizontalListController : BasicScrollingHorizontalMenuController<SeriesInvolvementCardDataElement, CareerEditSeriesElement>
    {
    }
}
