/*
 * Row carrying a title, body text and a sprite. All are set once by its only constructor and
 * exposed as title, subheading and image.
 */
using System.Collections.Generic; // List
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class BasicTitleSubTitleImageDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_title;
        string m_body_text;
        Sprite m_image;

        // #####
        // public methods
        // #####
        // #####            
        // constructor methods
        // #####
        public BasicTitleSubTitleImageDataElement(string title, string body, Sprite image)
        {
            init(title, body, image);
        }

        // #####
        // protected methods
        // #####
        private void init(string title, string body_text, Sprite image)
        {
            m_title = title;
            m_body_text = body_text;
            m_image = image;
        }

        // #####            
        // "code path terminal" methods
        // #####
        public override string GetId()
        {
            // There is no separate id field; the title is the id. Two rows with equal titles share
            // an id even if their body or image differ.
            return (m_title);
        }

        public override string GetTitle()
        {
            return (m_title);
        }

        public override string GetSubHeading()
        {
            return (m_body_text);
        }

        public override Sprite GetImage()
        {
            return (m_image);
        }
    }
}
