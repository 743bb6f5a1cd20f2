/*
 * Lets the player pick a challenge pack or the store, one frame per pass. Left, right, cancel and
 * accept are each checked on every pass, so more than one can fire in the same frame. Cancel
 * returns EXIT with HA_BACK. Accept returns SELECT_CHALLENGE with the chosen pack, or STORE, based
 * on the selected payload.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Challenge_SourceSelection
{
    public class Challenge_SourceSelectionHandler : AMachScreenHandler<Challenge_SourceSelectionReturn>
    {
        protected override IEnumerator mach_update()
        {
            bool m_should_exit = false;
            while(!m_should_exit)
            {
                if(m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                }
                if(m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                }

                // Cancel and accept are not exclusive; if both fire in one frame, the accept
                // return is set last.
                if(m_input_state.CANCEL_BTN)
                {
                    Challenge_SourceSelectionReturn handler_class = new Challenge_SourceSelectionReturn(HandlerAction.HA_BACK);
                    handler_class.selection = Challenge_SourceSelectionReturn.ReturnValue.EXIT;
                    SetReturnValue(handler_class);
                    m_should_exit = true;
                }

                if(m_input_state.ACCEPT_BTN)
                {
                    Challenge_SourceSelectionReturn handler_class = new Challenge_SourceSelectionReturn(HandlerAction.HA_ACCEPT);
                    Challenge_SourceSelection.EventOrShop selected_payload = m_screen.GetValue<Challenge_SourceSelection.EventOrShop>("GetSelectedPayload");
                    // A payload with a pack that is not the store selects that pack. A payload
                    // with no pack that is the store opens the store. Any other combination still
                    // exits with HA_ACCEPT but leaves selection and scenario_selection unset.
                    if(selected_payload.scenario_pack != null && selected_payload.is_store == false)
                    {
                        handler_class.selection = Challenge_SourceSelectionReturn.ReturnValue.SELECT_CHALLENGE;
                        handler_class.scenario_selection = selected_payload.scenario_pack;
                    }
                    else if(selected_payload.scenario_pack == null && selected_payload.is_store == true)
                    {
                        handler_class.selection = Challenge_SourceSelectionReturn.ReturnValue.STORE;
                        handler_class.scenario_selection = null;
                    }
                    
                    SetReturnValue(handler_class);
                    m_should_exit = true;
                }
                // Yields every pass, so a handled button ends the loop after this frame.
                yield return null;
            }
        }

        public override Challenge_SourceSelectionReturn GetExitValue()
        {
            return new Challenge_SourceSelectionReturn(HandlerAction.HA_EXIT);
        }

        public Challenge_SourceSelectionHandler() : base(typeof(Challenge_SourceSelection).ToString(), HandlerAction.HA_PRESENT) {}
    }
}
