/*
 * Runs the confirmation step before a season starts. It fills the screen with the season count,
 * one card per joined series and the exit buttons, then polls input each frame. Up and down move
 * the screen's selection. Accept reads the selected choice back from the screen and turns it into
 * the handler's return value, which ends the loop. Whether an add-series option appears is fixed
 * by the constructor argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.Game;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Screens.Career_PostSeasonConfirm
{
    public class Career_PostSeasonConfirmHandler : AMachScreenHandler<Career_PostSeasonConfirmReturn>
    {
        /// <summary>
        /// Set once by the constructor; decides whether the Add a Series button is offered.
        /// </summary>
        bool m_can_add_series = false;

        public Career_PostSeasonConfirmHandler( HandlerAction action_to_enter, bool can_add_series )
			: base( typeof( Career_PostSeasonConfirm ).ToString(), action_to_enter )
        {
            m_can_add_series = can_add_series;
        }

        protected override void mach_init()
        {
            base.mach_init();

            ICareerCompany company = get_career_company();
            m_screen.DoImmediateAction( "UpdateSeasonCount", company.GetSeasonCount() );

            m_screen.DoImmediateAction( "SetupSeriesCards", get_series_display_params() );

            set_continue_exit_options();
        }

        int series_sort( ITeamDisplay a, ITeamDisplay b )
        {
            int rank_a = LeagueManager.GetLeagueIndex( a.league );
            int rank_b = LeagueManager.GetLeagueIndex( b.league );

            // Subtracting a from b orders series by descending league index; leagues at index 2
            // and 0 sort with index 2 first.
            return rank_b - rank_a;
        }

        List<SeriesDisplayParams> get_series_display_params()
        {
            get_career_progress().GetCareerPlayerState();

            ICareerCompany company = get_career_company();
            List<ITeamDisplay> joined_teams = company.GetAllJoinedTeams();
			joined_teams.Sort( series_sort );

            List<SeriesDisplayParams> params_list = new List<SeriesDisplayParams>();
            for( int idx = 0; idx < joined_teams.Count; ++idx )
            {
                LeagueId league = joined_teams[ idx ].league;
                // Each card takes the car number from that league's post-season status, plus its
                // star count and star maximum.
                PostSeasonStatus psStatus = company.GetPostSeasonStatus( league );
                int star_count = company.GetStarCountForSeries( league );
                int star_max = company.GetStarMaxForSeries( league );
                params_list.Add( new SeriesDisplayParams(
                    joined_teams[ idx ],
                    psStatus.carNum,
                    star_count,
                    star_max
                    ) );
            }

            return params_list;
        }

#region Mach Update
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            // Input is checked once per frame with accept first, so a frame holding accept and a
            // direction handles only accept.
            for( ; !should_exit; )
            {
                if( m_input_state.ACCEPT_BTN )
                {
                    // set_return_value returns true for every choice, so any accept ends the loop.
                    should_exit = set_return_value( m_screen.GetValue<Career_PostSeasonConfirmReturn.ReturnValue>( "GetSelected" ) );
                }
                else if( m_input_state.UP )
                {
                    m_screen.DoImmediateAction( "SelectUp" );
                }
                else if( m_input_state.DOWN )
                {
                    m_screen.DoImmediateAction( "SelectDown" );
                }

                yield return null;
            }
        }
#endregion

        public override Career_PostSeasonConfirmReturn GetExitValue()
        {
            // Used when the screen is left without a choice; it carries HA_EXIT with returnValue
            // at its default.
            return new Career_PostSeasonConfirmReturn( HandlerAction.HA_EXIT );
        }

        private bool set_return_value( Career_PostSeasonConfirmReturn.ReturnValue return_value )
        {
            // Any value other than the two listed cases yields HA_BACK_ALT with returnValue left
            // at its default.
            Career_PostSeasonConfirmReturn retval =  new Career_PostSeasonConfirmReturn( HandlerAction.HA_BACK_ALT );

            switch( return_value )
            {
                case Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM:
                    retval = new Career_PostSeasonConfirmReturn( HandlerAction.HA_ACCEPT );

                    retval.returnValue = Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM;
                    break;
                case Career_PostSeasonConfirmReturn.ReturnValue.ADD_SERIES:
                    retval = new Career_PostSeasonConfirmReturn( HandlerAction.HA_ACCEPT );

                    retval.returnValue = Career_PostSeasonConfirmReturn.ReturnValue.ADD_SERIES;
                    break;
            }

            SetReturnValue( retval );

            return true;
        }

        private void set_continue_exit_options()
        {
            List<ButtonDisplayParams> params_list = new List<ButtonDisplayParams>();

            // Start Season is always listed first; Add a Series is appended only when the
            // constructor allowed it.
            params_list.Add( new ButtonDisplayParams( "Start Season", Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM ) );

            if( m_can_add_series )
            {
                params_list.Add( new ButtonDisplayParams( "Add a Series", Career_PostSeasonConfirmReturn.ReturnValue.ADD_SERIES ) );
            }

            m_screen.DoImmediateAction( "SetButtons", params_list );
        }

        private ICareerCompany get_career_company()
        {
            return GameState.GSProxy.gameState.GetCareerCompany();
        }

        private ICareerProgress get_career_progress()
        {
            return GameState.GSProxy.gameState.GetCareerProgress();
        }

    }
}
