/*
 * Horizontal list that shows basic list data through legal display elements.
 */
using DORNEMEX.UI.Elements.MachElements;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachLegalHorizontalListController : 
        MachHorizontalListController<MachBasicListDataElement, MachLegalListDisplayElement>
    {}
}
