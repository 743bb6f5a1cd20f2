/*
 * Holds an experience entry with a title, body text and a sprite. The title also serves as the id,
 * so entries with the same title share one, and the body text is returned through the sub-heading
 * slot.
 */
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachExperienceListDataElement : AMachListDataElement
    {
        private string m_title;
        private string m_body_text;
        private Sprite m_image;

        private void init(string title, string body_text, Sprite image)
        {
            m_title = title;
            m_body_text = body_text;
            m_image = image;
        }

        public MachExperienceListDataElement(string title, string body, Sprite image)
        {
            init(title, body, image);
        }

        public override string GetId()
        {
            return m_title;
        }

        public override string GetTitle()
        {
            return m_title;
        }

        public override string GetSubHeading()
        {
            return m_body_text;
        }

        public override Sprite GetImage()
        {
            return m_image;
        }
    }
}
