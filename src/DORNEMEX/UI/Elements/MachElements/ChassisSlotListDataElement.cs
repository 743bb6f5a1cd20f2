/*
 * Holds one chassis slot row for a list: a type index, a slot limit, a base amount, a final amount
 * and, optionally, the installed part being worked on. The constructors compute the at-max flag
 * once: from the base amount when no part is given, and from the final amount otherwise. The
 * getters expose these values through the generic int, bool and part slots.
 */
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class ChassisSlotListDataElement : AMachListDataElement
    {
        private int m_type_index;
        private int m_max_limit;
        private int m_base_amount;
        private int m_final_amount;
        private bool m_at_max;

        /// <summary>
        /// Null when built by the three-argument constructor. GetInt4 then returns m_final_amount,
        /// which that constructor sets equal to m_base_amount.
        /// </summary>
        private CarPartDisplay m_installed_car_part;

        private void init(int type, int max, int base_amount, int final, bool at_max, CarPartDisplay car_part)
        {
            m_type_index = type;
            m_max_limit = max;
            m_base_amount = base_amount;
            m_final_amount = final;
            m_at_max = at_max;
            m_installed_car_part = car_part;
        }

        public ChassisSlotListDataElement(int type_index, int max_limit, int base_amount)
        {
            init(type_index, max_limit, base_amount, base_amount, (base_amount >= max_limit), null);
        }

        public ChassisSlotListDataElement(int type_index, int max_limit, int base_amount, int final_amount, CarPartDisplay installed_car_part)
        {
            init(type_index, max_limit, base_amount, final_amount, (final_amount >= max_limit), installed_car_part);
        }

        public override string GetId()
        {
            return m_type_index.ToString();
        }

        public override int GetInt()
        {
            return m_type_index;
        }

        public override int GetInt2()
        {
            return m_max_limit;
        }

        public override int GetInt3()
        {
            return m_base_amount;
        }

        /// <summary>
        /// Returns m_base_amount once the installed part's work is complete, and m_final_amount
        /// while the work is in progress or when no part is installed. For example, base 2 and
        /// final 3 reads 3 until workComplete turns true, then reads 2.
        /// </summary>
        public override int GetInt4()
        {
            if(m_installed_car_part != null)
            { 
                if (m_installed_car_part.workComplete)
                {
                    return m_base_amount;
                }
                else
                {
                    return m_final_amount;
                }
            }
            else
            {
                return m_final_amount;
            }
        }

        public override bool GetBool()
        {
            return m_at_max;
        }

        public override CarPartDisplay GetCarPartDisplay()
        {
            return m_installed_car_part;
        }
    }
}
