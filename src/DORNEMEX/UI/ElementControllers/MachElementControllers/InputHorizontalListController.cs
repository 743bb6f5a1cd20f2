/*
 * Horizontal list pairing title-and-image data elements with input list display elements; it adds
 * no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class InputHorizontalListController : MachHorizontalListController<BasicTitleImageDataElement, InputListDisplayElement>
    {
    }
}
