/*
 * Drives the career agent dialogue screen, which shows a portrait with a caption, a body of text
 * and a vertical popup menu of choices. A controlling handler reaches it only through the named
 * messages registered in mach_init, so those strings are the contract between the two. Text can be
 * set at once, or typed out over a timed sequence while a typing sound loops. The button list is
 * rebuilt from display parameters, after which the menu is moved, activated and asked for the
 * payload of the chosen button. All animations run as transitions through the inherited animation
 * system.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;

using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Career_Agent
{
    public class Career_Agent : AMachScreen
    {
        [SerializeField] private Image m_text_background_blur = null;
        [SerializeField] private TextMeshProUGUI m_text_body_text = null;
        [SerializeField] private PopupVerticalMenuController_N19 m_menu = null;
        [SerializeField] private Transform m_attach_point = null;
        [SerializeField] private PopupMenuButton m_visual_prefab = null;
        [SerializeField] private Image m_agent_photo = null;
        [SerializeField] private TextMeshProUGUI m_agent_title = null;
        [SerializeField] private Animator m_agent_text_animator = null;

        private Animator m_animator = null;

        /// <summary>
        /// Holds the last depiction applied; set_agent_expression compares against it, so a
        /// repeated request leaves the photo and caption untouched.
        /// </summary>
        private AgentDepiction m_agent_expression;

        private const string ANIM_TEXT_FADE_OFF = "TextFadeOff";
        private const string ANIM_TEXT_FADE_ON = "TextFadeOn";
        private const string ANIM_AGENT_FADE_OFF = "AgentFadeOff";
        private const string ANIM_AGENT_FADE_ON = "AgentFadeOn";
        private const string ANIM_BUTTONS_FADE_ON = "ButtonsTransitionOn";
        private const string ANIM_BUTTONS_FADE_OFF = "ButtonsTransitionOff";

        private const string AGENT_NAME = "Dale Brennan";
        private const string FRIEND_NAME = "Jamie Holloway";

        protected override void mach_init()
        {
            base.mach_init();

            // The handler matches these message names as strings, so renaming one here without
            // changing the caller breaks the link. Lambdas that return nothing are registered as
            // immediate actions, and those that return an IEnumerator are registered as actions
            // the caller can yield on. GetSelected is a request that hands back a value.
            m_msg_handler_registry.RegisterImmediateAction("SetTextMessage", (string text_message) => { set_text_body(text_message); });
            m_msg_handler_registry.RegisterAction("UpdateTextMessage", (string text_message) => { return present_text_body(text_message); });
            m_msg_handler_registry.RegisterImmediateAction("SetAgentExpression", (AgentDepiction agent_expression) => { set_agent_expression(agent_expression); });
            m_msg_handler_registry.RegisterImmediateAction("SetButtons", (List<ButtonDisplayParams> displayParam) => { set_buttons(displayParam); });
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", () => { select_down(); });
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", () => { select_up(); });
            m_msg_handler_registry.RegisterAction("OnInteract", () => { return on_interact(); });
            m_msg_handler_registry.RegisterImmediateAction("SetScreenDisplay", (bool is_full_screen) => { set_screen_display(is_full_screen); });
            m_msg_handler_registry.RegisterAction("ShowButtons", (bool show) => { return show_buttons(show); });
            m_msg_handler_registry.RegisterRequest("GetSelected", () => { return get_selected_payload(); });

            // The root Animator drives the button fade states in show_buttons; the text fades use
            // the separate m_agent_text_animator instead.
            m_animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Fades the body text out, replaces it while it is hidden, then fades it back in, all as
        /// one sequence so the swap is never visible.
        /// </summary>
        private IEnumerator update_text_body(string text_message)
        {
            List<IAnimatableSequenceBlock> updateAnim = new List<IAnimatableSequenceBlock>();

            DORNEMEXAnimator fadeOutAnim = new DORNEMEXAnimator(m_agent_text_animator, ANIM_TEXT_FADE_OFF);
            updateAnim.Add(new DORNEMEXAnimSequenceAnimator(fadeOutAnim, true));
            updateAnim.Add(new DORNEMEXAnimSequenceAction(() => { set_text_body(text_message); }));

            DORNEMEXAnimator fadeInAnim = new DORNEMEXAnimator(m_agent_text_animator, ANIM_TEXT_FADE_ON);
            updateAnim.Add(new DORNEMEXAnimSequenceAnimator(fadeInAnim, true));

            DORNEMEXAnimSequence updateSequence = new DORNEMEXAnimSequence(updateAnim);

            yield return m_anim_system.PlayTransition(updateSequence, true);
        }

        private void set_text_body(string text_message)
        {
            m_text_body_text.text = text_message;
        }

        private IEnumerator present_text_body(string text_message)
        {
            float sequence_time = 0.75f;
            // The text is revealed two characters at a time. A 10-character message gives 5 blocks
            // and time_per_block 2, so the loop shows prefixes of 0, 2, 4, 6 and 8 characters and
            // waits 0.75 / 5 = 0.15 s after each. An odd length such as 7 gives 3.5 blocks, so i
            // runs from 0 to 3 (prefixes 0, 2, 4 and 6) and each wait is 0.75 / 3.5, about 0.21 s.
            // An empty message runs no blocks at all.
            float number_of_blocks = text_message.Length / 2.0f;
            float time_per_block = text_message.Length / number_of_blocks;

            List<IAnimatableSequenceBlock> updateTextAnim = new List<IAnimatableSequenceBlock>();

            updateTextAnim.Add(new DORNEMEXAnimSequenceAction(() => { DORNEMEXAudio.PlayUILoop(UILoop.Typing); }));

            for (int i = 0; i < number_of_blocks; ++i)
            {
                // str_idx is declared inside the loop, so each lambda captures its own index
                // rather than the final value of the loop.
                int str_idx = Mathf.CeilToInt(i * time_per_block);
                updateTextAnim.Add(new DORNEMEXAnimSequenceAction(() => { m_text_body_text.text = text_message.Substring(0, str_idx); }));
                updateTextAnim.Add(new DORNEMEXAnimSequenceWait(sequence_time / number_of_blocks));
            }

            // The loop never shows the last characters, so once the typing sound stops, the full
            // message is assigned.
            updateTextAnim.Add(new DORNEMEXAnimSequenceAction(() => { DORNEMEXAudio.StopUILoop(UILoop.Typing); }));
            updateTextAnim.Add(new DORNEMEXAnimSequenceAction(() => { m_text_body_text.text = text_message; }));

            DORNEMEXAnimSequence updateSequence = new DORNEMEXAnimSequence(updateTextAnim);

            yield return m_anim_system.PlayTransition(updateSequence, true);
        }

        private void set_agent_expression(AgentDepiction agent_expression)
        {
            // Only a change of depiction touches the UI. Values other than AGENT and FRIEND fall
            // through the switch but are still recorded.
            if (agent_expression != m_agent_expression)
            {
                switch (agent_expression)
                {
                    case AgentDepiction.AGENT:
                        m_agent_photo.sprite = MachStyleSupplier.agentPic;
                        // The name goes on the first line, followed by a subtitle that TextMeshPro
                        // rich-text tags render partly transparent at size 24.
                        string agentHTML = AGENT_NAME + "\n" + "<alpha=#88>" + "<size=24>" + "YOUR AGENT" + "</size>";
                        m_agent_title.text = agentHTML;
                        break;
                    case AgentDepiction.FRIEND:
                        m_agent_photo.sprite = MachStyleSupplier.friendPic;
                        string friendHTML = FRIEND_NAME + "\n" + "<alpha=#88>" + "<size=24>" + "YOUR FRIEND" + "</size>";
                        m_agent_title.text = friendHTML;
                        break;
                }

                m_agent_expression = agent_expression;
            }
        }

        private void set_screen_display(bool is_full_screen)
        {
            // The blurred backdrop is shown only in full-screen mode.
            m_text_background_blur.enabled = is_full_screen;
        }

        private IEnumerator show_buttons(bool show)
        {
            DORNEMEXAnimator animation = new DORNEMEXAnimator(m_animator, show ? ANIM_BUTTONS_FADE_ON : ANIM_BUTTONS_FADE_OFF);
            yield return m_anim_system.PlayTransition(animation, true);
        }

        private void select_up()
        {
            m_menu.SelectUp();
        }

        private void select_down()
        {
            m_menu.SelectDown();
        }

        private IEnumerator on_interact()
        {
            // Waits for the menu's own interaction to finish before the caller's DoAction
            // completes.
            yield return m_menu.Interact();
            yield break;
        }

        private Career_AgentReturn.ReturnValue get_selected_payload()
        {
            return m_menu.GetSelectedPayload<Career_AgentReturn.ReturnValue>();
        }

        private void set_buttons(List<ButtonDisplayParams> displayParam)
        {
            // An empty list hides the menu instead of initialising it.
            if (displayParam.Count > 0)
            {
                var buttons = new List<PopupMenuButton>();
                var data_elements = new List<PopupMenuDataElement_N19>();

                for (int i = 0; i < displayParam.Count; i++)
                {
                    // Entries with show false are skipped, so buttons and data elements stay
                    // paired one-to-one by index.
                    if (displayParam[i].show)
                    {
                        buttons.Add(instantiate_vertical_button());
                        data_elements.Add(make_data_element(displayParam[i].returnValue, displayParam[i].buttonTitle));
                    }
                }

                // The first shown entry becomes the default selection.
                string default_id = data_elements[0].GetId();
                m_menu.Initialize(data_elements, buttons, default_id, m_anim_system);
            }
            else
            {
                m_menu.gameObject.SetActive(false);
            }
        }

        private PopupMenuButton instantiate_vertical_button()
        {
            // Each button is a new prefab instance parented under m_attach_point. SetParent keeps
            // the world position by default, so local position and scale are reset afterwards.
            PopupMenuButton button = Object.Instantiate(m_visual_prefab);
            button.transform.SetParent(m_attach_point);
            button.transform.localPosition = Vector3.zero;
            button.transform.localScale = Vector3.one;

            return button;
        }

        private PopupMenuDataElement_N19 make_data_element(Career_AgentReturn.ReturnValue payload, string button_text)
        {
            // The return value travels as the element's payload and is read back by
            // get_selected_payload.
            var element = new PopupMenuDataElement_N19(button_text);
            element.SetPayload(payload);
            return element;
        }

    }
}
