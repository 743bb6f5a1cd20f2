/*
 * Runs a dialogue with the career agent: it shows one message at a time above a row of buttons and
 * turns the player's choice into a Career_AgentReturn for the caller. The message comes either
 * from a supplied tweet, shown as is with a single Continue button, or from m_agent_state, which
 * picks the text and sets up the buttons. Two states start short multi-page sequences, the league
 * introduction and the first hot seat explanation; these pages advance in place on accept and
 * cannot be left with cancel. Every other state ends on the first accept or cancel. Expression,
 * layout and text all reach the Career_Agent screen through named actions.
 */
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Screens.Career_Agent
{
    public class Career_AgentHandler : AMachScreenHandler<Career_AgentReturn>
    {
        /// <summary>
        /// Chooses the message to show. LEAGUE_CALL_TO_ACTION and FIRST_HOT_SEAT_FINISH start
        /// sequences that step on to their _2 and _3 values; TWEET and NONE have no text of their
        /// own and produce an empty message.
        /// </summary>
        public enum AgentState
        {
            LEAGUE_CALL_TO_ACTION,
            LEAGUE_CALL_TO_ACTION_2,
            FIRST_HOT_SEAT_FINISH,
            FIRST_HOT_SEAT_FINISH_2,
            FIRST_HOT_SEAT_FINISH_3,
            HOT_SEAT_COMPLETE,
            TWEET,
            GARAGE_SETUP_ENABLED,
            POST_SEASON_END,
            POST_SEASON_END_2,
            END_OF_SEASON,
            END_OF_SEASON_GOOD,
            END_OF_SEASON_BAD,
            SPECIAL_CONTRACT,
            NONE
        }

        private AgentState m_agent_state = AgentState.NONE;
        /// <summary>
        /// When non-null, the tweet's message and persona take the place of the state's text and
        /// the default agent expression.
        /// </summary>
        private AgentDisplayInfo m_agent_tweet_info;

        private LeagueId m_league;
        private string m_team_name;
        private bool m_is_popup;

        private const string AGENT_NAME = "Jason";


        /// <summary>
        /// is_popup makes the screen report itself as a popup and turns off the screen display set
        /// in mach_init.
        /// </summary>
        public Career_AgentHandler(HandlerAction action_to_enter, Career_AgentParams agent_params, bool is_popup = false)
            : base(typeof(Career_Agent).ToString(), action_to_enter)
        {
            m_is_popup = is_popup;
            m_agent_state = agent_params.agentState;
            m_agent_tweet_info = agent_params.tweet;
            m_league = agent_params.league;
            m_team_name = agent_params.team_name;
        }

        protected override bool? override_as_popup()
        {
            return m_is_popup;
        }
        
        protected override void mach_init()
        {
            base.mach_init();

            // The message starts empty and is filled in after the transition; without a tweet, the
            // default agent depiction is used.
            m_screen.DoImmediateAction("SetTextMessage", "");
            m_screen.DoImmediateAction("SetAgentExpression", determine_expression_by_state(m_agent_tweet_info == null ? AgentPersona.AGENT : m_agent_tweet_info.agentPersona));
            m_screen.DoImmediateAction("SetScreenDisplay", !m_is_popup);
        }

        protected override IEnumerator mach_transition_on()
        {
            string body_text;

            // The text is chosen before the base transition, so its side effects on the buttons
            // and on m_trans_off_waits_for_next_screen apply before the screen transitions on. The
            // text itself is pushed only once the transition has finished, and the buttons follow
            // it.
            if (m_agent_tweet_info != null)
            {
                body_text = m_agent_tweet_info.message;
                set_basic_continue_option();
            }
            else
            {
                body_text = determine_display_based_on_state(m_agent_state);
            }
            yield return base.mach_transition_on();

            yield return m_screen.DoAction("UpdateTextMessage", body_text);
            yield return m_screen.DoAction("ShowButtons", true);
        }

        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                if (m_input_state.ACCEPT_BTN)
                {
                    // In the step-through states, each accept stores FORWARD, plays the action
                    // sound, runs OnInteract and swaps the text, while the loop continues.
                    // LEAGUE_CALL_TO_ACTION steps only for an intro league; otherwise its accept
                    // ends the dialogue with the selected button's value.
                    if (m_agent_state == AgentState.LEAGUE_CALL_TO_ACTION)
                    {
                        if (is_intro_league(m_league))
                        {
                            set_return_value(Career_AgentReturn.ReturnValue.FORWARD);
                            AudioSystem.DORNEMEXAudio.PlayUISound(AudioSystem.UISound.Action);
                            yield return m_screen.DoAction("OnInteract");
                            m_agent_state = AgentState.LEAGUE_CALL_TO_ACTION_2;
                            yield return refresh_text(determine_display_based_on_state(m_agent_state));
                        }
                        else
                        {
                            should_exit = set_return_value(m_screen.GetValue<Career_AgentReturn.ReturnValue>("GetSelected"));
                        }
                    }
                    else if (m_agent_state == AgentState.FIRST_HOT_SEAT_FINISH)
                    {
                        // In the first hot seat explanation, FINISH goes to FINISH_2 and FINISH_2
                        // goes to FINISH_3; FINISH_3 falls to the final else, where accept ends
                        // the dialogue.
                        set_return_value(Career_AgentReturn.ReturnValue.FORWARD);
                        AudioSystem.DORNEMEXAudio.PlayUISound(AudioSystem.UISound.Action);
                        yield return m_screen.DoAction("OnInteract");
                        m_agent_state = AgentState.FIRST_HOT_SEAT_FINISH_2;
                        yield return refresh_text(determine_display_based_on_state(m_agent_state));
                    }
                    else if (m_agent_state == AgentState.FIRST_HOT_SEAT_FINISH_2)
                    {
                        set_return_value(Career_AgentReturn.ReturnValue.FORWARD);
                        AudioSystem.DORNEMEXAudio.PlayUISound(AudioSystem.UISound.Action);
                        yield return m_screen.DoAction("OnInteract");
                        m_agent_state = AgentState.FIRST_HOT_SEAT_FINISH_3;
                        yield return refresh_text(determine_display_based_on_state(m_agent_state));
                    }
                    else if (m_agent_state == AgentState.LEAGUE_CALL_TO_ACTION_2)
                    {
                        // On the second introduction page, the buttons set for the first page are
                        // still shown, and the transition off stops waiting for the next screen
                        // before this exit.
                        m_trans_off_waits_for_next_screen = false;
                        should_exit = set_return_value(m_screen.GetValue<Career_AgentReturn.ReturnValue>("GetSelected"));
                    }
                    else
                    {
                        should_exit = set_return_value(m_screen.GetValue<Career_AgentReturn.ReturnValue>("GetSelected"));
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    // Cancel stores BACK and normally exits, but the five sequence states undo the
                    // exit, so cancel cannot leave them; the BACK value stays stored until a later
                    // accept replaces it.
                    should_exit = set_return_value(Career_AgentReturn.ReturnValue.BACK);

                    switch (m_agent_state)
                    {
                        case AgentState.LEAGUE_CALL_TO_ACTION:
                        case AgentState.LEAGUE_CALL_TO_ACTION_2:
                        case AgentState.FIRST_HOT_SEAT_FINISH:
                        case AgentState.FIRST_HOT_SEAT_FINISH_2:
                        case AgentState.FIRST_HOT_SEAT_FINISH_3:
                            should_exit = false;
                            break;
                    }
                }
                else if (m_input_state.UP)
                {
                    m_screen.DoImmediateAction("SelectUp");
                }
                else if (m_input_state.DOWN)
                {
                    m_screen.DoImmediateAction("SelectDown");
                }

                yield return null;
            }
        }

        public override Career_AgentReturn GetExitValue()
        {
            return new Career_AgentReturn(HandlerAction.HA_EXIT);
        }

        /// <summary>
        /// Hides the buttons while the text changes and shows them again once the new text is in
        /// place; each step waits for its screen action to finish.
        /// </summary>
        private IEnumerator refresh_text(string text)
        {
            yield return m_screen.DoAction("ShowButtons", false);
            yield return m_screen.DoAction("UpdateTextMessage", text);
            yield return m_screen.DoAction("ShowButtons", true);
        }

        /// <summary>
        /// Translates a selection into the handler action the caller sees: BACK gives HA_BACK,
        /// FORWARD and UNAFFORDABLE give HA_ACCEPT, and TEAM_PICKS gives HA_OPTION. Any other value
        /// keeps HA_BACK, with returnValue left as the Career_AgentReturn constructor set it. It
        /// always returns true, and mach_update uses that result as its exit flag where it assigns
        /// it.
        /// </summary>
        private bool set_return_value(Career_AgentReturn.ReturnValue return_value)
        {
            Career_AgentReturn value = new Career_AgentReturn(HandlerAction.HA_BACK);
            switch (return_value)
            {
                case Career_AgentReturn.ReturnValue.BACK:
                    value.returnValue = Career_AgentReturn.ReturnValue.BACK;
                    break;

                case Career_AgentReturn.ReturnValue.FORWARD:
                    value = new Career_AgentReturn(HandlerAction.HA_ACCEPT);
                    value.returnValue = Career_AgentReturn.ReturnValue.FORWARD;
                    break;

                case Career_AgentReturn.ReturnValue.UNAFFORDABLE:
                    value = new Career_AgentReturn(HandlerAction.HA_ACCEPT);
                    value.returnValue = Career_AgentReturn.ReturnValue.UNAFFORDABLE;
                    break;
                case Career_AgentReturn.ReturnValue.TEAM_PICKS:
                    value = new Career_AgentReturn(HandlerAction.HA_OPTION);
                    value.returnValue = Career_AgentReturn.ReturnValue.TEAM_PICKS;
                    break;
            }
            SetReturnValue(value);
            return true;
        }

        /// <summary>
        /// Returns the message for a state and, for most states, replaces the buttons with a single
        /// Continue. The intro greeting and the second-page text depend on career company queries
        /// made at call time. The end-of-season and post-season states also stop the transition off
        /// from waiting for the next screen. Unlisted states (TWEET, NONE) return an empty string
        /// and leave the buttons as they were.
        /// </summary>
        private string determine_display_based_on_state(AgentState state)
        {
            switch (state)
            {
                case AgentState.LEAGUE_CALL_TO_ACTION:
                    set_basic_continue_option();
                    if (is_intro_league(m_league))
                    {
                        // For example, for an intro league whose shortName is "Pro", the greeting
                        // names "Pro" and then introduces AGENT_NAME.
                        return "Hi there! I heard you want a shot in the " + DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(m_league).shortName + ". My name is " + AGENT_NAME
                         + " and I represent great racers like yourself.";
                    }
                    else
                    {
                        return "You know the drill: drive fast, but don't forget to have fun out there.";
                    }

                // There is no button setup here, so this page reuses the Continue button set for
                // the first page.
                case AgentState.LEAGUE_CALL_TO_ACTION_2:
                    if (get_career_company().ShouldTakeIntroPath())
                    {
                        return "One of the teams I represent wants to give you an opportunity to prove" + "\nyourself. Are you in?";
                    }
                    else
                    {
                        return "Before we get started, I need to ask you a few questions to make sure we get" + "\neverything just right.";
                    }

                case AgentState.FIRST_HOT_SEAT_FINISH:
                    set_basic_continue_option();
                    return "I hope you had fun! What you just did is called a Hot Seat.";

                case AgentState.FIRST_HOT_SEAT_FINISH_2:
                    return "A Hot Seat is when a team has a need for a driver in an upcoming race.";

                case AgentState.FIRST_HOT_SEAT_FINISH_3:
                    return "I'll contact you when another opening comes along.";

                case AgentState.HOT_SEAT_COMPLETE:
                    set_basic_continue_option();
                    return "Congratulations on successfully completing that hot seat! You made a strong impression with the team. I'll see if they're interested in hiring you next season.";

                case AgentState.GARAGE_SETUP_ENABLED:
                    set_basic_continue_option();
                    return "Good news!" + "\nYou can now adjust your set-ups at the track! Try to get a feel for whether you like a loose or a tight car.";
                
                case AgentState.POST_SEASON_END:
                    set_basic_continue_option();
                    m_trans_off_waits_for_next_screen = false;
                    return "Great! I'll get everything set up and let you know when it's all in place.";

                case AgentState.POST_SEASON_END_2:
                    set_basic_continue_option();
                    m_trans_off_waits_for_next_screen = false;
                    return "We're good to go. I think we have the makings of a great season.";

                case AgentState.END_OF_SEASON:
                    set_basic_continue_option();
                    m_trans_off_waits_for_next_screen = false;
                    return "I know the season just ended, but it's never too early to start planning for next year.";

                case AgentState.END_OF_SEASON_GOOD:
                    set_basic_continue_option();
                    m_trans_off_waits_for_next_screen = false;
                    return "What a great season! You were phenomenal out there! Let's see if we can't recreate that for next year.";

                case AgentState.END_OF_SEASON_BAD:
                    set_basic_continue_option();
                    m_trans_off_waits_for_next_screen = false;
                    return "That was a tough season. Let's try to do better next year!";

                // m_team_name comes straight from the constructor parameters; a null name
                // concatenates as empty text.
                case AgentState.SPECIAL_CONTRACT:
                    set_basic_continue_option();
                    return "Great news! Your hard work and recent success is paying off. " + m_team_name + " is asking you to join their team!";
            }
            return "";
        }

        /// <summary>
        /// Maps the persona delivering a message to the picture shown; any persona other than AGENT
        /// or FRIEND falls back to the agent picture.
        /// </summary>
        private AgentDepiction determine_expression_by_state(AgentPersona state)
        {
            switch (state)
            {
                case AgentPersona.AGENT: return AgentDepiction.AGENT;
                case AgentPersona.FRIEND: return AgentDepiction.FRIEND;
                default: return AgentDepiction.AGENT;
            }
        }

        /// <summary>
        /// Replaces the whole button row with one Continue button, labeled with the accept
        /// control's tag, that returns FORWARD when selected.
        /// </summary>
        private void set_basic_continue_option()
        {
            List<ButtonDisplayParams> button_display_params = new List<ButtonDisplayParams>();
            button_display_params.Add(new ButtonDisplayParams(MachStyleSupplier.GetButtonTag(DORNEMEX.Input.GameDigitalControlType.UI_ACCEPT) + " Continue", Career_AgentReturn.ReturnValue.FORWARD));
            m_screen.DoImmediateAction("SetButtons", button_display_params);
        }

        private bool is_intro_league(LeagueId league)
        {
            return get_career_company().IsIntroLeague(league);
        }

        private GameState.ICareerProgress get_career_progress() { return GameState.GSProxy.gameState.GetCareerProgress(); }
        private GameState.ICareerCompany get_career_company() { return GameState.GSProxy.gameState.GetCareerCompany(); }
        private string get_league_name() { return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(m_league).fullName; }
    }
}
