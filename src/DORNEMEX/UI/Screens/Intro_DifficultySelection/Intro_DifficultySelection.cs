/*
 * Lets the player pick one of five difficulty cards, each with a title, a rich-text description
 * and a logo, and reports either the choice or a back-out. The screen's mach_init only registers
 * named messages; the handler's mach_init then sends "InitializeButtons", so the list and
 * description exist before the first input frame. Each left or right move rewrites the description
 * label from the card now selected. The handler polls input every frame, maps the selected payload
 * to a return enum on accept, and returns EXIT with HA_BACK_ALT on cancel.
 */
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Intro_DifficultySelection
{
    public class Intro_DifficultySelection : AMachScreen
    {
        [SerializeField]
        MachExperienceHorizontalListController m_list_controller;

        [SerializeField]
        TextMeshProUGUI m_difficulty_description;

        [SerializeField]
        Sprite m_casual_logo;
        [SerializeField]
        Sprite m_normal_logo;
        [SerializeField]
        Sprite m_hard_logo;
        [SerializeField]
        Sprite m_skilled_logo;
        [SerializeField]
        Sprite m_expert_logo;

        /// <summary>
        /// Passed to the list controller together with the cards in init_buttons.
        /// </summary>
        [SerializeField]
        GameObject[] m_visual_els; // All elements to be animated should be put here.

        private const string CASUAL_TITLE = "Casual";

        /// <summary>
        /// The "Accent" style tags are TextMeshPro rich-text markup, rendered when the text is
        /// shown in m_difficulty_description.
        /// </summary>
        private const string CASUAL_TEXT = "A more accessible experience with <style=\"Accent\">easier AI</style>, <style=\"Accent\">more driving aids</style>, and <style=\"Accent\">short races</style>.\n"
                                            + "A great choice for those new to racing games.";
        private const string NORMAL_TITLE = "Normal";

        private const string NORMAL_TEXT = "A balanced experience with <style=\"Accent\">medium AI</style>, <style=\"Accent\">some driving aids</style>, and <style=\"Accent\">average race length</style>.\n"
                                                + "A good choice for racing fans.";
        private const string HARD_TITLE = "Hard";

        private const string HARD_TEXT = "A more demanding experience with <style=\"Accent\">harder AI</style>, <style=\"Accent\">minimal driving aids</style>, and <style=\"Accent\">longer races</style>.\n"
                                                + "The choice for the experienced driver.";

        private const string SKILLED_TITLE = "Skilled";

        private const string SKILLED_TEXT = "A even more demanding experience with <style=\"Accent\">expert AI</style>, <style=\"Accent\">expert driving aids</style>, and <style=\"Accent\">longer races</style>.\n"
                                        + "The choice for the expert driver.";

        private const string ADVANCED_TITLE = "Advanced";

        private const string ADVANCED_TEXT = "Specify exactly <style=\"Accent\">how you want</style> to race!\n"
                                                + "The choice for drivers who know precisely how they want to play.";

        /// <summary>
        /// Kept as a field because update_description indexes it by the selected payload. It stays
        /// null until init_buttons runs.
        /// </summary>
        private List<MachExperienceListDataElement> data_list;

        #region Handler Functions

        /// <summary>
        /// Moves the selection, then refreshes the description so the text matches the highlighted
        /// card.
        /// </summary>
        private void select_left()
        {
            m_list_controller.SelectLeft();
            update_description();
        }

        private void select_right()
        {
            m_list_controller.SelectRight();
            update_description();
        }

        private int get_selection()
        {
            return m_list_controller.GetSelectedPayload<int>();
        }

        /// <summary>
        /// Relies on each card's payload equalling its index in data_list, 0 to 4 as built in
        /// init_buttons. For example, a payload of 2 reads data_list[2], which is the Hard card's
        /// sub-heading.
        /// </summary>
        void update_description()
        {
            m_difficulty_description.text = data_list[get_selection()].GetSubHeading();
        }

        /// <summary>
        /// Registered as a coroutine action, so a caller yielding on "OnInteract" waits until the
        /// list controller's Interact finishes.
        /// </summary>
        IEnumerator on_interact()
        {
            yield return m_list_controller.Interact();
        }

        #endregion

        #region Helper Functions

        MachExperienceListDataElement make_experience_card_data(string title, string body, Sprite track_logo, int payload)
        {
            MachExperienceListDataElement element = new MachExperienceListDataElement(title, body, track_logo);
            element.SetPayload(payload);

            return element;
        }

        void init_buttons()
        {
            data_list = new List<MachExperienceListDataElement>();
            data_list.Add(make_experience_card_data(CASUAL_TITLE, CASUAL_TEXT, m_casual_logo, 0));
            data_list.Add(make_experience_card_data(NORMAL_TITLE, NORMAL_TEXT, m_normal_logo, 1));
            data_list.Add(make_experience_card_data(HARD_TITLE, HARD_TEXT, m_hard_logo, 2));
            data_list.Add(make_experience_card_data(SKILLED_TITLE, SKILLED_TEXT, m_skilled_logo, 3));
            data_list.Add(make_experience_card_data(ADVANCED_TITLE, ADVANCED_TEXT, m_expert_logo, 4));

            // ReturnValue.NORMAL has the value 1, so data_list[1], the Normal card, starts
            // selected.
            string default_element = data_list[(int)Intro_DifficultySelectionReturn.ReturnValue.NORMAL].GetId();
            m_list_controller.Initialize(data_list, m_visual_els, default_element, m_anim_system);

            // Fills the description once at start, since no left or right move has happened yet to
            // set it.
            update_description();
        }

        #endregion

        #region AScreen Functions

        /// <summary>
        /// Only registers messages here. Card creation waits until the handler sends
        /// InitializeButtons.
        /// </summary>
        protected override void mach_init()
        {
            // Register the functions.
            m_msg_handler_registry.RegisterImmediateAction("InitializeButtons", init_buttons);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest("GetSelection", get_selection);
        }
        #endregion
    }

    public class Intro_DifficultySelectionReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            CASUAL,
            NORMAL,
            SKILLED,
            EXPERT,
            ADVANCED,
            EXIT
        }

        public ReturnValue selection;

        public Intro_DifficultySelectionReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Intro_DifficultySelectionHandler : AMachScreenHandler<Intro_DifficultySelectionReturn>
    {
        /// <summary>
        /// base.mach_init runs first. Then the screen is told to build its cards and show the
        /// starting description.
        /// </summary>
        protected override void mach_init()
        {
            // Default Behaviour is fine.
            base.mach_init();
            m_screen.DoImmediateAction("InitializeButtons");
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

                // Cancel is checked before accept. If both are pressed in one frame, the accept
                // branch runs afterwards and calls SetReturnValue again with its own value.
                if(m_input_state.CANCEL_BTN)
                {
                    Intro_DifficultySelectionReturn ret_val = new Intro_DifficultySelectionReturn(HandlerAction.HA_BACK_ALT);
                    ret_val.selection = Intro_DifficultySelectionReturn.ReturnValue.EXIT;

                    SetReturnValue(ret_val);

                    m_should_exit = true;
                }

                if (m_input_state.ACCEPT_BTN)
                {
                    Intro_DifficultySelectionReturn ret_val = new Intro_DifficultySelectionReturn(HandlerAction.HA_ACCEPT);
                    int selection = m_screen.GetValue<int>("GetSelection");
                    // Payloads map to enum members by position: 0 CASUAL, 1 NORMAL, 2 SKILLED, 3
                    // EXPERT, 4 ADVANCED. There is no default case, so any other value leaves
                    // selection at the field's default, CASUAL.
                    switch (selection)
                    {
                        case 0:
                            ret_val.selection = Intro_DifficultySelectionReturn.ReturnValue.CASUAL;
                            break;
                        case 1:
                            ret_val.selection = Intro_DifficultySelectionReturn.ReturnValue.NORMAL;
                            break;
                        case 2:
                            ret_val.selection = Intro_DifficultySelectionReturn.ReturnValue.SKILLED;
                            break;
                        case 3:
                            ret_val.selection = Intro_DifficultySelectionReturn.ReturnValue.EXPERT;
                            break;
                        case 4:
                            ret_val.selection = Intro_DifficultySelectionReturn.ReturnValue.ADVANCED;
                            break;
                    }

                    SetReturnValue(ret_val);
                    m_should_exit = true;
                }

                yield return null;
            }
        }

        public override Intro_DifficultySelectionReturn GetExitValue() { return new Intro_DifficultySelectionReturn(HandlerAction.HA_EXIT); }

        /// <summary>
        /// Unlike the season handler, the entering action is supplied by the caller.
        /// </summary>
        public Intro_DifficultySelectionHandler(HandlerAction action_to_enter) : base(typeof(Intro_DifficultySelection).ToString(), action_to_enter) { }
    }
}
