/*
 * Builds the store's horizontal tile list from the platform marketplace's products. A sprite is
 * made from each product's texture, and the product itself is attached as the tile's payload.
 * mach_init fills the list before registering the named actions and the GetSelectedProduct request
 * that the handler calls. Transitioning off also destroys the tiles' visual elements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Common_Store
{
    /// <summary>
    /// The store: one tile for each product the platform marketplace offers, with its name and price.
    /// </summary>
    public class Common_Store : AMachScreen
    {
        [SerializeField] private GameObject[] m_visual_els;
        [SerializeField] private StoreHorizontalMenuController m_store_list;

        private static Sprite make_sprite(Texture2D image)
        {
            if (image == null)
            {
                return null;
            }
            // The sprite covers the whole texture with its pivot in the centre. A product with no
            // image gets a null sprite instead.
            return Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), new Vector2(0.5f, 0.5f));
        }

        private void init_store_list()
        {
            var data_list = new List<MachStoreMenuDataElement>();
            MarketplaceProduct[] products = PlatformProxy.platformUserFeatures.GetMarketplace().GetProducts();
            for (int i = 0; i < products.Length; i++)
            {
                var data = new MachStoreMenuDataElement(products[i].name, products[i].price, make_sprite(products[i].image));
                // GetSelectedProduct reads this payload back, so the handler receives the
                // MarketplaceProduct itself rather than the tile.
                data.SetPayload(products[i]);
                data_list.Add(data);
            }
            // The first product's tile starts selected. The list therefore needs at least one
            // product when mach_init runs.
            m_store_list.Initialize(data_list, m_visual_els, data_list[0].GetId(), m_anim_system);
        }

        private void select_left()
        {
            m_store_list.SelectLeft();
        }

        private void select_right()
        {
            m_store_list.SelectRight();
        }

        private MarketplaceProduct get_selected_product()
        {
            return m_store_list.GetSelectedPayload<MarketplaceProduct>();
        }

        protected override void mach_init()
        {
            init_store_list();
            m_msg_handler_registry.RegisterAction("OnInteract", m_store_list.Interact);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterRequest<MarketplaceProduct>("GetSelectedProduct", get_selected_product);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_store_list.TransitionOn();
        }

        protected override IEnumerator mach_transition_off()
        {
            yield return m_store_list.TransitionOff();
            // The tiles are destroyed only after the off transition finishes, so they stay in
            // place while they animate out.
            m_store_list.DestroyVisualElements();
        }
    }
}
