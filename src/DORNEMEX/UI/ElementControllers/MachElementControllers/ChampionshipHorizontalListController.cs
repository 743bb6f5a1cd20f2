/*
 * Scrolling horizontal list of ChampionshipListDataElement entries on
 * ChampionshipListDisplayElement items, adding no behaviour.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ChampionshipHorizontalListController : BasicScrollingHorizontalMenuController<ChampionshipListDataElement, ChampionshipListDisplayElement>
    {


    }
}
