/*
 * Wraps a sprite and an id as a list entry for image-only rows. Both constructors share init, and
 * the longer one also passes enabled, selectable and visible flags to the base class.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachBasicImageListDataElement : AMachListDataElement
    {
        private string m_id;
        private Sprite m_image;
        
        private void init(Sprite image, string id)
        {
            m_image = image;
            m_id = id;
        }

        public MachBasicImageListDataElement(Sprite image, string id)
        {
            init(image, id);
        }

        public MachBasicImageListDataElement(Sprite image, string id, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(image, id);
        }

        public override string GetId()
        {
            return m_id;
        }

        public override Sprite GetImage()
        {
            return m_image;
        }
    }
}
