/*
 * Row holding an id, a title and an optional sprite. All three are fixed at construction and
 * exposed through GetId, GetTitle and GetImage.
 */
using System.Collections.Generic; // List
using UnityEngine;


namespace DORNEMEX.UI.Elements.MachElements
{
    public class BasicTitleImageDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_id;
        string m_title;
        Sprite m_image;

        // #####
        // public methods
        // #####
        // #####            
        // constructor methods
        // #####
        public BasicTitleImageDataElement(string title, Sprite image)
        {
            // In this overload the title doubles as the id.
            init(title, title, image);
        }

        public BasicTitleImageDataElement(string id, string title)
        {
            // This overload takes no image, so GetImage returns null, the same as the base
            // default.
            init(id, title, null);
        }

        // #####
        // protected methods
        // #####
        private void init(string id, string title, Sprite image)
        {
            m_id = id;
            m_title = title;
            m_image = image;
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

        public override Sprite GetImage()
        {
            return (m_image);
        }
    }
}
