/*
 * Represents a league entry with a label and a logo, plus contract, subtitle and locked flags read
 * through GetBool, GetBool2 and GetBool3. It has a single constructor, which also takes the
 * enabled, selectable and visible flags.
 */
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachLeagueDataElement : AMachListDataElement
    {
        protected string m_label;
        private Sprite m_logo;
        private bool m_is_contract;
        private bool m_has_subtitle;
        private bool m_locked;

        public MachLeagueDataElement(string label, Sprite logo, bool is_contract, bool has_subtitle, bool locked, bool is_enabled, bool is_selectable, bool is_visible) : base( is_enabled, is_selectable, is_visible )
        {
            m_label = label;
            m_logo = logo;
            m_is_contract = is_contract;
            m_has_subtitle = has_subtitle;
            m_locked = locked;
        }

        /// <summary>
        /// Joins the label and the logo's name, so m_logo must not be null when the id is read.
        /// Label "Pro" with logo "pro_logo" gives "Propro_logo".
        /// </summary>
        public override string GetId()
        {
            return m_label + m_logo.name;
        }

        public override string GetTitle()
        {
            return m_label;
        }

        public override Sprite GetImage()
        {
            return m_logo;
        }

        public override bool GetBool()
        {
            return m_is_contract;
        }

        public override bool GetBool2()
        {
            return m_has_subtitle;
        }

        public override bool GetBool3()
        {
            return m_locked;
        }
    }
}
