using System;
using System.Collections;
using UnityEngine.SceneManagement;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.MemCard;

namespace DORNEMEX.UI.MachUI
{
    // Note: HandleFastTrackExit must call SetReturnValue or interaction finish will happen immediately after GetReturnValue is called.
    public class HandlerReturn
    {
        /// <summary>
        /// The exit action picks the sound, the transition variant and whether OnInteract runs;
        /// subclasses of T carry extra result data.
        /// </summary>
        private HandlerAction m_action_to_exit;
        public HandlerAction actionToExit { get { return m_action_to_exit; } }

        public HandlerReturn(HandlerAction action_to_exit)
        {
            m_action_to_exit = action_to_exit;
        }
    }

    /// <summary>
    /// Handler side of a screen: owns its IMachScreen, the return value, UI sounds and the
    /// screen-history bookkeeping.
    /// </summary>
    public abstract class AMachScreenHandler<T> : IMachScreenHandler where T : HandlerReturn
    {
        private T m_return_value;
        private bool m_is_ready_for_destruction;
        private bool m_previous_ignore_screen_history_setting;

        private Scene m_scene;

        protected IMachScreen m_screen;
        protected readonly HandlerAction m_action_to_enter;
        protected readonly string m_screen_name;

        protected MachUIInputState m_input_state;

        private const UISound ACCEPT = UISound.Action;
        private const UISound BACK = UISound.Back;
        private const UISound OPTION = UISound.AltAction;

        // Subclasses should override these functions as necessary.

        // the main loop of the screen. returns when the screen is done.
        protected abstract IEnumerator mach_update();

        // called to return a value to the state machine that is awaiting the exit of this screen.
        public abstract T GetExitValue();
        
        // called to determine if the screen is interruptible (exit when the player hits back or gets booted).
        private bool mach_is_interruptible() { return m_interruptible; }
        // subclasses set this value to configure if they are interruptible

        protected void play_sound(HandlerAction handler_action)
        {
            // Silent screens play no action sounds.
            if (m_screen.IsSilent())
            {
                return;
            }
            
            // Actions not listed, such as HA_CONFIRM and HA_OPTION_ALT, play nothing.
            switch (handler_action)
            {
                case HandlerAction.HA_ACCEPT: 
                case HandlerAction.HA_ACCEPT_NO_ANIM: DORNEMEXAudio.PlayUISound(UISound.Action); break;
                case HandlerAction.HA_BACK:
                case HandlerAction.HA_BACK_ALT: DORNEMEXAudio.PlayUISound(UISound.Back); break;
                case HandlerAction.HA_OPTION:
                case HandlerAction.HA_OPTION_WITH_ANIM: DORNEMEXAudio.PlayUISound(UISound.AltAction); break;
            }
        }

        // Subclasses can override this to modify behavior specific to being a screen of the tab
        protected virtual bool m_uses_screen_history_system
        {
            // Read from the base constructor, so an override runs before the derived constructor
            // body and must not rely on derived fields.
            get { return true; }
        }

        // Should this screen block when transition off animation is being played.

        protected bool m_should_block_on_transtion_off = true;

        // If true, by default this screen’s transition-off waits for the next screen. 
        // Otherwise, this screen’s transition-off does not block the next screen from
        // starting its transition-on.

        protected bool m_trans_off_waits_for_next_screen = true;

        // If true, then the screen can accept input to break out of a transition-on or a transition-off.
        protected bool m_interruptible = true;

        // Configure instance fields and default values
        protected AMachScreenHandler(string screen_name, HandlerAction action_to_enter)
        {
            m_screen_name = screen_name;
            m_action_to_enter = action_to_enter;
            // Saved so Update can restore the ignore-input setting when this screen finishes.
            m_previous_ignore_screen_history_setting = UIScreenHistory.Instance.GetSelectionStorageIgnoreInput();

            if (m_uses_screen_history_system)
            {
                // Registered under the handler's runtime type.
                UIScreenHistory.Instance.SelectionStorageSetCurrentScreen(GetType(), this);
            }
            else
            {
                // Screens outside the history system make it ignore input until their Update
                // finishes.
                UIScreenHistory.Instance.SelectionStorageIgnoreInput(true);
            }
        }

        // Subclasses should implement these functions.
        protected virtual void mach_init() { }

        private bool play_alternate_transition_on()
        {
            // Only HA_PRESENT_ALT selects the alternate transition-on.
            if (m_action_to_enter == HandlerAction.HA_PRESENT_ALT)
                return true;
            return false;
        }

        // Allow subclasses to add their own transition on/off animations
        protected virtual IEnumerator mach_transition_on()
        {
            yield return m_screen.DoAction(play_alternate_transition_on() ? "TransitionOnAlt" : "TransitionOn");
        }

        private bool play_alternate_transition_off()
        {
            // m_return_value must be set before transition-off runs, or this throws.
            if ((m_return_value.actionToExit == HandlerAction.HA_BACK_ALT) ||
                (m_return_value.actionToExit == HandlerAction.HA_OPTION_ALT))
                return true;
            return false;
        }

