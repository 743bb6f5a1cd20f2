/*
 * Horizontal list that binds basic list data to season schedule display elements.
 */
using DORNEMEX.UI.Elements.MachElements;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachSeasonScheduleHorizontalListController : 
    MachHorizontalListController<MachBasicListDataElement, MachSeasonScheduleListDisplayElement>
    {}
}
