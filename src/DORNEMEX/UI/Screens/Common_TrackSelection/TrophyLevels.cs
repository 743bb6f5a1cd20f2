/*
 * Holds the trophy sprites assigned in the inspector and returns them through one getter each. A
 * field left unassigned stays null, and its getter returns null. Choosing which trophy applies is
 * up to the callers.
 */
namespace DORNEMEX.UI.Screens.Common_TrackSelection
{
    using UnityEngine;

    public class TrophyLevels : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_empty_trophy = null;

        [SerializeField]
        private Sprite m_mp_participated_trophy = null;

        [SerializeField]
        private Sprite m_raced_trophy = null;

        [SerializeField]
        private Sprite m_have_not_raced_trophy = null;

        [SerializeField]
        private Sprite m_max_win_trophy = null;

        [SerializeField]
        private Sprite m_lower_win_trophy = null;

		[SerializeField]
		private Sprite m_grandfather_trophy = null;

        public Sprite GetEmptyTrophy()
        {
            return m_empty_trophy;
        }
        public Sprite GetMultiplayerParticipatedTrophy()
        {
            return m_mp_participated_trophy;
        }
        public Sprite GetRacedTrophy()
        {
            return m_raced_trophy;
        }
        public Sprite GetHaveNotRacedTrophy()
        {
            return m_have_not_raced_trophy;
        }
        public Sprite GetMaxWinTrophy()
        {
            return m_max_win_trophy;
        }
        public Sprite GetLowerWinTrophy()
        {
            return m_lower_win_trophy;
        }
		public Sprite GetGrandfatherTrophy()
		{
			return m_grandfather_trophy;
		}
    }
}
