/*
 * Runs the sponsor goal selection popup. It reads the incentive offer from career progress and
 * sends the screen the upcoming track names and the offer. The first time, it shows the incentives
 * tutorial after transition on. It then moves the selection with left and right until accept
 * returns the selected IncentiveId. The is_last_popup constructor argument decides what the block
 * flag is set to on transition off.
 */
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.TutorialScreens;
using DORNEMEX.Utility;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Popups.Career_IncentiveSelection_Popup
{

    /// <summary>
    /// Pairs an incentive display with a success flag.
    /// </summary>
    public struct IncentiveSelectionDisplayParams
    {
        public IncentiveDisplay incentiveDisplay;
        public bool wasSuccessful;

        public IncentiveSelectionDisplayParams(IncentiveDisplay incentive_display, bool success)
        {
            incentiveDisplay = incentive_display;
            wasSuccessful = success;
        }
    }

    public class Career_IncentiveSelection_PopupReturn : HandlerReturn
    {
        /// <summary>
        /// Filled only on the accept path. Other returns leave it at its default.
        /// </summary>
        public IncentiveId selectedIncentive;

        public Career_IncentiveSelection_PopupReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Career_IncentiveSelection_PopupHandler : AMachScreenHandler<Career_IncentiveSelection_PopupReturn>
    {
        /// <summary>
        /// Defaults to true, and the constructor overwrites it from is_last_popup.
        /// </summary>
        private bool m_close_darkener = true;

        public Career_IncentiveSelection_PopupHandler(HandlerAction action_to_enter, bool is_last_popup = true) : base(typeof(Career_IncentiveSelection_Popup).ToString(), action_to_enter)
        {
            m_close_darkener = is_last_popup;
        }

        protected override void mach_init()
        {
            IncentiveOfferDisplay incentive_offer = get_career_progress().GetIncentiveOffer();
            // Contract length is taken from the easy contract's race count, and that many upcoming
            // track names form the subtitle.
            m_screen.DoImmediateAction("SetSubtitle", create_track_subtitle(incentive_offer.easyIncentive.numberOfRaces));
            m_screen.DoImmediateAction("InitializeDisplay", incentive_offer);
        }

        protected override System.Collections.IEnumerator mach_transition_on()
        {
            yield return base.mach_transition_on();

            ICareerProgress cp = get_career_progress();
            //Show incentive tutorial only one time
            if (cp.ShouldShowTutorial(TutorialType.INCENTIVES))
            {
                BaseTutorialScreenHandler tutorial_handler = new BaseTutorialScreenHandler("Incentives", HandlerAction.HA_PRESENT);
                // The tutorial screen runs to completion before the popup takes input, and it is
                // marked as shown only after it returns.
                yield return MachUIWindowManager.DoScreen(tutorial_handler);
                cp.NotifyTutorialShown(TutorialType.INCENTIVES);
            }
        }

        protected override System.Collections.IEnumerator mach_update()
        {
            bool exit = false;
            while (!exit)
            {
                // The checks are exclusive and ordered, so within one frame accept beats left and
                // left beats right, and at most one action runs per frame.
                if (m_input_state.ACCEPT_BTN)
                {
                    Career_IncentiveSelection_PopupReturn return_value = new Career_IncentiveSelection_PopupReturn(HandlerAction.HA_ACCEPT);
                    // The id is read from the screen at the moment of accept, so it matches
                    // whichever card is selected then.
                    return_value.selectedIncentive = m_screen.GetValue<IncentiveId>("GetSelectedPayload");
                    SetReturnValue(return_value);
                    exit = true;
                }
                else if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                }
                else if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                }

                yield return null;
            }
        }

        protected override System.Collections.IEnumerator mach_transition_off()
        {
            // Uses the flag taken from the constructor.
            m_should_block_on_transtion_off = m_close_darkener;
            yield return base.mach_transition_off();
        }

        public override Career_IncentiveSelection_PopupReturn GetExitValue()
        {
            return new Career_IncentiveSelection_PopupReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Starts at the current valid event index and collects contract_length consecutive track
        /// names. For example, index 4 and length 3 read events 4, 5 and 6. The schedule must have
        /// that many events left from the current one.
        /// </summary>
        private List<string> create_track_subtitle(int contract_length)
        {
            LeagueId league_id = LeagueManager.GetCurrentLeagueId();
            ISeasonProgress sp = GSProxy.gameState.GetCareerProgress().GetSeasonProgressByLeague(league_id);
            int event_index = SeasonProgressUtil.GetValidCurrentEventIndex(sp);
            List<SeasonEvent> schedule = sp.GetSeasonSchedule();
            List<string> track_list = new List<string>();
            for (int i = 0; i < contract_length; i++)
                track_list.Add(schedule[event_index + i].eventInfo.track.trackName);

            return track_list;
        }

        private ICareerProgress get_career_progress()
        {
            return GSProxy.gameState.GetCareerProgress();
        }
    }
}
