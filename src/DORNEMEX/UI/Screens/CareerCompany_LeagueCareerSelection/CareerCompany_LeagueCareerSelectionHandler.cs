/*
 * Handles the screen that picks which active career series to race. On init it sends the active
 * career progress summaries, the season count and whether all active series are complete. It then
 * polls input each frame. Left and right move the selection, cancel returns BACK, and accept
 * returns SEASON_SELECTED with the selected LeagueId. Unlike the edit screen, there is no
 * affordability or intro-path check on either exit.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.Screens.CareerCompany_LeagueCareerSelection
{
    /// <summary>
    /// Carries the player's choice back to the caller. league_selection is set only when selection
    /// is SEASON_SELECTED.
    /// </summary>
    public class CareerCompany_LeagueCareerSelectionReturn : HandlerReturn
    {
        public ReturnValue selection;
        public LeagueId league_selection;
        public CareerCompany_LeagueCareerSelectionReturn(HandlerAction action_to_exit) :
            base(action_to_exit)
        { }

        public enum ReturnValue
        {
            BACK,
            SEASON_SELECTED,

        }
    }

    public class CareerCompany_LeagueCareerSelectionHandler : AMachScreenHandler<CareerCompany_LeagueCareerSelectionReturn>
    {
        protected override bool m_uses_screen_history_system 
        { 
            get 
            {
                return false;
            } 
        }

        public CareerCompany_LeagueCareerSelectionHandler()
            : base(typeof(CareerCompany_LeagueCareerSelection).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        protected override void mach_init()
        {
            ICareerCompany cc = get_career_company();
            List<CareerProgressSummary> cps = cc.GetActiveCareerProgressSummaries();

            // The display is sent before the count and finished flag. Those two only set text, so
            // their order relative to each other does not matter.
            m_screen.DoImmediateAction("SetSeasonDisplay", cps);
            m_screen.DoImmediateAction("SetSeasonCount", cc.GetSeasonCount());
            m_screen.DoImmediateAction("SetSeasonFinished", cc.AreAllActiveSeriesComplete());
            base.mach_init();
        }

        /// <summary>
        /// One input is handled per frame in the order left, right, cancel, accept. Both cancel and
        /// accept end the loop after setting the return value.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool m_should_exit = false;
            while (!m_should_exit)
            {
                if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                }
                else if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    CareerCompany_LeagueCareerSelectionReturn m_return = new CareerCompany_LeagueCareerSelectionReturn(HandlerAction.HA_BACK);
                    m_return.selection = CareerCompany_LeagueCareerSelectionReturn.ReturnValue.BACK;
                    SetReturnValue(m_return);
                    m_should_exit = true;
                }
                else if (m_input_state.ACCEPT_BTN )
                {
                    CareerCompany_LeagueCareerSelectionReturn m_return = new CareerCompany_LeagueCareerSelectionReturn(HandlerAction.HA_ACCEPT);
                    m_return.selection = CareerCompany_LeagueCareerSelectionReturn.ReturnValue.SEASON_SELECTED;
                    m_return.league_selection = m_screen.GetValue<LeagueId>("GetSelectedPayload");
                    SetReturnValue(m_return);
                    m_should_exit = true;
                }
                yield return null;
            }
        }
        /// <summary>
        /// The value used when the handler is exited from outside rather than through cancel or
        /// accept.
        /// </summary>
        public override CareerCompany_LeagueCareerSelectionReturn GetExitValue()
        {
            return new CareerCompany_LeagueCareerSelectionReturn(HandlerAction.HA_EXIT);
        }
        private ICareerCompany get_career_company()
        {
            return GSProxy.gameState.GetCareerCompany();
        }
    }


}
