/*
 * Drives the About Me tab of the career tab root. On init, and each time the tab is re-activated,
 * it reads stats for the current league from the career company, then the driver card, paint
 * options and series name from career progress and the league manager. It pushes these values to
 * the Career_AboutMe screen by message name. Its update loop turns button presses into results for
 * the tab root: back, character creator or paintkit, or it opens the career stats screen as a
 * popup.
 */
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.UI.Screens.Career_Stats;
using DORNEMEX.Utility;
using System.Collections;

namespace DORNEMEX.UI.Screens.Career_AboutMe
{
    public class Career_AboutMeHandler : AMachScreenHandler<Career_TabRootReturn>
    {
        /// <summary>
        /// Both flags are set by set_league_dependent_displays and together gate the paintkit
        /// button: the button is shown, and ALT2 acts, only when at least one of them is true.
        /// </summary>
        bool m_has_custom_car;
        bool m_has_alternate_paints;
        /// <summary>
        /// True only while the career stats popup opened by ACCEPT is running; it is reported to
        /// the base class through subscreen_popup_is_up.
        /// </summary>
        bool m_popup_is_up;

        public Career_AboutMeHandler() : base(typeof(Career_AboutMe).ToString(), HandlerAction.HA_PRESENT) { }

        protected override void mach_init()
        {
            // The name is set once here, while the stats and the league-dependent parts are also
            // refreshed on each re-activation.
            set_character_name();
            refresh_display();
            base.mach_init();
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                // Cancel is the only input that ends the loop; it clears the input state before
                // storing HA_BACK.
                if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    SetReturnValue(new Career_TabRootReturn(HandlerAction.HA_BACK));
                    should_exit = true;
                }
                else if (m_input_state.ALT1_BTN)
                {
                    // ALT1 and ALT2 only store an HA_OPTION return value with a selection; the
                    // loop keeps running, so the stored value is left for whoever reads it.
                    Career_TabRootReturn _return_value = new Career_TabRootReturn(HandlerAction.HA_OPTION);
                    _return_value.selection = Career_TabRootReturn.ReturnValue.CHARACTER_CREATOR;
                    SetReturnValue(_return_value);
                }
                else if (m_input_state.ALT2_BTN && (m_has_custom_car || m_has_alternate_paints))
                {
                    // This uses the same condition that decides whether the paintkit prompt is
                    // shown, so ALT2 does nothing while the prompt is hidden.
                    Career_TabRootReturn _return_value = new Career_TabRootReturn(HandlerAction.HA_OPTION);
                    _return_value.selection = Career_TabRootReturn.ReturnValue.PAINTKIT;
                    SetReturnValue(_return_value);
                }
                else if (m_input_state.ACCEPT_BTN)
                {
                    // The stats screen runs to completion inside this coroutine, with
                    // m_popup_is_up set around it; no other input is handled until it returns.
                    play_sound(HandlerAction.HA_OPTION);
                    m_popup_is_up = true;
                    Career_StatsHandler _career_stats_handler = new Career_StatsHandler();
                    yield return MachUIWindowManager.DoScreen(_career_stats_handler);
                    m_popup_is_up = false;
                }

                yield return null;
            }
        }

        public override Career_TabRootReturn GetExitValue()
        {
            return new Career_TabRootReturn(HandlerAction.HA_EXIT);
        }

        protected override bool subscreen_popup_is_up() { return m_popup_is_up; }

        protected override string get_tab_name()
        {
            return "About Me";
        }

        protected override void child_screen_activated()
        {
            refresh_display();
          
            base.child_screen_activated();
        }

        protected override void child_screen_deactivated()
        {
            // Setting the return value to null drops any selection stored by ALT1 or ALT2 while
            // this tab is inactive.
            SetReturnValue(null);
            base.child_screen_deactivated();
        }
        
        private void refresh_display()
        {
            // Every stat is counted for the league from LeagueManager.GetCurrentLeagueId(), and
            // the values are passed in the order the StatParams constructor expects.
            GameState.ICareerCompany _career_company = get_career_company();
            LeagueId league                          = LeagueManager.GetCurrentLeagueId();
            
            StatParams stat_params = new StatParams(_career_company.CalcTotalRacesInLeague(league),
                                                    _career_company.GetSeasonCountByLeague(league),
                                                    _career_company.CalcTotalPoleQualifiesInLeague(league),
                                                    _career_company.CalcTotalTop20sInLeague(league),
                                                    _career_company.CalcTotalTop10sInLeague(league),
                                                    _career_company.CalcTotalTop5sInLeague(league),
                                                    _career_company.CalcTotalWinsInLeague(league, false),
                                                    _career_company.CalcTotalChampionshipWinsInLeague(league, false));

            m_screen.DoImmediateAction("SetStats", stat_params);

            set_league_dependent_displays();
        }

        private void set_character_name()
        {
            IPersona _player_info = GameState.GSProxy.gameState.GetGameDataProvider().personaList.GetById(PersonaId.CAREER_PERSONA_ID);
            m_screen.DoImmediateAction("SetName", _player_info.driverName);
        }

        private void set_league_dependent_displays()
        {
            GameState.ICareerProgress   _career_progress = get_career_progress();
            LeagueId _current_league_id                  = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;

            m_screen.DoImmediateAction("SetDriverCard", InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetPersonaFromAnyLeagueByPersonaId(PersonaId.CAREER_PERSONA_ID));

            // The player counts as having a custom car when the appearance chosen for this league
            // equals the career appearance id.
            m_has_custom_car = _career_progress.GetPlayerCarAppearance(_current_league_id) == CarAppearanceId.CAREER_ID;
            m_has_alternate_paints = CareerProgressUtil.HasMultiplePaintjobs(_current_league_id);
            m_screen.DoImmediateAction("ShowPaintkitButton", m_has_custom_car || m_has_alternate_paints);
            // For example, a league whose shortName is "Pro" shows "Pro Stats".
            m_screen.DoImmediateAction("SetSeriesName", string.Format("{0} Stats", InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().shortName));
        }
        /// <summary>
        /// True only when the player is currently in a hot seat league and that league is an intro
        /// league for the career company.
        /// </summary>
        private bool is_hot_seat_season() 
        {
            GameState.ICareerPlayerState _player_state   = get_career_progress().GetCareerPlayerState();
            GameState.ICareerCompany _career_company     = get_career_company();
            return _player_state.PlayerIsInHotSeatLeague() && _career_company.IsIntroLeague(_player_state.GetHotSeatLeague());
        }
        private GameState.ICareerCompany get_career_company() { return GameState.GSProxy.gameState.GetCareerCompany(); }
        private GameState.ICareerProgress get_career_progress() { return GameState.GSProxy.gameState.GetCareerProgress(); }
    }
}
