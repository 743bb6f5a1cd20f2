/*
 * Binds the scrolling horizontal menu to manager assignment cards and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ManagerAssignmentHorizontalMenuController : BasicScrollingHorizontalMenuController<SeriesManagerAssignmentCardDataElement, SeriesManagerAssignmentCard>
    {
    }
}
