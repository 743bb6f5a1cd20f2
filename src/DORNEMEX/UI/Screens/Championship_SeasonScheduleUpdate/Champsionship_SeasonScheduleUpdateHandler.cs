/*
 * Runs the season schedule update screen after a race. mach_init fills the screen with the event
 * just raced and the player's finish. mach_update plays the result, slides the card off, swaps in
 * the next event or an end-of-season card, and slides it back on. Race index, finished flag,
 * season info and series logo are captured in mach_init and reused in mach_update, so init must
 * run first. Season-end awards are reported at the start of mach_update.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Championship_SeasonHome;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.Game;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Championship_SeasonScheduleUpdate
{
    /// <summary>
    /// Return value type that carries the HandlerAction the handler exits with.
    /// </summary>
    public class Championship_SeasonScheduleUpdateReturn : HandlerReturn
    {
        public Championship_SeasonScheduleUpdateReturn(HandlerAction action_to_exit) : base(action_to_exit)
        {
        }
    }

    public class Championship_SeasonScheduleUpdateHandler : AMachScreenHandler<Championship_SeasonScheduleUpdateReturn>
    {
        private ISeasonInfo m_season_info;
        private int m_current_race_index  = 0;
        private bool m_is_finished        = false;
        private Sprite m_series_logo;

        private RaceResultsHandler m_race_results;

        /// <summary>
        /// Passes the screen class's full type name and HA_PRESENT to the base; the race results
        /// handler is kept to read the player's latest finish.
        /// </summary>
        public Championship_SeasonScheduleUpdateHandler(RaceResultsHandler rrh) : base(typeof(Championship_SeasonScheduleUpdate).ToString() , HandlerAction.HA_PRESENT) {
            m_race_results = rrh;
        }
       
        protected override void mach_init()
        {
            m_screen.DoImmediateAction<bool>( "ShowDarkener", true );

            m_series_logo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().logo;

            var season_progress = get_season_progress();
            m_season_info       = season_progress.GetSeasonInfo();
            var schedule        = season_progress.GetSeasonSchedule();

            // When the season is finished the index is bumped so that idx below still lands on the
            // last event. If the util returns 9 for a finished season, the index becomes 10 and
            // idx is 9. When not finished, idx is the event just raced and m_current_race_index is
            // the next one, so an index of 0 would make idx -1 and out of range.
            m_current_race_index = SeasonProgressUtil.GetValidCurrentEventIndex();
            m_is_finished        = GSProxy.gameState.GetSeasonProgress().IsSeasonFinished();
            if (m_is_finished)
            {
                ++m_current_race_index;
            }

            int idx = m_current_race_index - 1;

            m_screen.DoImmediateAction<SeasonEventDisplayParams>( "UpdateEvent",
                                                                  new SeasonEventDisplayParams(
                                                                      schedule[idx].eventInfo,
                                                                      m_series_logo,
                                                                      m_season_info.seasonName,
                                                                      idx,
                                                                      schedule.Count,
                                                                      false,
                                                                      false,
                                                                      false
                                                                      ));

            // RecentFinishPlace is zero-based here; adding 1 makes 0 display as first, and
            // set_result blanks the text for any result of -1 or lower.
            m_screen.DoImmediateAction<int>( "SetResult", m_race_results.GetPlayerResult().RecentFinishPlace + 1);

            // Passing null hides the sponsor display on the screen.
            m_screen.DoImmediateAction<Sprite>( "SetShowcaseSponsor", null );
        }

        protected override IEnumerator mach_update()
        {
            // Awards are reported before any animation plays.
            check_for_awards();

            yield return m_screen.DoAction( "PresentResult" );
            yield return m_screen.DoAction( "SlideOff" );

            var schedule = get_season_progress().GetSeasonSchedule();
            // A finished season uses the two-argument constructor for the end-of-season card.
            // Otherwise the next event at m_current_race_index is shown.
            SeasonEventDisplayParams displayParams = m_is_finished
                                                    ? new SeasonEventDisplayParams( m_series_logo, m_season_info.seasonName)
                                                    : new SeasonEventDisplayParams( 
                                                        schedule[m_current_race_index].eventInfo,
                                                        m_series_logo,
                                                        m_season_info.seasonName,
                                                        m_current_race_index,
                                                        schedule.Count,
                                                        true,
                                                        false,
                                                        true );

            m_screen.DoImmediateAction<SeasonEventDisplayParams>( "UpdateEvent", displayParams );

            yield return m_screen.DoAction( "SlideOn" );

            // Set only after SlideOn has completed, so the screen unpresents after the last
            // transition.
            SetReturnValue( new Championship_SeasonScheduleUpdateReturn( HandlerAction.HA_UNPRESENT));
        }

        public override Championship_SeasonScheduleUpdateReturn GetExitValue()
        {
            // Used when the handler is exited rather than completing normally; it returns HA_EXIT.
            return new Championship_SeasonScheduleUpdateReturn( HandlerAction.HA_EXIT);
        }

        private void check_for_awards() {
            ISeasonProgress seasonProgress = get_season_progress();
            if( !seasonProgress.IsSeasonFinished() ) {
                return;
            }

            // check if currently in career mode, do not give any season end awards because in career there is no seasons as of now
            if (GSProxy.IsCareerMode())
            {
                return;
            }

            LeagueId current_league_id = LeagueManager.GetCurrentLeagueId();

            // Every finished non-career season reports the finish award, whatever the player's
            // position.
            AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.SEASON_FINISH, current_league_id);

            // Bracket position is zero-based, so 1 means first place. Only the winner gets
            // SEASON_WIN, plus SEASON_WIN_CHAMPIONSHIP when the season has a chase.
            int player_pos_num = GSProxy.gameState.GetSeasonProgressPlayerViewModel().GetBracketPos()+1;
            if (player_pos_num == 1)
            {
                AwardManager.NotifyLeagueAwardCompleted( LeagueAwardCategory.SEASON_WIN, current_league_id);

                if( seasonProgress.GetSeasonInfo().hasChase) {
                    AwardManager.NotifyLeagueAwardCompleted(LeagueAwardCategory.SEASON_WIN_CHAMPIONSHIP, current_league_id);
                }
            }
          }

        private ISeasonProgress get_season_progress(){
            return GSProxy.gameState.GetSeasonProgress();
        }
    }
}
