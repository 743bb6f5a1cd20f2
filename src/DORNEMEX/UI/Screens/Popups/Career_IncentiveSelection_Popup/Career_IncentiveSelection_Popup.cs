/*
 * Presents three sponsor goal contracts as cards in a horizontal list, lets the handler move the
 * selection, and reports the chosen contract's IncentiveId. The handler first sends "SetSubtitle"
 * with the upcoming track names, which are also passed to the list controller. It then sends
 * "InitializeDisplay", which sets the logo and standings texts and builds the cards. Each card
 * carries its contract's IncentiveId as a payload, so "GetSelectedPayload" returns the id of
 * whichever card is selected. Left and right moves go straight to the list controller.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.GameState;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Popups.Career_IncentiveSelection_Popup
{
    public class Career_IncentiveSelection_Popup : AMachScreen
    {
        [SerializeField]
        private Image m_team_logo;

        [SerializeField]
        private TextMeshProUGUI m_subtitle;

        [SerializeField]
        private IncentiveContractSelectionHorizontalListController m_list_controller;

        /// <summary>
        /// Passed to the list controller at initialization together with the cards.
        /// </summary>
        [SerializeField]
        private GameObject[] m_visual_elements;

        [SerializeField]
        private TextMeshProUGUI m_current_place;

        [SerializeField]
        private TextMeshProUGUI m_higher_place_requirement;

        /// <summary>
        /// Hidden as a group when the offer cannot be upgraded.
        /// </summary>
        [SerializeField]
        private GameObject[] m_incentive_level_displays;

        private void select_left()
        {
            m_list_controller.SelectLeft();
        }

        private void select_right()
        {
            m_list_controller.SelectRight();
        }

        private IEnumerator on_interact()
        {
            yield return m_list_controller.Interact();
        }

        /// <summary>
        /// The race count comes from the list length. For three tracks the text reads "the next 3
        /// race" followed by PluralSuffix(3) and a colon. The text begins with the title bar alt
        /// colour from MachStyleSupplier.
        /// </summary>
        private void set_subtitle(List<string> tracks)
        {
            m_subtitle.text =
                MachStyleSupplier.titlebarAltTextColor +
                "Select which " +
                "<style=\"Accent\">Sponsor Goal</style>" +
                " contract you'd like for the next " + tracks.Count + " race" + StringUtil.PluralSuffix(tracks.Count) + ":";
            m_list_controller.SetTracks(tracks);
        }

        private IncentiveId get_selected_payload()
        {
            return m_list_controller.GetSelectedPayload<IncentiveId>();
        }

        private void init_display(IncentiveOfferDisplay incentive_offer)
        {
            m_team_logo.sprite = incentive_offer.teamLogo;
            // Standings positions are zero-based, so adding 1 gives the displayed place, and
            // position 0 shows as first. The upgrade position below is converted the same way.
            m_current_place.text = StringUtil.MakeOrdinalString(incentive_offer.currentStandingsPos + 1);

            // When an upgrade is possible, the next place to reach is shown. Otherwise the level
            // displays are hidden and m_higher_place_requirement is left untouched.
            if (incentive_offer.canUpgradePayout)
            {
                int higher_pos = incentive_offer.nextUpgradeStandingsPos + 1;
                m_higher_place_requirement.text = StringUtil.MakeOrdinalString(higher_pos);
            }
            else
            {
                foreach (var gameObject in m_incentive_level_displays)
                    gameObject.SetActive(false);
            }

            // Cards are built last, after the header texts.
            init_buttons(incentive_offer);
        }

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);

            m_msg_handler_registry.RegisterImmediateAction<IncentiveOfferDisplay>("InitializeDisplay", init_display);
            m_msg_handler_registry.RegisterImmediateAction<List<string>>("SetSubtitle", set_subtitle);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest<IncentiveId>("GetSelectedPayload", get_selected_payload);
        }

        protected override IEnumerator mach_transition_on()
        {
            // The base transition finishes before the list animates in.
            yield return base.mach_transition_on();
            yield return m_list_controller.TransitionOn();
        }

        private void init_buttons(IncentiveOfferDisplay incentive_offer)
        {
            // Cards are added in the fixed order easy, medium, hard, with positions 0, 1 and 2.
            // The post-increment gives 0 and then 1, and the last call uses 2 without
            // incrementing. The first card's id is passed as the starting selection, so the easy
            // contract is preselected.
            List<MachIncentiveListDataElement> incentive_cards = new List<MachIncentiveListDataElement>();
            int pos_count = 0;
            incentive_cards.Add(make_incentive_card_data(incentive_offer.easyIncentive, pos_count++));
            incentive_cards.Add(make_incentive_card_data(incentive_offer.mediumIncentive, pos_count++));
            incentive_cards.Add(make_incentive_card_data(incentive_offer.hardIncentive, pos_count));
            m_list_controller.Initialize(incentive_cards, m_visual_elements, incentive_cards[0].GetId(), m_anim_system);
        }

        private MachIncentiveListDataElement make_incentive_card_data(IncentiveDisplay ind, int pos)
        {
            int goals_length = ind.goals.Length;

            // The position maps to the label shown above the card. Any other value leaves it null.
            string top_title = null;
            if (pos == 0)
                top_title = "Easy";
            else if (pos == 1)
                top_title = "Normal";
            else if (pos == 2)
                top_title = "Challenging";

            // Only the first goal of each contract appears on its card, so goals must hold at
            // least one entry.
            string title = ind.numberOfRaces + " Race Incentive Contract";
            return make_incentive_card_data_helper(
                title,
                top_title,
                StringUtil.MakeCashString(ind.payout),
                ind.numberOfRaces + " Races",
                ind.goals[0].goalDescription,
                ind.numberOfRaces,
                ind.numberOfRacesCompleted,
                ind.goals[0].numberOfRaces,
                ind.goals[0].successes,
                ind.id);
        }

        private MachIncentiveListDataElement make_incentive_card_data_helper(
            string title,
            string top_title,
            string payout_text,
            string race_text,
            string goal_1_text,
            int race_task,
            int race_completed,
            int goal_1_tasks,
            int goal_1_completed,
            IncentiveId payload)
        {
            // The attached payload is what GetSelectedPayload later returns for this card.
            MachIncentiveListDataElement d = new MachIncentiveListDataElement(title, top_title, payout_text, race_text, goal_1_text, race_task, race_completed, goal_1_tasks, goal_1_completed);
            d.SetPayload(payload);
            return d;
        }
    }
}
