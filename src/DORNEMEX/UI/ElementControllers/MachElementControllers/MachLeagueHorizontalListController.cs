/*
 * Binds the scrolling horizontal menu to league data elements and their horizontal league visuals.
 */
using DORNEMEX.UI.Elements.MachElements;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachLeagueHorizontalListController : 
    BasicScrollingHorizontalMenuController<MachLeagueDataElement, MachHorizontalLeagueVisualElement>
    {}
}
