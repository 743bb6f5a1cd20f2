/*
 * Horizontal list that shows basic list data through make-selection buttons.
 */
using DORNEMEX.UI.Elements.MachElements;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachMakeSelectionHorizontalListController : 
        MachHorizontalListController<MachBasicListDataElement, Mach_MyDriver_MakeSelectButton>
    {}
}
