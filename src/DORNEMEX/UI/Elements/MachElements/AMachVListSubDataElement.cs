/*
 * A list row that steps through a fixed list of MachVListBasicControlNode choices and keeps the
 * current pick as an index. init stores the list reference, caches its count and picks the
 * starting index by node id. Increment and Decrement move the index within 0..count-1 and report
 * whether it moved. The label and payload a view reads both come from the selected node, and
 * SetPayload discards its argument. The snapshot and choice-count hooks do nothing here and return
 * neutral values.
 */
using System.Collections.Generic; // List
using UnityEngine;
using System.Numerics;

namespace DORNEMEX.UI.Elements.MachElements
{
    public abstract class AMachVListSubDataElement : AMachListDataElement, IMachVListControllable
    {
        // #####
        // member data
        // #####
        protected string m_id;
        protected string m_title;
        protected int m_int_value;

        protected int m_selected_idx;
        protected int m_max_count;

        protected List<MachVListBasicControlNode> m_values;

        /// <summary>
        /// Linear search over the first m_max_count nodes. Example: with ids a, b, c, looking up b
        /// sets the index to 1. If no id matches, m_selected_idx keeps its previous value, which is
        /// 0 for a newly constructed element.
        /// </summary>
        protected void set_selected_by_id(string id)
        {
            for (int i = 0; i < m_max_count; ++i)
            {
                if (m_values[i].id == id)
                {
                    m_selected_idx = i;
                    break;
                }
            }
        }

        protected void init(string id, string title, int int_value, List<MachVListBasicControlNode> values, bool is_enabled, bool is_selectable, bool is_visible, string selected_id)
        {
            m_id = id;
            m_title = title;
            m_int_value = int_value;
            m_values = values;

            m_is_enabled = is_enabled;
            m_is_selectable = is_selectable;
            m_is_visible = is_visible;

            // The count is cached once, so later additions to or removals from the same list
            // object do not move the bounds used by Increment, IsAtHighEdge and
            // GetCurrentNumberOfChoices.
            m_max_count = m_values.Count;
            if(selected_id != null)
            {
                set_selected_by_id(selected_id);
            }
            else
            {
                m_selected_idx = 0;
            }
        }

        // #####
        // public methods
        // #####
        // #####            
        // constructor methods
        // #####
        public AMachVListSubDataElement() { }

        public AMachVListSubDataElement(string id, string title, List<MachVListBasicControlNode> values, string selected_id)
        {
            // Overloads without an int_value store -1 in m_int_value.
            init(id, title, -1, values, true, true, true, selected_id);
        }

        public AMachVListSubDataElement(string id, string title, int int_value, List<MachVListBasicControlNode> values, string selected_id)
        {
            init(id, title, int_value, values, true, true, true, selected_id);
        }

        public AMachVListSubDataElement(string id, string title, List<MachVListBasicControlNode> values, bool is_enabled, bool is_selectable, bool is_visible, string selected_id)
        {
            init(id, title, -1, values, is_enabled, is_selectable, is_visible, selected_id);
        }

        // #####            
        // "code path terminal" methods
        // #####
        public virtual bool Decrement()
        {
            bool did_change = false;

            // Stays at 0 and returns false there, so callers can tell a real move from hitting the
            // low edge.
            if (m_selected_idx > 0)
            {
                m_selected_idx--;
                did_change = true;
            }

            return (did_change);
        }

        public virtual bool Increment()
        {
            bool did_change = false;

            // The upper bound is m_max_count - 1. With 3 choices the index goes 0, 1, 2, and
            // Increment at 2 returns false. With an empty list the bound is -1, so the index never
            // moves.
            if (m_selected_idx < (m_max_count-1))
            {
                m_selected_idx++;
                did_change = true;
            }

            return (did_change);
        }

        public virtual void SetTitle(string title)
        {
            m_title = title;
        }

        public virtual void SetSelectedById(string id)
        {
            set_selected_by_id(id);
        }

        /// <summary>
        /// With no choices, m_max_count - 1 is -1, so this returns false while IsAtLowEdge returns
        /// true.
        /// </summary>
        public virtual bool IsAtHighEdge()
        {
            return (m_selected_idx == (m_max_count - 1));
        }


        public virtual bool IsAtLowEdge()
        {
            return (m_selected_idx == 0);
        }

        public virtual void SetNumberOfChoices( int max_choices )
        {
            // does nothing unless overridden in the derived class
        }

        public virtual int GetCurrentNumberOfChoices()
        {
            return (m_max_count);
        }

        /// <summary>
        /// SaveSnapshot stores nothing and ChangedFromSnapshot reports false, unless a subclass
        /// overrides both.
        /// </summary>
        public virtual void SaveSnapshot()
        {
        }

        public virtual bool ChangedFromSnapshot()
        {
            return (false);
        }

        public override string GetId()
        {
            return (m_id);
        }

        public override string GetTitle()
        {
            return (m_title);
        }

        /// <summary>
        /// Indexes the list directly, so it needs at least one choice and a selected index inside
        /// the list.
        /// </summary>
        public override string GetLabel()
        {
            return (m_values[m_selected_idx].label);
        }

        /// <summary>
        /// Overridden so that m_payload is never set. GetPayload below reads from the selected node
        /// instead.
        /// </summary>
        public override void SetPayload<TPayload>(TPayload payload)
        {
            // if you are passing values into payload on one of these elements, you are probably doing something incorrectly
        }

        /// <summary>
        /// The result follows Increment and Decrement, because it casts the currently selected
        /// node's payload. Reading it as a type other than the one stored in that node throws
        /// InvalidCastException.
        /// </summary>
        public override TPayload GetPayload<TPayload>()
        {
            return ((TPayload)(m_values[m_selected_idx].payload));
        }
    }
}
