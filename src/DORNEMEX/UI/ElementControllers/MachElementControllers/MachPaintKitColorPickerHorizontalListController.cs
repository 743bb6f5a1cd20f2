/*
 * Horizontal list that binds colour swatch data elements to colour picker swatch visuals.
 */
using DORNEMEX.UI.Elements.MachElements;
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachPaintKitColorPickerHorizontalListController : 
    MachHorizontalListController<MachColorSwatchListDataElement, Mach_ColorPickerSwatch>
    {}
}
