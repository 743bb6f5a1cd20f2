/*
 * Binds the scrolling horizontal menu to car info cards, adding nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MyCarsHorizontalMenuController : BasicScrollingHorizontalMenuController<CarInfoCardDataElement, CarInfoCard>
    {

    }
}
