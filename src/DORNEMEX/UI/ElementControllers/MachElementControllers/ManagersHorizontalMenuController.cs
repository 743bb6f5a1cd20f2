/*
 * Binds the scrolling horizontal menu to managers cards and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ManagersHorizontalMenuController : BasicScrollingHorizontalMenuController<SeriesManagersCardDataElement, SeriesManagersCard>
    {

    }
}
