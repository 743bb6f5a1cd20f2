/*
 * Provides a menu entry with an id, a label and an optional sprite, and is the base for the colour
 * swatch and decal entries. Unless the id-and-label constructor is used, the id is set from the
 * label.
 */
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachBasicMenuDataElement : AMachListDataElement
    {
        /// <summary>
        /// Protected so subclasses can replace the id after calling a base constructor with it.
        /// </summary>
        protected string m_id;
        protected string m_label;
        protected Sprite m_image;

        public MachBasicMenuDataElement(string label)             
        {
            m_label = label;
            m_id = label;
        }

        public MachBasicMenuDataElement(string label, Sprite image)              
        {
            m_label = label;
            m_id = label;
            m_image = image;
        }

        public MachBasicMenuDataElement(string label, bool is_enabled, bool is_selectable, bool is_visible) : base( is_enabled, is_selectable, is_visible )
        {
            m_label = label;
            m_id = label; 
        }

        public MachBasicMenuDataElement(string id, string label, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            m_label = label;
            m_id = id;
        }
        public MachBasicMenuDataElement(string label, Sprite image, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)              
        {
            m_label = label;
            m_id = label;
            m_image = image;
        }

        public override string GetId()
        {
            return m_id;
        }

        public override string GetLabel()
        {
            return m_label;
        }
        public override Sprite GetImage()
        {
            return m_image;
        }

        /// <summary>
        /// Changes only the label; the id keeps the value set at construction. So a row built from
        /// a label keeps its old id after renaming.
        /// </summary>
        public void SetLabel(string new_label)
        {
            m_label = new_label;
        }
    }
}
