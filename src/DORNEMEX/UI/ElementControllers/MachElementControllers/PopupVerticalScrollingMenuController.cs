/*
 * Binds the scrolling vertical menu to popup menu buttons and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class PopupVerticalScrollingMenuController : BasicScrollingVerticalMenuController<PopupMenuDataElement_N19, PopupMenuButton>
    {

    }
}
