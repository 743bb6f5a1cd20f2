/*
 * Holds inspector-assigned sprites for two items, an outfit and a hat, each with pinstripe and
 * pattern arrays and one overlay sprite.
 */
using UnityEngine;
using DORNEMEX;

namespace DORNEMEX.UI.TextureBuilder {
    public class PaintKitOutfitTextures : MonoBehaviour
    {
        public PinstripeInfo[] outfit_pinstripe_sprite;
        public PatternInfo[] outfit_pattern_sprite;
        public Sprite outfit_overlay_sprite;

        public PinstripeInfo[] hat_pinstripe_sprite;
        public PatternInfo[] hat_pattern_sprite;
        public Sprite hat_overlay_sprite;
    }
}
