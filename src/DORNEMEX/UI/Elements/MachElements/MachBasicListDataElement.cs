/*
 * Carries a general list row with a title, a sub-heading, two labels, a sprite and one flag, each
 * returned through the matching generic getter. Six constructors route into three init overloads.
 * Those without the enabled, selectable and visible flags use the base class's parameterless
 * constructor. Fields an overload does not take stay null or false.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachBasicListDataElement : AMachListDataElement
    {
        private string m_title;
        private string m_sub_heading;
        private string m_label;
        private string m_label2;

        private Sprite m_image;
        private bool m_bool;

        /// <summary>
        /// Leaves m_sub_heading and m_label2 null, so GetSubHeading and GetLabel2 return null for
        /// rows built this way.
        /// </summary>
        private void init(string title, string label, Sprite image, bool _bool)
        {
            m_title = title;
            m_label = label;
            m_image = image;
            m_bool = _bool;
        }

        /// <summary>
        /// Clears the flag explicitly, so rows from the five-text constructors read false from
        /// GetBool.
        /// </summary>
        private void init(string title, string sub_heading, string label, string label2, Sprite image)
        {
            m_title = title;
            m_sub_heading = sub_heading;
            m_label = label;
            m_label2 = label2;
            m_image = image;
            m_bool = false;
        }

        private void init(string title, string sub_heading, string label, string label2, Sprite image, bool _bool)
        {
            m_title = title;
            m_sub_heading = sub_heading;
            m_label = label;
            m_label2 = label2;
            m_image = image;
            m_bool = _bool;
        }

        public MachBasicListDataElement(string title, string label, Sprite image, bool _bool)
        {
            init(title, label, image, _bool);
        }

        public MachBasicListDataElement(string title, string label, Sprite image, bool _bool, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, label, image, _bool);
        }

        public MachBasicListDataElement(string title, string sub_heading, string label, string label2, Sprite image)
        {
            init(title, sub_heading, label, label2, image);
        }

        public MachBasicListDataElement(string title, string sub_heading, string label, string label2, Sprite image, bool is_enabled, bool is_selectable, bool is_visible ) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, sub_heading, label, label2, image);
        }

        public MachBasicListDataElement(string title, string sub_heading, string label, string label2, Sprite image, bool _bool)
        {
            init(title, sub_heading, label, label2, image, _bool);
        }

        public MachBasicListDataElement(string title, string sub_heading, string label, string label2, Sprite image, bool _bool, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, sub_heading, label, label2, image, _bool);
        }

        /// <summary>
        /// Joins the four text fields with dots, and string.Format writes null arguments as empty
        /// text. So title "Oil" and label "Change", with no sub-heading or second label, give
        /// "Oil..Change.". Two rows with the same texts but different sprites or flags share an id.
        /// </summary>
        public override string GetId()
        {
           return string.Format("{0}.{1}.{2}.{3}", m_title, m_sub_heading, m_label, m_label2);
        }

        public override string GetTitle()
        {
            return m_title;
        }

        public override string GetSubHeading()
        {
           return m_sub_heading;
        }

        public override string GetLabel()
        {
            return m_label;
        }

        public override string GetLabel2()
        {
            return m_label2;
        }

        public override Sprite GetImage()
        {
            return m_image;
        }

        public override bool GetBool()
        {
            return m_bool;
        }
    }
}
