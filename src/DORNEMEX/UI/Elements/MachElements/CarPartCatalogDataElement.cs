/*
 * Row for one entry in a car part catalog. It wraps a CarPartDisplay with its purchase cost,
 * affordability and installed flags, a discount and a savings amount. All values are fixed at
 * construction. The only constructor requires the enabled, selectable and visible flags to be
 * passed explicitly. Views read the part itself through GetCarPartDisplay and the numbers through
 * the int, float and bool slots.
 */
using System.Collections.Generic; // List

using UnityEngine;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarPartCatalogDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        int m_id; // part id
        CarPartDisplay m_car_part; // car part data
        int m_purchase_cost; // purchase cost according to round
        bool m_can_afford; // player can afford to buy part
        bool m_is_installed; // is part installed
        float m_part_discount; // 0 - 100, with partial numbers
        int m_savings_amount; // if > 0, amount saving

        // #####
        // public methods
        // #####
        public CarPartCatalogDataElement(int id, CarPartDisplay car_part, int purchase_cost, bool can_afford, bool is_installed, float part_discount, int savings_amount, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(id, car_part, purchase_cost, can_afford, is_installed, part_discount, savings_amount);
        }

        private void init(int id, CarPartDisplay car_part, int purchase_cost, bool can_afford, bool is_installed, float part_discount, int savings_amount)
        {
            m_id = id;
            m_car_part = car_part;
            m_purchase_cost = purchase_cost;
            m_can_afford = can_afford;
            m_is_installed = is_installed;
            m_part_discount = part_discount;
            m_savings_amount = savings_amount;
        }

        /// <summary>
        /// The numeric part id is returned as its decimal text for the row id.
        /// </summary>
        public override string GetId()
        {
            return (m_id.ToString());
        }

        public override int GetInt()
        {
            return (m_purchase_cost);
        }

        public override float GetFloat()
        {
            // Returns the stored discount multiplied by 100, so a stored 0.25 reads back as 25.
            return (m_part_discount * 100.0f);
        }

        /// <summary>
        /// Savings sits in GetInt4, so GetInt2 and GetInt3 keep the base default of 0.
        /// </summary>
        public override int GetInt4()
        {
            return (m_savings_amount);
        }

        public override bool GetBool()
        {
            return (m_can_afford);
        }

        public override bool GetBool2()
        {
            return (m_is_installed);
        }

        public override CarPartDisplay GetCarPartDisplay()
        {
            return (m_car_part);
        }
    }
}
