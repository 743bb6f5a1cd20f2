/*
 * Lets the player browse and preview victory jingles, and commits the choice to saved data. The
 * handler records the selected jingle when it starts and treats any difference from the screen's
 * "GetJingle" value as unsaved changes. Moving left or right, or pressing ALT1, updates the
 * selected jingle without saving, which serves as a live preview. Accepting saves the current
 * jingle; cancelling with changes restores the recorded jingle and saves it. Accepting outside the
 * intro, and any cancel with changes, first ask for confirmation through a popup.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.AudioSystem;
using DORNEMEX.Utility.MemCard;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace DORNEMEX.UI.Screens.Intro_WinJingle
{
    public class Intro_WinJingleHandler : AMachScreenHandler<Intro_WinJingleReturn>
    {
        /// <summary>
        /// The jingle selected when the handler started. It is the baseline for changes_were_made
        /// and the value restored on a confirmed discard.
        /// </summary>
        private string m_original_jingle;

        /// <summary>
        /// When true, accepting changes skips the confirmation popup.
        /// </summary>
        private bool m_in_intro = false;

        protected override void mach_init()
        {
            m_original_jingle = DORNEMEXAudio.jinglePlayer.GetSelectedPlayerJingle();
        }

        protected override IEnumerator mach_transition_on()
        {
            // Default behaviour is fine.
            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            // The branches form an else-if chain, so at most one input is handled per pass, in the
            // order accept, cancel, ALT1, right, left.
            while(!should_exit)
            {
                if(m_input_state.ACCEPT_BTN)
                {
                    ClearInput();
                    if(changes_were_made())
                    {
                        bool accepted = m_in_intro;
                        if(!accepted)
                        {
                            BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_ACCEPT_NO_ANIM);
                            yield return MachUIWindowManager.DoScreen(popupHandler);
                            accepted = popupHandler.GetReturnValue().Accepted();
                        }

                        if(accepted)
                        {
                            // The return value is set first and the save is then yielded on, so
                            // the loop ends only after saving finishes.
                            string jingle = m_screen.GetValue<string>("GetJingle");
                            should_exit = exit_screen(HandlerAction.HA_CONFIRM, Intro_WinJingleReturn.ReturnValue.ACCEPT);
                            yield return set_changes(jingle, true);
                        }
                    }
                    else
                    {
                        should_exit = exit_screen(HandlerAction.HA_ACCEPT, Intro_WinJingleReturn.ReturnValue.ACCEPT);
                    }
                }
                else if(m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    if(changes_were_made())
                    {
                        BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_BACK_ALT, "Discard Changes", 
                                                                               "Are you sure you would like to discard your changes?", "Discard",
                                                                               "Cancel", true);

                        yield return MachUIWindowManager.DoScreen(popupHandler);

                        if(popupHandler.GetReturnValue().Accepted())
                        {
                            should_exit = exit_screen(HandlerAction.HA_CONFIRM, Intro_WinJingleReturn.ReturnValue.BACK);
                            // Restores the jingle recorded in mach_init, undoing any previews made
                            // with set_changes(..., false), and saves it.
                            yield return set_changes(m_original_jingle, true);
                        }
                    }
                    else
                    {
                        should_exit = exit_screen(HandlerAction.HA_BACK_ALT, Intro_WinJingleReturn.ReturnValue.BACK);
                    }
                }
                else if(m_input_state.ALT1_BTN)
                {
                    ClearInput();
                    string jingle = m_screen.GetValue<string>("GetJingle");
                    // Plays the highlighted jingle and makes it the selected one without saving.
                    DORNEMEXAudio.jinglePlayer.Play(jingle);
                    yield return set_changes(jingle, false);

                }
                else if(m_input_state.RIGHT)
                {
                    ClearInput();
                    // Left and right are coroutine actions, so the jingle is read only after the
                    // move completes.
                    yield return m_screen.DoAction("SelectRight");
                    string jingle = m_screen.GetValue<string>("GetJingle");
                    yield return set_changes(jingle, false);
                }
                else if (m_input_state.LEFT)
                {
                    ClearInput();
                    yield return m_screen.DoAction("SelectLeft");
                    string jingle = m_screen.GetValue<string>("GetJingle");
                    yield return set_changes(jingle, false);
                }

                yield return null;
            }
        }

        public Intro_WinJingleHandler(bool in_intro, HandlerAction action_to_enter) : base(typeof(Intro_WinJingle).ToString(), action_to_enter)
        {
            m_in_intro = in_intro;
        }

        public override Intro_WinJingleReturn GetExitValue() { return new Intro_WinJingleReturn(HandlerAction.HA_EXIT); }

        protected override bool changes_were_made()
        {
            // Compares the screen's current jingle with the recorded one. Moving away and back to
            // the original jingle counts as no change.
            return m_screen.GetValue<string>("GetJingle") != m_original_jingle;
        }

        private bool exit_screen(HandlerAction action_to_exit, Intro_WinJingleReturn.ReturnValue return_value)
        {
            Intro_WinJingleReturn ret_val = new Intro_WinJingleReturn(action_to_exit);
            ret_val.selection = return_value;
            SetReturnValue(ret_val);
            return true;
        }

        private IEnumerator set_changes(string jingle_value, bool save)
        {
            // Always sets the player jingle. Only when save is true does it also wait on
            // MemCardSystem.Save.
            DORNEMEXAudio.jinglePlayer.SetSelectedPlayerJingle(jingle_value);
            if(save)
            {
                yield return MemCardSystem.Save();
            }
        }
    }
}
