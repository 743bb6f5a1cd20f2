/*
 * Holds one standings row's already formatted strings and flags, and hands them out through the
 * generic slots that a list's visual element reads. The constructor only stores its arguments and
 * parses or checks nothing, so a null argument comes back as null from its getter. Each getter
 * returns one field unchanged.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One row of a results or standings list. Its place is also its id. A null wins label hides
    /// the wins display; the player's own row is shown as the major row (GetBool).
    /// </summary>
    public class MachResultsDataElement : AMachListDataElement
    {
        private string m_driver_name;
        /// <summary>
        /// The place is kept as text and shown as given; it is not used as a number for ordering
        /// here.
        /// </summary>
        private string m_place;
        private string m_points;
        private string m_wins;
        private string m_playoff_points;
        /// <summary>
        /// The two bar flags are independent, and nothing here stops both from being true; GetBool2
        /// returns the red one and GetBool3 the green one.
        /// </summary>
        private bool m_is_red_bar;
        private bool m_is_green_bar;
        private Sprite m_driver_number;
        private bool m_is_our_driver;

        public MachResultsDataElement(string driver_name, string place, string points, string wins, string playoff_points,
            bool is_red_bar, bool is_green_bar, Sprite driver_number, bool is_our_driver)
        {
            m_driver_name = driver_name;
            m_place = place;
            m_points = points;
            m_wins = wins;
            m_playoff_points = playoff_points;
            m_is_red_bar = is_red_bar;
            m_is_green_bar = is_green_bar;
            m_driver_number = driver_number;
            m_is_our_driver = is_our_driver;
        }

        /// <summary>
        /// Since the place doubles as the id and the subheading, two rows built with the same place
        /// string share an id.
        /// </summary>
        public override string GetId()
        {
            return m_place;
        }

        public override string GetTitle()
        {
            return m_driver_name;
        }

        public override string GetSubHeading()
        {
            return m_place;
        }

        public override string GetLabel()
        {
            return m_points;
        }

        public override string GetLabel2()
        {
            return m_wins;
        }

        public override string GetLabel3()
        {
            return m_playoff_points;
        }

        public override Sprite GetImage()
        {
            return m_driver_number;
        }

        /// <summary>
        /// GetBool is the player's own row; the bar flags follow in GetBool2 and GetBool3.
        /// </summary>
        public override bool GetBool()
        {
            return m_is_our_driver;
        }

        public override bool GetBool2()
        {
            return m_is_red_bar;
        }

        public override bool GetBool3()
        {
            return m_is_green_bar;
        }
    }
}
