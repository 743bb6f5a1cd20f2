/*
 * Row with an id, a title and body text shown as the subheading. Unlike most rows here, the title
 * and body can be changed after construction through SetTitle and SetSubtitle; the id stays fixed.
 */
using System.Collections.Generic; // List
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class BasicTitleSubTitleDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_id;
        string m_title;
        string m_body_text;

        private void init(string id, string title, string body_text)
        {
            m_id = id;
            m_title = title;
            m_body_text = body_text;
        }

        // #####
        // public methods
        // #####
        // #####            
        // constructor methods
        // #####
        public BasicTitleSubTitleDataElement(string id, string title, string body)
        {
            init(id, title, body);
        }

        public BasicTitleSubTitleDataElement(string title, string body)
        {
            // The title also becomes the id here. A later SetTitle replaces m_title only, so it
            // changes the shown title but not what GetId returns.
            init(title, title, body);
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

        public void SetTitle(string text)
        {
            m_title = text;
        }

        public void SetSubtitle(string text)
        {
            m_body_text = text;
        }
    }
}
