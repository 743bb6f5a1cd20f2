/*
 * Plain data holder for a marketplace product: platform id, name, description, price as text, and
 * an optional image.
 */
using UnityEngine;

namespace DORNEMEX
{
    public class MarketplaceProduct
    {
        public MarketplaceProductPlatformId id;
        public string                       name;
        public string                       description;
        public string                       price;
        public Texture2D                    image = null;
    }
}
