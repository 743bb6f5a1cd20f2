/*
 * Row holding a title and two flags, exposed through GetTitle, GetBool and GetBool2. The second
 * constructor forwards enabled, selectable and visible flags to the base class; the first leaves
 * all three true.
 */
using System.Collections.Generic; // List

using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class BasicDoubleBoolListDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_title;
        bool m_bool_1;
        bool m_bool_2;

        // #####
        // public methods
        // #####
        // #####            
        // constructor methods
        // #####
        public BasicDoubleBoolListDataElement(string title, bool bool_1, bool bool_2)
        {
            init(title, bool_1, bool_2);
        }

        public BasicDoubleBoolListDataElement(string title, bool bool_1, bool bool_2, bool is_enabled, bool is_selectable, bool is_visible) : base (is_enabled, is_selectable, is_visible)
        {
            init(title, bool_1, bool_2);
        }

        // #####
        // protected methods
        // #####
        private void init(string title, bool bool_1, bool bool_2)
        {
            m_title = title;
            m_bool_1 = bool_1;
            m_bool_2 = bool_2;
        }

        // #####            
        // "code path terminal" methods
        // #####
        public override string GetId()
        {
            // The id joins the title and both bools with dots. For example, title Sound with true
            // and false gives Sound.True.False. Rows with the same title but different flag values
            // therefore get distinct ids.
            return (string.Format("{0}.{1}.{2}", m_title, m_bool_1, m_bool_2));
        }

        public override string GetTitle()
        {
            return (m_title);
        }

        public override bool GetBool()
        {
            return (m_bool_1);
        }

        public override bool GetBool2()
        {
            return (m_bool_2);
        }
    }
}
