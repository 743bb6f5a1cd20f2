/*
 * Binds the scrolling horizontal menu to manager hire cards and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ManagerHireHorizontalMenuController : BasicScrollingHorizontalMenuController<SeriesManagerHireCardDataElement, SeriesManagerHireCard>
    {

    }
}
