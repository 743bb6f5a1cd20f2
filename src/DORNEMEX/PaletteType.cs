/*
 * Kinds of color palettes; PaintKit is zero, so it is the default.
 */
namespace DORNEMEX
{
    public enum PaletteType
    {
        PaintKit,
        Hair,
        Skin,
        Eye,
        Outfit,
        Car
    }
	
}
