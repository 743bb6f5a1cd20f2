/*
 * Wraps one SeasonProgress together with the two view models it produces while caching.
 * ConnectViewModels starts caching through the ISeasonProgress interface and stores the view
 * models it hands back. DisconnectViewModels ends caching. A flag records which of the two was
 * called last, and AreViewModelsConnected reports it.
 */
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class SeasonProgressBundle
    {
        private SeasonProgress m_season_progress = null;
        private SeasonProgressViewModel m_season_progress_view_model = null;
        SeasonProgressPlayerViewModel m_season_progress_player_view_model = null;
        bool m_caching_is_connected = false;
        public SeasonProgress GetSeasonProgress()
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
        /// <summary>
        /// BeginCaching fills both view model fields through its out parameters, so the view model
        /// getters return null until this has been called.
        /// </summary>
        public void ConnectViewModels()
        {
            ((ISeasonProgress)m_season_progress).BeginCaching(out m_season_progress_view_model, out m_season_progress_player_view_model);
            m_caching_is_connected = true;
        }
        
        /// <summary>
        /// Only the flag is reset here; the view model fields keep the references they were given
        /// when caching began.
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


        public SeasonProgressBundle(SeasonProgress season_progress)
        {
            m_season_progress = season_progress;
        }
    }
}
