using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One tile of the store: a pack's title, its label and image. The title is also its id.
    /// </summary>
    public class MachStoreMenuDataElement : AMachListDataElement
    {
        private string m_title;
        private string m_label;
        private Sprite m_image;

        public MachStoreMenuDataElement(string title, string label, Sprite image)
        {
            m_title = title;
            m_label = label;
            m_image = image;
        }

        public override string GetId() { return m_title; }
        public override string GetTitle() { return m_title; }
        public override string GetLabel() { return m_label; }
        public override Sprite GetImage() { return m_image; }
    }
}
