/*
 * Pairs one season progress with the two view models it produces while caching. ConnectViewModels
 * fills both view-model fields through BeginCaching and sets the flag; DisconnectViewModels calls
 * EndCaching and clears the flag. Until the first connect, both view-model getters return null.
 */
using DORNEMEX.TrackData;
using DORNEMEX.GameState;
using UnityEngine.Assertions;

namespace DORNEMEX.Game
{
	public class SeasonProgressBundle
	{
		GameState.SeasonProgress m_season_progress;
		GameState.SeasonProgressViewModel m_season_progress_view_model;
		GameState.SeasonProgressPlayerViewModel m_season_progress_player_view_model;

		bool m_caching_is_connected;

		public GameState.SeasonProgress GetSeasonProgress()
		{
			return m_season_progress;
		}

		public ISeasonProgressViewModel GetSeasonProgressViewModel()
		{
			return m_season_progress_view_model;
		}

		public ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModel()
		{
			return m_season_progress_player_view_model;
		}

		public void ConnectViewModels()
		{
			((ISeasonProgress)m_season_progress).BeginCaching(
				out m_season_progress_view_model,
				out m_season_progress_player_view_model);
			m_caching_is_connected = true;
		}

		/// <summary>
		/// The view-model fields are not reset, so after disconnecting the getters still return the
		/// last view models.
		/// </summary>
		public void DisconnectViewModels()
		{
			((ISeasonProgress)m_season_progress).EndCaching();
			m_caching_is_connected = false;
		}

		public bool AreViewModelsConnected()
		{
			return m_caching_is_connected;
		}

		public SeasonProgressBundle(GameState.SeasonProgress season_progress)
		{
			m_season_progress = season_progress;
		}
	}
}
