/*
 * Row for one series in a career: league name and logo, track name, finished and showcase flags,
 * race progress, standings and car performance. Unlike most rows, it sets its fields directly in
 * the constructor and builds its id from the league name plus the track name. The int slots follow
 * constructor order: current and total races, then standings, car performance and its maximum.
 */
using System.Collections.Generic; // List
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CareerSeriesDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_id;
        string m_league_name;
        Sprite m_league_logo;
        string m_track_name;
        bool m_is_finished;
        bool m_is_showcase;
        int m_current_race_count;
        int m_total_race_count;

        int m_standings;
        int m_car_performance;
        int m_car_perfromance_max;

        // #####
        // public methods
        // #####
        public CareerSeriesDataElement(string league_name, Sprite league_logo, string track_name, bool is_season_finished, bool is_showcase, int current_race_count, int total_race_count, int standings, int car_performance, int car_performance_max)
        {
            m_id = league_name + track_name; // league name and track name are not always unique in their own right but the combination should be
            m_league_name = league_name;
            m_league_logo = league_logo;
            m_track_name = track_name;
            m_is_finished = is_season_finished;
            m_is_showcase = is_showcase;
            m_current_race_count = current_race_count;
            m_total_race_count = total_race_count;

            m_standings = standings;
            m_car_performance = car_performance;
            m_car_perfromance_max = car_performance_max;
        }

        /// <summary>
        /// Returns the string built in the constructor, e.g. league X with track Y gives XY.
        /// </summary>
        public override string GetId()
        {
            return (m_id);
        }

        public override string GetTitle()
        {
            return (m_league_name);
        }

        public override Sprite GetImage()
        {
            return (m_league_logo);
        }

        public override string GetSubHeading()
        {
            return (m_track_name);
        }

        /// <summary>
        /// GetBool reports whether the season is finished, and GetBool2 whether the series is a
        /// showcase.
        /// </summary>
        public override bool GetBool()
        {
            return (m_is_finished);
        }

        public override bool GetBool2()
        {
            return (m_is_showcase);
        }

        public override int GetInt()
        {
            return (m_current_race_count);
        }

        public override int GetInt2()
        {
            return (m_total_race_count);
        }

        public override int GetInt3()
        {
            return (m_standings);
        }

        public override int GetInt4()
        {
            return (m_car_performance);
        }

        public override int GetInt5()
        {
            return (m_car_perfromance_max);
        }
    }
}
