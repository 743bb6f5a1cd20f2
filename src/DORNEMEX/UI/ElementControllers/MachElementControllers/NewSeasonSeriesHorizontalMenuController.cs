/*
 * Binds the scrolling horizontal menu to new season series cards and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class NewSeasonSeriesHorizontalMenuController : BasicScrollingHorizontalMenuController<NewSeasonSeriesCardDataElement, NewSeasonSeriesCard>
    {
    }
}
