/*
 * Runs the settings tab for changing the player's date of birth. The screen itself only shows or
 * hides a button prompt when asked. Options_AgeVerificationQuestionHandler polls input once per
 * frame. On accept, it opens the date-entry screen, then a yes/no confirmation popup. It then
 * records whether the entered birthday passes AgeGate and saves to the memory card. While those
 * nested screens are open, it reports a sub-screen popup to its base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.UI.Screens.Popups.BasicPopup;

// This governs the screen that you actually see, with the "Change Date of Birth" option in it.
namespace DORNEMEX.UI.Screens.Options_AgeVerificationQuestion
{
    public class Options_AgeVerificationQuestion : AMachScreen
    {
        [SerializeField] GameObject m_button_prompt;

        protected override void mach_init()
        {
            // The bool argument of the ShowButtonPrompt message toggles the prompt object on or
            // off.
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowButtonPrompt", show => show_button_prompt( show ) );
        }

        void show_button_prompt( bool show )
        {
            m_button_prompt.SetActive( show );
        }
    }

    public class Options_AgeVerificationQuestionReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            EXIT,
            NONE
        }

        public ReturnValue selection;

        public Options_AgeVerificationQuestionReturn( HandlerAction action_to_exit ) : base( action_to_exit )
        {

        }
    }

    // This is the one that handles the "Change Date of Birth" option.
    public class Options_AgeVerificationQuestionHandler : AMachScreenHandler<Options_AgeVerificationQuestionReturn>
    {
        /// <summary>
        /// True from the accept press until both nested screens have closed, and returned by
        /// subscreen_popup_is_up.
        /// </summary>
        bool m_popup_is_up;

        protected override string get_tab_name()
        {
            return "Age Verification";
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while( !should_exit )
            {
                // So here when you accept, which will take you to the OptionsAgeVerification screen below which is specifically the bit you type in.
                if( m_input_state.ACCEPT_BTN )
                {
                    // Consumes the accept press before the nested screens open.
                    ClearInput();

                    // Pop the question up.
                    m_popup_is_up = true;

                    Options_AgeVerification.Options_AgeVerificationHandler handler = new Options_AgeVerification.Options_AgeVerificationHandler();
                    // This spits you out into a screen where you type your age
                    yield return MachUIWindowManager.DoScreen( handler, null );
                    // Only an ACCEPT result from the date-entry screen leads to the confirmation.
                    // CANCEL or NONE go straight to clearing the popup flag.
                    if( handler.GetReturnValue().selection == Options_AgeVerification.Options_AgeVerificationReturn.ReturnValue.ACCEPT )
                    {
                        BasicPopupHandler popupHandler = new BasicPopupHandler( HandlerAction.HA_ACCEPT, "Change Date of Birth", "Are you sure?", "Yes", "No", true );
                        yield return MachUIWindowManager.DoScreen( popupHandler, null );    // not included in "don't interrupt check"
                        if( popupHandler.GetReturnValue().Accepted() )
                        {
                            // Apply and save
                            Settings.Data settingsData = GSProxy.playerState.GetSettingsData();
                            if( settingsData != null )
                            {
                                // The date comes from the date-entry screen's return value, not
                                // from the confirmation popup.
                                DateTime birthday = new DateTime( handler.GetReturnValue().year, handler.GetReturnValue().month, handler.GetReturnValue().day );
                                // The flag is overwritten with the AgeGate check every time, so
                                // entering a younger date can set it back to false.
                                settingsData.playerAgeIsVerified = AgeGate.IsValidAge( birthday );
                            }

                            // The save runs after a confirmed change whether or not settings data
                            // was found.
                            yield return MemCardSystem.Save();
                        }
                    }
                    m_popup_is_up = false;
                }
                
                // Waits one frame per loop pass so input is sampled once per frame.
                yield return null;
            }
        }

        protected override bool subscreen_popup_is_up()
        {
            return m_popup_is_up;
        }

        /// <summary>
        /// Names the screen to show after the Options_AgeVerificationQuestion type's full name and
        /// enters with HA_PRESENT.
        /// </summary>
        public Options_AgeVerificationQuestionHandler() : base( typeof( Options_AgeVerificationQuestion ).ToString(), HandlerAction.HA_PRESENT )
        {

        }

        public override Options_AgeVerificationQuestionReturn GetExitValue()
        {
            return new Options_AgeVerificationQuestionReturn( HandlerAction.HA_EXIT );
        }

        /// <summary>
        /// Packs the given exit action and selection into a return value, hands it to the base
        /// class through SetReturnValue and always returns true.
        /// </summary>
        bool exit_screen( HandlerAction action_to_exit, Options_AgeVerificationQuestionReturn.ReturnValue return_value )
        {
            Options_AgeVerificationQuestionReturn return_val =
                new Options_AgeVerificationQuestionReturn( action_to_exit );
            return_val.selection = return_value;
            SetReturnValue( return_val );
            return true;
        }
    }
}
