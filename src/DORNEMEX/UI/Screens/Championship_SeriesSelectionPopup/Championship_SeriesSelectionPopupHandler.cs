/*
 * Runs a popup for choosing a championship series. It is built with a preselected LeagueId, which
 * it sends to the screen as "SetSeasonCards" before the base transition-on plays. It then polls
 * input each frame: left and right move the selection, cancel returns BACK, and accept returns
 * SEASON_SELECTED with the selected LeagueId.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Championship_SeriesSelectionPopup
{
    /// <summary>
    /// league_selection is filled only on accept. On BACK or EXIT it keeps its default value.
    /// </summary>
    public class Championship_SeriesSelectionPopupReturn : HandlerReturn
    {
        public ReturnValue selection;
        public LeagueId league_selection;
        public Championship_SeriesSelectionPopupReturn(HandlerAction action_to_exit) :
            base(action_to_exit)
        {

        }

        public enum ReturnValue
        {
            BACK,
            SEASON_SELECTED,

        }
    }

    public class Championship_SeriesSelectionPopupHandler :
        AMachScreenHandler<Championship_SeriesSelectionPopupReturn>
    {
        protected override bool m_uses_screen_history_system
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Starts as LeagueId.Invalid and is replaced by the constructor argument. It is sent to
        /// the screen on transition-on.
        /// </summary>
        private LeagueId m_selected_league_type = LeagueId.Invalid;

        public Championship_SeriesSelectionPopupHandler(LeagueId selected_league_type)
            : base(typeof(Championship_SeriesSelectionPopup).ToString(), HandlerAction.HA_PRESENT )
        {
            m_selected_league_type = selected_league_type;
        }

        protected override IEnumerator mach_transition_on()
        {
            // The cards are set up before the base transition, so the popup appears already
            // populated.
            yield return m_screen.DoAction("SetSeasonCards", m_selected_league_type);
            yield return base.mach_transition_on();
        }

        /// <summary>
        /// Handles one input per frame in the order left, right, cancel, accept. The loop ends only
        /// on cancel or accept.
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
                    Championship_SeriesSelectionPopupReturn m_return = new Championship_SeriesSelectionPopupReturn(HandlerAction.HA_BACK);
                    m_return.selection = Championship_SeriesSelectionPopupReturn.ReturnValue.BACK;
                    SetReturnValue(m_return);
                    m_should_exit = true;
                }
                else if (m_input_state.ACCEPT_BTN)
                {
                    Championship_SeriesSelectionPopupReturn m_return = new Championship_SeriesSelectionPopupReturn(HandlerAction.HA_ACCEPT);
                    m_return.selection = Championship_SeriesSelectionPopupReturn.ReturnValue.SEASON_SELECTED;
                    m_return.league_selection = m_screen.GetValue<LeagueId>("GetSelectedPayload");
                    SetReturnValue(m_return);
                    m_should_exit = true;
                }
                yield return null;
            }
        }

        /// <summary>
        /// The value used when the popup is exited from outside rather than through cancel or
        /// accept.
        /// </summary>
        public override Championship_SeriesSelectionPopupReturn GetExitValue()
        {
            return new Championship_SeriesSelectionPopupReturn(HandlerAction.HA_EXIT);
        }
    }
}