        protected virtual IEnumerator mach_transition_off()
        {
            yield return m_screen.DoAction(play_alternate_transition_off() ? "TransitionOffAlt" : "TransitionOff");
        }

        protected virtual bool? override_as_popup()
        { 
            return null; 
        }

        // helpers for subclasses
        protected void SetReturnValue(T val)
        {
            m_return_value = val;
        }

        protected void ClearInput()
        {
            // Default struct: every input flag is false.
            m_input_state = default(MachUIInputState);
        }

        /// <summary>
        /// Not an iterator itself, which is what permits the ref parameter; it sets the flag and
        /// hands e back for use inside an expression.
        /// </summary>
        protected static IEnumerator update_yield(IEnumerator e, ref bool did_yield)
        {
            did_yield = true;
            return e;
        }

        public T GetReturnValue()
        {
            return m_return_value;
        }

        // Contractual obligation functions

        void IMachScreenHandler.HandleFastTrackExit()
        {
            // Replaces any return value already set with the subclass's exit value.
            SetReturnValue(GetExitValue());
        }

        public string GetScreenId()
        {
            // With the default empty tab name, screen "Options" gets the id "Options.".
            return m_screen_name + "." + get_tab_name();
        }

        string IMachScreenHandler.GetScreenName() 
        {
            return m_screen_name;
        }

        string IMachScreenHandler.GetTabName() 
        {
            return get_tab_name();
        }
        // override to provide a more specific name for the tab 
        // (for example, the tab of the "options" screen containing volume settings could be named "audio")
        protected virtual string get_tab_name()
        {
            return "";
        }

        bool IMachScreenHandler.TabShouldAllowQuit()
        {
            return should_allow_quit();
        }
        // Overridden by tab bar to stop the player from exiting screens with unsaved changes.
        protected virtual bool should_allow_quit()
        {
            return true;
        }

        bool IMachScreenHandler.ScreenIsBusy()
        {
            return screen_is_busy();
        }

        protected virtual bool screen_is_busy()
        {
            return false;
        }

        bool IMachScreenHandler.TabHasNetworkCommunicationErrors()
        {
            return screen_has_network_communication_errors();
        }

        protected virtual bool screen_has_network_communication_errors()
        {
            return false;
        }

        void IMachScreenHandler.TabClearNetworkCommunicationErrors()
        {
            screen_clear_network_communication_errors();
        }
        protected virtual void screen_clear_network_communication_errors()
        {
        }

        // Subclasses can override this to modify behavior specific to being a screen of the tab
        bool IMachScreenHandler.UsesScreenHistory()
        {
            return m_uses_screen_history_system;
        }

        // mach_init
        void IMachScreenHandler.Init(IMachScreen screen)
        {
            m_screen = screen;
            // Popups never hold their transition-off for the next screen. This overwrites the
            // field's initial value but comes before mach_init, so a subclass can still change it
            // there.
            m_trans_off_waits_for_next_screen = m_screen.IsPopup() ? false : true;
            // Screen Init runs before the subclass mach_init so the screen's registry exists when
            // the subclass uses it.
            m_screen.Init();
            this.mach_init();
        }

        bool IMachScreenHandler.ChangesWereMade()
        {
            return changes_were_made();
        }

        protected virtual bool changes_were_made()
        {
            return false;
        }

        bool IMachScreenHandler.SubscreenPopupIsUp()
        {
            return subscreen_popup_is_up();
        }

        /// Subclasses can override these functions to implement tabbed screens.
        protected virtual bool subscreen_popup_is_up()
        {
            return false;
        }

        bool IMachScreenHandler.HasChildScreens()
        {
            return has_child_screens();
        }

        protected virtual bool has_child_screens()
        {
            return false;
        }

        IEnumerator IMachScreenHandler.LoadChildScreens()
        {
            yield return load_child_screens();
        }

        protected virtual IEnumerator load_child_screens()
        {
            yield break;
        }

        void IMachScreenHandler.CreateTabs()
        {
            create_tabs();
        }

        protected virtual void create_tabs()
        {
        }

        void IMachScreenHandler.ChildScreenActivated()
        {
            child_screen_activated();
        }

        protected virtual void child_screen_activated()
        {
        }

         void IMachScreenHandler.ChildScreenDeactivated()
        {
            child_screen_deactivated();
        }

        protected virtual void child_screen_deactivated()
        {
        }

        IEnumerator IMachScreenHandler.SaveChanges(bool save)
        {
            yield return save_changes(save);
        }

        protected virtual IEnumerator save_changes(bool save)
        {
            yield break;
        }

        IEnumerator IMachScreenHandler.CancelChanges(bool save)
        {
            yield return cancel_changes(save);
        }

        protected virtual IEnumerator cancel_changes(bool save)
        {
            yield break;
        }

