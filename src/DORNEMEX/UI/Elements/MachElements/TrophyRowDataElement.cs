/*
 * Holds row data for a track's trophy record. The track name serves as both id and title, races
 * and wins come back as GetInt and GetInt2, mp races and mp wins as GetInt3 and GetInt4, alongside
 * a locked flag and the pdd array. Only selectability can change after construction, through
 * SetSelectable.
 */
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class TrophyRowDataElement : AMachListDataElement
	{
		private string m_id;
		private string m_track_name;
		private int m_races;
		private int m_mp_races;
		private int m_wins;
		private int m_mp_wins;
        private PerDifficultyData [] m_pdd;
        private bool m_is_locked;

		public TrophyRowDataElement(string track_name, int races, int mp_races, int wins, int mp_wins, PerDifficultyData [] pdd, bool is_locked)
		: base()
		{
			m_track_name = track_name;
			m_races = races;
            m_mp_races = mp_races;
			m_wins = wins;
            m_mp_wins = mp_wins;
            // The array is kept as the reference passed in, and GetPDD returns that same array.
            m_pdd = pdd;
			m_is_locked = is_locked;
			m_id = track_name;
		}

        /// <summary>
        /// Writes the base class's m_is_selectable directly, because this class's constructor takes
        /// no selectable argument.
        /// </summary>
        public void SetSelectable(bool is_selectable)
        {
            m_is_selectable = is_selectable;
        }

		public override string GetId()
		{
			return m_id;
		}

		public override string GetTitle()
		{
			return m_track_name;
		}

		public override int GetInt()
		{
			return m_races;
		}

		public override int GetInt2()
		{
			return m_wins;
		}

        public override int GetInt3()
        {
            return m_mp_races;
        }

        public override int GetInt4()
        {
            return m_mp_wins;
        }

        public override bool GetBool()
		{
			return m_is_locked;
		}

		public override PerDifficultyData[] GetPDD()
		{
			return m_pdd;
		}
	}
}
