// STUNT RACING SPECIFIC.

using UnityEngine;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    /// <summary>
    /// Horizontal list of sortable table headers; all behaviour is inherited.
    /// </summary>
    public partial class SortableTableHeaderHorizontalListController : MachHorizontalListController<MachBasicMenuDataElement, SortableTableHeader>
    {

    }
}
