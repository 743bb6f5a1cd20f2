/*
 * Binds the scrolling vertical menu to multiplayer vehicle rows and adds nothing.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MultiplayerVehicleRowVerticalMenuController : BasicScrollingVerticalMenuController<MultiplayerVehicleRowDataElement, MultiplayerVehicleRow>
    {
    }
}
