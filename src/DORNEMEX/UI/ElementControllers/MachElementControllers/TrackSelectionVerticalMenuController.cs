// STUNT RACING SPECIFIC.
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements.MachElements;

using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    /// <summary>
    /// Adds nothing to the base scrolling vertical controller; it only fixes the data and button
    /// types.
    /// </summary>
    public class TrackSelectionVerticalMenuController : BasicScrollingVerticalMenuController<TrackSelectDataElement, TrackSelectionMenuButton>
    {
    }
}
