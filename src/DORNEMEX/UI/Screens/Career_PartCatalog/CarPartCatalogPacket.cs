/*
 * Carries one catalog entry's part display, install flags, price and discount figures between the
 * catalog screen and whatever sends it packets.
 */
using GameState = DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Career_PartCatalog
{
    public class CarPartCatalogPacket
    {
        public GameState.CarPartDisplay carPart;
        public bool is_installable;
        public bool is_installed;
        public int cost;
        public float partDiscount;
        public int savingsAmount;
    }
}
