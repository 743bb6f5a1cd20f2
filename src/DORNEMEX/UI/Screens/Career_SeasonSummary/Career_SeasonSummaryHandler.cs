/*
 * Runs the season summary either as a tab or as a popup, chosen at construction. On init it reads
 * the season completion display from career progress and finds the player's participant id in that
 * season's league. It sends SetPlayer before InitSummary so the screen can mark the player's row,
 * then picks the matching layout.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Video;

namespace DORNEMEX.UI.Screens.Career_SeasonSummary
{
    public class Career_SeasonSummaryHandler : AMachScreenHandler<Career_TabRootReturn>
    {
        private SeasonCompletionDisplay m_season_completion_display;
        bool m_is_popup;

        #region Handler Inheritance

        protected override void mach_init()
        {
            var career_progress = get_career_progress();
            // The summary's league, which may differ from the current one, selects which season
            // progress supplies the player id.
            m_season_completion_display = career_progress.GetSeasonCompletionDisplay();
            var leagueSeasonProgress = career_progress.GetSeasonProgressByLeague(m_season_completion_display.seasonSummary.league);

            m_screen.DoImmediateAction("SetPlayer", leagueSeasonProgress.GetPlayerParticipantId());

            m_screen.DoImmediateAction("InitSummary", m_season_completion_display.seasonSummary);
            m_screen.DoImmediateAction("ActivatePopupDisplay", m_is_popup);
        }

        protected override IEnumerator mach_update()
        {
            // Each frame handles at most one input, in the else-if order below, then yields to the
            // next frame.
            bool m_should_exit = false;

            while (!m_should_exit)
            {
                if (m_input_state.UP)
                {
                    m_screen.DoImmediateAction("SelectUp");
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                }
                else if (!m_is_popup && m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new Career_TabRootReturn(HandlerAction.HA_BACK));
                    m_should_exit = true;
                }
                else if(m_is_popup && m_input_state.ACCEPT_BTN)
                {
                    SetReturnValue(new Career_TabRootReturn(HandlerAction.HA_ACCEPT));
                    m_should_exit = true;
                }
                yield return null;
            }
        }

        protected override string get_tab_name()
        {
            return "Season Summary";
        }


        /// <summary>
        /// Returns the constructor's flag, which is never null.
        /// </summary>
        protected override bool? override_as_popup()
        {
            return m_is_popup;
        }
        #endregion
        public Career_SeasonSummaryHandler(bool is_popup) : base(typeof(Career_SeasonSummary).ToString(), HandlerAction.HA_PRESENT)
        {
            m_is_popup = is_popup;
        }

        public override Career_TabRootReturn GetExitValue()
        {
            return new Career_TabRootReturn(HandlerAction.HA_EXIT);
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    }
}
