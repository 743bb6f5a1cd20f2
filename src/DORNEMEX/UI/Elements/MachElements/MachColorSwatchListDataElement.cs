/*
 * Represents one colour swatch with a colour and three flags, built on the basic menu entry so the
 * id also fills the label. The flags go out through GetBool (rainbow), GetBool2 (hair tone) and
 * GetBool10 (whether it can be clicked).
 */
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachColorSwatchListDataElement : MachBasicMenuDataElement
    {
        private Color m_color;
        private bool m_is_rainbow;
        private bool m_is_hairtone;
        private bool m_is_valid;

        public MachColorSwatchListDataElement(string id, Color color, bool is_rainbow, bool is_hair_texture, bool is_clickable) : base(id)
        {
            // Repeats what base(id) already set; the id and the label are the same string.
            m_id = id;
            m_color = color;
            m_is_rainbow = is_rainbow;
            m_is_hairtone = is_hair_texture;
            m_is_valid = is_clickable;
        }

        public override string GetId()
        {
            return m_id;
        }

        public override Color GetColor()
        {
            return m_color;
        }

        public override bool GetBool()
        {
            return m_is_rainbow;
        }

        public override bool GetBool2()
        {
            return m_is_hairtone;
        }

        public override bool GetBool10()
        {
            return m_is_valid;
        }
    }
}
