/*
 * Asks whether the player uses a gamepad or a wheel, and runs a wheel setup screen before
 * accepting the wheel. The screen builds its two cards at init and answers named messages, which
 * the handler sends each frame. Choosing the gamepad exits at once with HA_ACCEPT. Choosing the
 * wheel plays a UI sound, runs the list's interaction, then shows the wheel setup screen, and
 * exits with HA_CONFIRM only if that setup was accepted. An options-mode flag given to the handler
 * replaces the explanation text when the handler starts.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Screens.Popups.Intro_WheelSetup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Intro_InputSelection
{
    public class Intro_InputSelection : AMachScreen
    {
        [SerializeField]
        InputHorizontalListController m_list_controller;

        [SerializeField]
        Sprite m_controller_logo;

        [SerializeField]
        Sprite m_wheel_logo;

        [SerializeField]
        TextMeshProUGUI m_exp_text;

        [SerializeField]
        GameObject[] m_visual_elements; // All elements to be animated should be put here.

        private const string TITLE = "Choose Your Input Device";

        private const string CONTROLLER_TITLE = "Gamepad";

        private const string WHEEL_TITLE = "Wheel";

        private const string OPTIONS_EXPLANATION = "What type of controller are you using?";

        private bool m_options_mode = false;

        #region Handler Functions

        private void select_left()
        {
            m_list_controller.SelectLeft();
        }

        private void select_right()
        {
            m_list_controller.SelectRight();
        }

        /// <summary>
        /// Does nothing when no explanation label is assigned in the inspector.
        /// </summary>
        private void switch_to_options_mode()
        {
            if(m_exp_text != null)
            {
                m_exp_text.text = OPTIONS_EXPLANATION;
            }
        }

        private int get_selection()
        {
            // Returns 0 for the gamepad card and 1 for the wheel card, from the payloads set in
            // init_buttons.
            return m_list_controller.GetSelectedPayload<int>();
        }

        /// <summary>
        /// The handler yields on this through "OnInteract" before opening wheel setup, so the
        /// interaction finishes first.
        /// </summary>
        IEnumerator on_interact()
        {
            yield return m_list_controller.Interact();
        }

        #endregion

        #region Helper Functions

        BasicTitleImageDataElement make_input_card_data(string title, Sprite logo, int payload)
        {
            BasicTitleImageDataElement element = new BasicTitleImageDataElement(title, logo);
            element.SetPayload(payload);

            return element;
        }

        void init_buttons()
        {
            List<BasicTitleImageDataElement> input_list = new List<BasicTitleImageDataElement>();
            input_list.Add(make_input_card_data(CONTROLLER_TITLE, m_controller_logo, 0));
            input_list.Add(make_input_card_data(WHEEL_TITLE, m_wheel_logo, 1));

            // The gamepad card (payload 0) starts selected.
            string default_element = input_list[0].GetId();
            m_list_controller.Initialize(input_list, m_visual_elements, default_element, m_anim_system);
        }

        #endregion

        #region AScreen Functions

        protected override void mach_init()
        {
            // Cards are built before any message is registered.
            init_buttons();

            // Register the functions.
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterImmediateAction("SwitchToOptionsMode", switch_to_options_mode);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest("GetSelection", get_selection);
        }
        #endregion
    }

    public class Intro_InputSelectionReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            CONTROLLER,
            WHEEL,
            BACK
        }

        public ReturnValue selection;

        public Intro_InputSelectionReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Intro_InputSelectionHandler : AMachScreenHandler<Intro_InputSelectionReturn>
    {
        /// <summary>
        /// Set only by the constructor and read in mach_init to decide whether to send
        /// SwitchToOptionsMode.
        /// </summary>
        private bool m_options_mode;

        protected override void mach_init()
        {
            // Only in options mode is the explanation label replaced; otherwise it is left
            // unchanged.
            if(m_options_mode)
            {
                m_screen.DoImmediateAction("SwitchToOptionsMode");
            }
        }

        protected override IEnumerator mach_update()
        {
            bool m_should_exit = false;
            while (!m_should_exit)
            {
                // Process input.
                if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                }

                if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                }

                if (m_input_state.ACCEPT_BTN)
                {
                    // Payload 0 means gamepad. Any other value takes the wheel path.
                    if(m_screen.GetValue<int>("GetSelection") == 0)
                    {
                        Intro_InputSelectionReturn ret_val = new Intro_InputSelectionReturn(HandlerAction.HA_ACCEPT);
                        ret_val.selection = Intro_InputSelectionReturn.ReturnValue.CONTROLLER;

                        SetReturnValue(ret_val);
                        m_should_exit = true;
                    }
                    else
                    {
                        DORNEMEXAudio.PlayUISound(UISound.Action);
                        yield return m_screen.DoAction("OnInteract");

                        Intro_InputSelectionReturn ret_val = new Intro_InputSelectionReturn(HandlerAction.HA_CONFIRM);
                        ret_val.selection = Intro_InputSelectionReturn.ReturnValue.WHEEL;

                        Intro_WheelSetupHandler wheel_setup_handler = new Intro_WheelSetupHandler(HandlerAction.HA_ACCEPT);
                        // This handler's loop pauses until the wheel setup screen finishes, then
                        // reads that screen's result.
                        yield return MachUIWindowManager.DoScreen(wheel_setup_handler);

                        // If wheel setup was not accepted, no return value is set and the loop
                        // continues, leaving the player on this screen to choose again.
                        if (wheel_setup_handler.GetReturnValue().accept)
                        {
                            SetReturnValue(ret_val);
                            m_should_exit = true;
                        }
                    }
                }

                if (m_input_state.CANCEL_BTN)
                {
                    // Cancel is checked after accept. A cancel in the same pass as a gamepad
                    // accept calls SetReturnValue a second time, with BACK.
                    Intro_InputSelectionReturn ret_val = new Intro_InputSelectionReturn(HandlerAction.HA_BACK_ALT);
                    ret_val.selection = Intro_InputSelectionReturn.ReturnValue.BACK;

                    SetReturnValue(ret_val);
                    m_should_exit = true;
                }

                yield return null;
            }
        }

        public override Intro_InputSelectionReturn GetExitValue() { return new Intro_InputSelectionReturn(HandlerAction.HA_EXIT); }

        public Intro_InputSelectionHandler(bool options_mode, HandlerAction action_to_enter) : base(typeof(Intro_InputSelection).ToString(), action_to_enter)
        {
            m_options_mode = options_mode;
        }

        /// <summary>
        /// Default entry: not in options mode, entering with HA_PRESENT.
        /// </summary>
        public Intro_InputSelectionHandler() : this(false, HandlerAction.HA_PRESENT) {}
    }
}
