/*
 * Carries everything a series info card shows, as values set in the constructor and read back
 * through numbered getters. These are the series name as both id and label, the logo, nine ints,
 * nine bools and the record list. Nothing changes after construction, since init is private and
 * only the constructor calls it. A card view must pick each getter by its number, so the getter
 * numbering, not the field or parameter order, is the contract with the view.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class SeriesInfoCardDataElement : AMachListDataElement
	{
        private string m_series_name;
        private Sprite m_series_logo;
        private bool m_has_team;
        private bool m_active;
        private bool m_unlocked;
        private bool m_series_is_dlc;
        private bool m_series_dlc_unlocked;
        private bool m_contains_dlc;
        private bool m_dlc_unlocked;
        private bool m_more_dlc_available;
        private bool m_has_championship;
        /// <summary>
        /// Season values come back as GetInt for the season, GetInt2 for the current race, GetInt3
        /// for the season length and GetInt4 for the standing.
        /// </summary>
        private int m_season;
        private int m_season_current_race;
        private int m_season_length;
        private int m_standing;
        /// <summary>
        /// Star counts follow as GetInt5 to GetInt8: regular current and max, then DLC current and
        /// max. Team cost is returned by GetInt9.
        /// </summary>
        private int m_star_count;
        private int m_star_count_max;
        private int m_dlc_star_count;
        private int m_dlc_star_count_max;
        private int m_team_cost;
        /// <summary>
        /// Stored as the reference passed in, so changes the caller later makes to the list show
        /// through GetRecordData.
        /// </summary>
        private List<RecordData> m_records;

        /// <summary>
        /// Copies each argument into its matching field one to one. Adding a field means extending
        /// both this parameter list and the constructor's, in the same order.
        /// </summary>
        private void init(string series_name, Sprite series_logo, bool has_team, bool active, bool unlocked, bool series_is_dlc, bool series_dlc_unlocked, bool contains_dlc, bool dlc_unlocked, bool more_dlc_available, bool has_championship, int season, int current_race, int season_length, int standing, int stars, int stars_max, int dlc_stars, int dlc_stars_max, int team_cost, List<RecordData> records)
        {
            m_series_name = series_name;
            m_series_logo = series_logo;
            m_has_team = has_team;
            m_active = active;
            m_unlocked = unlocked;
            m_series_is_dlc = series_is_dlc;
            m_series_dlc_unlocked = series_dlc_unlocked;
            m_contains_dlc = contains_dlc;
            m_dlc_unlocked = dlc_unlocked;
            m_more_dlc_available = more_dlc_available;
            m_has_championship = has_championship;
            m_season = season;
            m_season_current_race = current_race;
            m_season_length = season_length;
            m_standing = standing;
            m_records = records;
            m_star_count = stars;
            m_star_count_max = stars_max;
            m_dlc_star_count = dlc_stars;
            m_dlc_star_count_max = dlc_stars_max;
            m_team_cost = team_cost;
        }
        public SeriesInfoCardDataElement(string series_name, Sprite series_logo, bool has_team, bool active, bool unlocked, bool series_is_dlc, bool series_dlc_unlocked, bool contains_dlc, bool dlc_unlocked, bool more_dlc_available, bool has_championship, int season, int current_race, int season_length, int standing, int stars, int stars_max, int dlc_stars, int dlc_stars_max, int team_cost, List<RecordData> records)
        {
            init(series_name, series_logo, has_team, active, unlocked, series_is_dlc, series_dlc_unlocked, contains_dlc, dlc_unlocked, more_dlc_available, has_championship, season, current_race, season_length, standing, stars, stars_max, dlc_stars, dlc_stars_max, team_cost, records);
        }

		/// <summary>
		/// The series name doubles as the id, so two cards with the same series name share an id.
		/// </summary>
		public override string GetId ()
		{
			return m_series_name;
		}

		public override string GetLabel ()
		{
			return m_series_name;
		}

		public override Sprite GetImage ()
		{
			return m_series_logo;
		}

		public override int GetInt ()
		{
			return m_season;
		}

		public override int GetInt2 ()
		{
			return m_season_current_race;
		}

		public override int GetInt3 ()
		{
			return m_season_length;
		}

		public override int GetInt4 ()
		{
			return m_standing;
		}

        public override int GetInt5()
        {
            return m_star_count;
        }

        public override int GetInt6()
        {
            return m_star_count_max;
        }

        public override int GetInt7()
        {
            return m_dlc_star_count;
        }

        public override int GetInt8()
        {
            return m_dlc_star_count_max;
        }

        public override int GetInt9()
        {
            return m_team_cost;
        }

        /// <summary>
        /// GetBool to GetBool7 follow the field declaration order from has_team onward, skipping
        /// the two series-level DLC flags.
        /// </summary>
        public override bool GetBool ()
		{
			return m_has_team;
		}

        public override bool GetBool2 ()
		{
			return m_active;
		}

        public override bool GetBool3 ()
		{
			return m_unlocked;
		}

        public override bool GetBool4()
        {
            return m_contains_dlc;
        }

        public override bool GetBool5()
        {
            return m_dlc_unlocked;
        }

        public override bool GetBool6()
        {
            return m_more_dlc_available;
        }

        public override bool GetBool7()
        {
            return m_has_championship;
        }

        /// <summary>
        /// The series-level DLC flags sit at the end as GetBool8 and GetBool9, even though the
        /// constructor takes them fourth and fifth among the bools. The parameter order therefore
        /// does not predict the getter number.
        /// </summary>
        public override bool GetBool8()
        {
            return m_series_is_dlc;
        }

        public override bool GetBool9()
        {
            return m_series_dlc_unlocked;
        }

        public override List<RecordData> GetRecordData ()
		{
			return m_records;
		}
	}
}
