/*
 * Row for one championship entry. It holds a caller-supplied id, a title, a series name, a
 * small-top-box flag, place, race count and total, points and an image. The series name is exposed
 * through GetLabel and the flag through GetBool. The int slots carry place, race count, race total
 * and points in that order.
 */
using System.Collections.Generic; // List

using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class ChampionshipListDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_id;
        string m_title;
        string m_series_name;
        bool m_small_top_box;
        int m_place;
        int m_race_count;
        int m_race_total;
        int m_points;
        Sprite m_image;

        // #####
        // public methods
        // #####
        public ChampionshipListDataElement(string title, string series_name, bool small_top_box, int place, int race_count, int race_total, int points, Sprite image, string id)
        {
            // id is the last constructor argument, and it is what GetId returns. It is not derived
            // from the title.
            init(title, series_name, small_top_box, place, race_count, race_total, points, image, id);
        }

        private void init(string title, string series_name, bool small_top_box, int place, int race_count, int race_total, int points, Sprite image, string id)
        {
            m_title = title;
            m_series_name = series_name;
            m_small_top_box = small_top_box;
            m_place = place;
            m_race_count = race_count;
            m_race_total = race_total;
            m_points = points;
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

        public override int GetInt()
        {
            return (m_place);
        }

        public override int GetInt2()
        {
            return (m_race_count);
        }

        public override int GetInt3()
        {
            return (m_race_total);
        }

        public override int GetInt4()
        {
            return (m_points);
        }

        public override Sprite GetImage()
        {
            return (m_image);
        }

        public override bool GetBool()
        {
            return (m_small_top_box);
        }

        /// <summary>
        /// The series name goes out through the label slot, not GetSubHeading.
        /// </summary>
        public override string GetLabel()
        {
            return (m_series_name);
        }
    }
}
