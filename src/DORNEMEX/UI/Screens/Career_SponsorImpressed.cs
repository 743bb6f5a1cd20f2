/*
 * Shows the end-of-showcase popup that lists the sponsors the player has won over. The handler
 * receives the recently earned sponsors and finds the first one among the league's sponsors to
 * work out a showcase number. It then sends "SetTitle" followed by "SetDisplay" to the screen. The
 * screen fills one card per sponsor, hides the remaining cards, writes a singular or plural
 * message, and cascades the cards in after a short wait when it transitions on. Accept or cancel
 * both close the popup with an accept result.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens
{
    namespace Popups
    {
        namespace Career_SponsorImpressed
        {
            public class Career_SponsorImpressed : MachUI.AMachScreen
            {
                [SerializeField]
                private TextMeshProUGUI m_title;

                [SerializeField]
                private TextMeshProUGUI m_description;

                [SerializeField]
                private TextMeshProUGUI m_showcase_display_label;

                /// <summary>
                /// Fixed pool of cards; at most this many sponsors can be shown, one per card in
                /// list order.
                /// </summary>
                [SerializeField]
                private GameObject[] m_sponsor_cards;

                /// <summary>
                /// Registers the two actions the handler sends from its own mach_init.
                /// </summary>
                protected override void mach_init()
                {
                    m_msg_handler_registry.RegisterImmediateAction<int>("SetTitle", set_title);
                    m_msg_handler_registry.RegisterImmediateAction<List<GameState.RecentlyEarnedSponsor>>("SetDisplay", set_display);
                }

                /// <summary>
                /// Waits for the base transition and then half a second more. It then plays
                /// "VisualTransitionOn" across every card in array order, hidden ones included,
                /// with no controller animation and 0.1 as the cascade timing value.
                /// </summary>
                protected override IEnumerator mach_transition_on()
                {
                    yield return base.mach_transition_on();

                    yield return new WaitForSeconds(0.5f);

                    List<Transform> cards = new List<Transform>();
                    for (int i = 0; i < m_sponsor_cards.Length; i++)
                    {
                        cards.Add(m_sponsor_cards[i].transform);
                    }

                    yield return MachUI.AnimationHelper.CascadeTransition(m_anim_system, cards, no_controller_animation, "VisualTransitionOn", 0.1f);
                }

                /// <summary>
                /// Empty controller animation for the cascade; it only yields one frame.
                /// </summary>
                private IEnumerator no_controller_animation()
                {
                    yield return null;
                }

                /// <summary>
                /// Writes fixed title and label texts; the showcase number passed in does not
                /// appear in them.
                /// </summary>
                private void set_title(int showcase_number)
                {
                    m_title.text = string.Format("Showcase Completed");
                    m_showcase_display_label.text = string.Format("Showcase");
                }

                private void set_display(List<GameState.RecentlyEarnedSponsor> sponsor_data_list)
                {
                    create_sponsor_tiles(sponsor_data_list);

                    string additional_line = "Your performance at the showcase has impressed ";
                    // One sponsor reads "a Sponsor", while more show the count, so 3 gives "3
                    // Sponsors". Either way the Accent style tag opens here and is closed by the
                    // next line.
                    additional_line += sponsor_data_list.Count == 1 ? "a <style=\"Accent\">Sponsor" : $"<style=\"Accent\">{sponsor_data_list.Count.ToString()} Sponsors";
                    additional_line += "</style>!\nThey have offered to support you next season.";

                    m_description.text = additional_line;
                }

                /// <summary>
                /// Card i is shown and filled from sponsor i when one exists and hidden otherwise,
                /// so with 2 sponsors and 4 cards, cards 0 and 1 show and cards 2 and 3 hide.
                /// Sponsors beyond the card count are not shown. GetComponentInChildren takes the
                /// first Image and the first text found in each card, the card object itself
                /// included, and a missing one is skipped.
                /// </summary>
                private void create_sponsor_tiles(List<GameState.RecentlyEarnedSponsor> display_list)
                {
                    for (int i = 0; i < m_sponsor_cards.Length; i++)
                    {
                        if (i < display_list.Count)
                        {
                            m_sponsor_cards[i].SetActive(true);

                            Image logo_image = m_sponsor_cards[i].GetComponentInChildren<Image>();
                            if(logo_image != null)
                            {
                                logo_image.sprite = display_list[i].sponsor.logo;
                            }

                            TextMeshProUGUI name_text = m_sponsor_cards[i].GetComponentInChildren<TextMeshProUGUI>();
                            if (name_text != null)
                            {
                                name_text.text = display_list[i].sponsor.name;
                            }
                        }
                        else
                        {
                            m_sponsor_cards[i].SetActive(false);
                        }
                    }
                }
            }

            /// <summary>
            /// Return that carries only the exit action.
            /// </summary>
            public class Career_SponsorImpressedReturn : MachUI.HandlerReturn
            {
                public Career_SponsorImpressedReturn(MachUI.HandlerAction action_to_exit) : base(action_to_exit)
                { }
            }

            public class Career_SponsorImpressedHandler : MachUI.AMachScreenHandler<Career_SponsorImpressedReturn>
            {
                /// <summary>
                /// Returned by override_as_popup, so the caller decides whether this screen is
                /// treated as a popup.
                /// </summary>
                private bool m_is_popup = false;
                private List<GameState.RecentlyEarnedSponsor> m_recent_sponsors = new List<GameState.RecentlyEarnedSponsor>();

                public Career_SponsorImpressedHandler(List<GameState.RecentlyEarnedSponsor> recentSponsors, bool isPopup, MachUI.HandlerAction action_to_enter) : base(typeof(Career_SponsorImpressed).ToString(), action_to_enter)
                {
                    m_recent_sponsors = recentSponsors;
                    m_is_popup = isPopup;
                }

                protected override bool? override_as_popup()
                {
                    return m_is_popup;
                }

                /// <summary>
                /// Finds the first recent sponsor's entry among all sponsors in the active league
                /// by id, then sends that entry's next showcase index plus one as the title number.
                /// For example, an index of 2 sends 3. The recent list must hold at least one
                /// sponsor, since entry 0 is read.
                /// </summary>
                protected override void mach_init()
                {
                    LeagueId activeLeague = LeagueManager.GetCurrentLeagueId();
                    List<GameState.SponsorStatusDisplay> sponsors = get_career_progress().GetAllSponsors(activeLeague);

                    int idx = sponsors.FindIndex(
                        ssd => ssd.sponsor.id == m_recent_sponsors[0].sponsor.id
                        );
                    int current = sponsors[idx].nextCurrentShowcaseIdx + 1;
                    m_screen.DoImmediateAction<int>("SetTitle", current);
                    m_screen.DoImmediateAction<List<GameState.RecentlyEarnedSponsor>>("SetDisplay", m_recent_sponsors);
                }

                protected override IEnumerator mach_update()
                {
                    bool exit = false;

                    while (!exit)
                    {
                        // Accept and cancel are handled the same way and both return HA_ACCEPT;
                        // the loop still yields once more after setting the result, then exits.
                        if(m_input_state.ACCEPT_BTN || m_input_state.CANCEL_BTN)
                        {
                            SetReturnValue(new Career_SponsorImpressedReturn(MachUI.HandlerAction.HA_ACCEPT));
                            exit = true;
                        }

                        yield return null;
                    }                        
                }

                protected override IEnumerator mach_transition_off()
                {
                    // Transition off never blocks for this screen.
                    m_should_block_on_transtion_off = false;
                    yield return base.mach_transition_off();
                }

                /// <summary>
                /// Reports HA_EXIT when the screen is left without a chosen result.
                /// </summary>
                public override Career_SponsorImpressedReturn GetExitValue()
                {
                    return new Career_SponsorImpressedReturn(MachUI.HandlerAction.HA_EXIT);
                }

                /// <summary>
                /// Reads career progress from the global game state proxy on each call.
                /// </summary>
                private GameState.ICareerProgress get_career_progress()
                {
                    return GameState.GSProxy.gameState.GetCareerProgress();
                }
            }
        }
    }
}
