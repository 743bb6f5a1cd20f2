/*
 * Row for one championship series with a title, an image and a caller-supplied id that is not
 * derived from the title. All three are fixed at construction and exposed through GetTitle,
 * GetImage and GetId.
 */
using System.Collections.Generic; // List

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class ChampionshipSeriesDataElement : AMachListDataElement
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
        public ChampionshipSeriesDataElement(string title, Sprite image, string id)
        {
            init(title, image, id);
        }

        private void init(string title, Sprite image, string id)
        {
            m_title = title;
            m_image = image;
            m_id = id;
        }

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