        // All screens must implement mach_update.
        IEnumerator IMachScreenHandler.TransitionOn()
        {
            if (m_screen.IsPopup() && !m_screen.IsSilent())
            {
                // Only non-silent popups play the present sound.
                DORNEMEXAudio.PlayUISound(UISound.PopupPresent);
            }

            yield return mach_transition_on();
        }

        private IEnumerator interruptible_mach_update()
        {
            // Steps mach_update once per frame so the interrupt check can run between steps.
            var update_iterator = new NestedCoroutineIterator(mach_update());
            while (update_iterator.Update())
            {
                bool is_saving = MemCardSystem.IsSaving();
                // Never interrupts while a memory card save is in progress or when m_interruptible
                // is false.
                if (mach_is_interruptible() && !is_saving && ApplicationState.ShouldReturnToScreen())
                {
                    // Short circuit the screen and return early
                    SetReturnValue(GetExitValue());
                    break;
                }
                else
                {
                    yield return null;
                }
            }
        }

        IEnumerator IMachScreenHandler.Update()
        {
            yield return interruptible_mach_update();

            // If this has children, then we definitely aren’t a tab.
            if (has_child_screens())
            {
                // Having child screens turns tab mode off before the history check below.
                UIScreenHistory.Instance.SetTabMode(false);
            }

            // If we are in tab mode, only pop ourselves if we are not a tab.
            if (UIScreenHistory.Instance.GetTabMode())
            {
                // If we should interect and we are not a tab,
                // then pop us of the ui stack, otherwise leave
                // us on there
                if (m_uses_screen_history_system && !m_screen.IsPopup())
                {
                    UIScreenHistory.Instance.SelectionStorageLeaveCurrentScreen();
                }
            }
            // If we are not in tab mode,
            // then we should always pop the screen off the
            // history stack when it this this point
            else if (m_uses_screen_history_system)
            {
                UIScreenHistory.Instance.SelectionStorageLeaveCurrentScreen();
            }

            // Restores the ignore-input setting captured in the constructor.
            UIScreenHistory.Instance.SelectionStorageIgnoreInput(m_previous_ignore_screen_history_setting);

            yield return on_exit_interact();
        }

        bool IMachScreenHandler.NotifyInput(MachUIInputState input_state)
        {
            m_input_state = input_state;

            if (input_state.ANIMATION_SKIP_BTN && m_screen != null && m_screen.SkipAnimation())
            {
                // A consumed skip clears the whole input state so the same press is not also
                // handled as other input. The method always reports the input as handled.
                ClearInput();
            }
            return true;
        }

        IEnumerator IMachScreenHandler.TransitionOff()
        {
            // No unpresent sound on HA_CONFIRM exits. m_return_value must be non-null here.
            if (m_screen.IsPopup() && !m_screen.IsSilent()
               && m_return_value.actionToExit != HandlerAction.HA_CONFIRM)
            {
                DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);
            }

            yield return mach_transition_off();
            // Set only after transition-off has finished.
            m_is_ready_for_destruction = true;
        }

        IEnumerator IMachScreenHandler.OnInteract()
        {
            yield return on_exit_interact();
        }

        protected virtual IEnumerator on_exit_interact()
        {
            // Without a return value, no sound plays and OnInteract is not run.
            if (m_return_value != null)
            {
                if (m_screen.IsSilent() == false)
                {
                    play_sound(m_return_value.actionToExit);
                }

                // Zero is the enum's default value, so an unset exit action also triggers
                // OnInteract, but only if the screen registered that action.
                if (m_return_value.actionToExit == HandlerAction.HA_CONFIRM
                    || m_return_value.actionToExit == 0
                    || m_return_value.actionToExit == HandlerAction.HA_OPTION_WITH_ANIM)
                {
                    if (m_screen.HasAction("OnInteract"))
                    {
                        yield return m_screen.DoAction("OnInteract");
                    }
                }
            }
            // Always waits one extra frame before finishing.
            yield return null;
        }

        bool IMachScreenHandler.IsReadyForDestruction()
        {
            return m_is_ready_for_destruction;
        }

        bool IMachScreenHandler.ShouldBlockOnTransitionOff()
        {
            return m_should_block_on_transtion_off;
        }

        bool IMachScreenHandler.TransOffWaitsForNextScreen()
        {
            return m_trans_off_waits_for_next_screen;
        }

        bool IMachScreenHandler.IsInterruptible()
        {
            return m_interruptible;
        }

        void IMachScreenHandler.SetInterruptible(bool interruptible)
        {
            m_interruptible = interruptible;
        }

        bool? IMachScreenHandler.OverrideAsPopup()
        {
            return override_as_popup();
        }

        IMachScreen IMachScreenHandler.GetScreen()
        {
            return m_screen;
        }
        
        Scene IMachScreenHandler.GetUnityScene()
        {
            return m_scene;
        }

        void IMachScreenHandler.SetUnityScene(Scene s)
        {
            m_scene = s;
        }
    }
}
