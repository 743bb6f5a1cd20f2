/*
 * Row with a title, body text, a string id and a flag read through GetBool. Four constructors
 * differ in where the id comes from and what the flag is set to. The bool-taking constructor uses
 * the title as body and id alike. The others convert an int id to text in init. Constructors with
 * optional flags default to not selectable, unlike the base class default.
 */
using System.Collections.Generic; // List

using UnityEngine;


namespace DORNEMEX.UI.Elements.MachElements
{
    public class BasicTitleSubTitleBoolDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_title;
        string m_body_text;
        bool m_is_button;
        string m_id;

        private void init(string title, string body_text, int id, bool is_button)
        {
            m_title = title;
            m_body_text = body_text;
            m_is_button = is_button;
            // The int id becomes its decimal text, e.g. 7 becomes "7".
            m_id = id.ToString();
        }
        

        // #####
        // public methods
        // #####
        // #####            
        // constructor methods
        // #####
        public BasicTitleSubTitleBoolDataElement(string title, bool bool_value)
        {
            // This constructor skips init: the title fills the title, body and id fields, and the
            // base flags stay at their defaults.
            m_title = title;
            m_body_text = title;
            m_id = title;
            m_is_button = bool_value;
        }

        /// <summary>
        /// A call with exactly (title, body, id) binds here rather than to the optional-flag
        /// overload below, because C# prefers the candidate that needs no default arguments. The
        /// result has the flag set true and all base flags true.
        /// </summary>
        public BasicTitleSubTitleBoolDataElement(string title, string body, int id)
        {
            init(title, body, id, true);
        }

        /// <summary>
        /// Gives empty body text and a false flag. The row is unselectable unless is_selectable is
        /// passed.
        /// </summary>
        public BasicTitleSubTitleBoolDataElement(string title, int id, bool is_enabled = true, bool is_selectable = false, bool is_visible = true) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, "", id, false);
        }

        public BasicTitleSubTitleBoolDataElement(string title, string subtitle, int id, bool is_enabled = true, bool is_selectable = false, bool is_visible = true) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, subtitle, id, false);
        }

        // #####            
        // "code path terminal" methods
        // #####
        public override string GetId()
        {
            return (m_id);
        }

        public override string GetTitle()
        {
            return (m_title);
        }

        public override string GetSubHeading()
        {
            return (m_body_text);
        }

        public override bool GetBool()
        {
            return (m_is_button);
        }
    }
}
