/*
 * Scrolling horizontal menu pairing title-and-image data elements with logo cards; it adds no
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class LogoHorizontalListController : BasicScrollingHorizontalMenuController<BasicTitleImageDataElement, LogoCard>
    {
    }
}
