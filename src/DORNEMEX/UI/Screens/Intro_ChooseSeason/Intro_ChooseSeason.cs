/*
 * Shows a two-card horizontal list for choosing a season and reports which card was accepted. The
 * screen builds its cards at init and exposes the list through named messages in its handler
 * registry, so the handler never touches the list directly. The handler sends "SelectLeft" and
 * "SelectRight" as immediate actions and reads "GetSelection" as an int request. It polls input
 * once per frame and, on accept, turns the selected payload into a PRESENT or FUTURE return value
 * before leaving its loop.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using TMPro;
using UnityEngine;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Intro_ChooseSeason
{
    public class Intro_ChooseSeason : AMachScreen
    {
        /// <summary>
        /// Assigned in the Unity inspector. Every handler function and init_buttons dereference it,
        /// so it must be set before mach_init runs.
        /// </summary>
        [SerializeField]
        MachExperienceHorizontalListController m_list_controller;

        private const string TITLE = "SELECT SEASON";

        private const string PRESENT_TITLE = "SEASON";
        private const string PRESENT_TEXT = "Play the game with the 2017 BAZ lineup.";

        private const string FUTURE_TITLE = "SEASON";
        private const string FUTURE_TEXT = "Play the game with the 2018 BAZ lineup.";

        #region Handler Functions

        private void select_left()
        {
            m_list_controller.SelectLeft();
        }

        private void select_right()
        {
            m_list_controller.SelectRight();
        }

        private int get_selection()
        {
            // Returns the int payload of the highlighted card: 0 for the present-season card and 1
            // for the future-season card, as set in init_buttons.
            return m_list_controller.GetSelectedPayload<int>();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Wraps a title and body in a list element with no image, and attaches payload as the
        /// value get_selection later reads back.
        /// </summary>
        MachExperienceListDataElement make_card_data(string title, string body, int payload)
        {
            MachExperienceListDataElement element = new MachExperienceListDataElement(title, body, null);
            element.SetPayload(payload);

            return element;
        }

        void init_buttons()
        {
            List<MachExperienceListDataElement> data_list = new List<MachExperienceListDataElement>();
            data_list.Add(make_card_data(PRESENT_TITLE, PRESENT_TEXT, 0));
            data_list.Add(make_card_data(FUTURE_TITLE, FUTURE_TEXT, 1));

            // The first card (payload 0, the present season) is selected when the screen opens.
            string default_element = data_list[0].GetId();
            m_list_controller.Initialize(data_list, default_element, m_anim_system);
            m_list_controller.SetTitle(TITLE);
        }

        #endregion

        #region AScreen Functions

        protected override void mach_init()
        {
            // Cards are built before the messages are registered, so the list is already
            // initialized by the time SelectLeft, SelectRight or GetSelection can be dispatched.
            init_buttons();

            // Register the functions.
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterRequest("GetSelection", get_selection);
        }
        #endregion
    }

    public class Intro_ChooseSeasonReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            PRESENT,
            FUTURE
        }

        public ReturnValue selection;

        public Intro_ChooseSeasonReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Intro_ChooseSeasonHandler : AMachScreenHandler<Intro_ChooseSeasonReturn>
    {
        protected override IEnumerator mach_update()
        {
            // LEFT and RIGHT are separate ifs, so both can fire in one frame. An accept in the
            // same frame reads the selection after those moves.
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
                    Intro_ChooseSeasonReturn ret_val = new Intro_ChooseSeasonReturn(HandlerAction.HA_ACCEPT);

                    // Payload 0 maps to PRESENT. Any other value, including 1, maps to FUTURE.
                    if(m_screen.GetValue<int>("GetSelection") == 0)
                    {
                        ret_val.selection = Intro_ChooseSeasonReturn.ReturnValue.PRESENT;
                    }
                    else
                    {
                        ret_val.selection = Intro_ChooseSeasonReturn.ReturnValue.FUTURE;
                    }

                    SetReturnValue(ret_val);
                    m_should_exit = true;
                }

                // Yields one frame per pass so input is read again on the next update.
                yield return null;
            }
        }

        public override Intro_ChooseSeasonReturn GetExitValue() { return new Intro_ChooseSeasonReturn(HandlerAction.HA_EXIT); }

        /// <summary>
        /// Names the screen by the full type name of Intro_ChooseSeason,
        /// "DORNEMEX.UI.Screens.Intro_ChooseSeason.Intro_ChooseSeason", and always enters with
        /// HA_PRESENT.
        /// </summary>
        public Intro_ChooseSeasonHandler() : base(typeof(Intro_ChooseSeason).ToString(), HandlerAction.HA_PRESENT) { }
    }
}
