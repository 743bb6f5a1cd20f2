/*
 * Scrolling horizontal list that shows ChampionshipSeriesDataElement data on
 * ChampionshipSeriesSelectElement cards, with all behaviour inherited unchanged.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ChampionshipSeriesSelectHorizontalListController : BasicScrollingHorizontalMenuController<ChampionshipSeriesDataElement, ChampionshipSeriesSelectElement>
    {
    }
}
