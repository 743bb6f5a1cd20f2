/*
 * Row for one car part: a CarPartDisplay with its repair cost and a used flag read through
 * GetBool. Both constructors require the base flags. The shorter constructor sets the used flag to
 * false.
 */
using System.Collections.Generic; // List

using UnityEngine;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarPartDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        CarPartDisplay m_car_part; // car part data
        int m_repair_cost; // cost to repair part
        bool m_is_used; // is part used by another car

        // #####
        // public methods
        // #####
        public CarPartDataElement(CarPartDisplay car_part, int repair_cost, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(car_part, repair_cost, false);
        }

        public CarPartDataElement(CarPartDisplay car_part, int repair_cost, bool is_used, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(car_part, repair_cost, is_used);
        }

        private void init(CarPartDisplay car_part, int repair_cost, bool is_used)
        {
            m_car_part = car_part;
            m_repair_cost = repair_cost;
            m_is_used = is_used;
        }

        public override bool GetBool()
        {
            return (m_is_used);
        }

        public override string GetId()
        {
            // The id is the part's partType as text, so two rows for parts of the same type share
            // an id. m_car_part is dereferenced here, so a null part throws.
            return (m_car_part.partType.ToString());
        }

        public override int GetInt()
        {
            return (m_repair_cost);
        }

        public override CarPartDisplay GetCarPartDisplay()
        {
            return (m_car_part);
        }
    }
}
