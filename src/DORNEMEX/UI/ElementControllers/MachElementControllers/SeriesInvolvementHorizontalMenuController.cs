/*
 * Binds the scrolling horizontal menu to series involvement cards and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class SeriesInvolvementHorizontalMenuController : BasicScrollingHorizontalMenuController<SeriesInvolvementCardDataElement, SeriesInvolvementCard>
    {

    }
}
