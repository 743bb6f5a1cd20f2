/*
 * Shows one card per championship save slot and lets a handler drive it through named messages.
 * Each card is either an in-progress season with its standings or an empty '+ Start New' slot. The
 * slot count comes from championshipDefaultSeasonSlotList, and each card's payload is its slot
 * index, which the handler reads back with GetSelectedPayload to look up or delete that slot. The
 * accept prompt and the delete prompt both follow the selected slot's in-progress state: the
 * screen relabels accept itself after every move, while the handler toggles the delete prompt
 * through ShowDeleteButton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Attach;

namespace DORNEMEX.UI.Screens.Championship_ChampionshipSelection
{
    public class Championship_ChampionshipSelection : AMachScreen
    {
        //Class Fields
        [SerializeField] private ChampionshipHorizontalListController m_list_controller;
        /// <summary>
        /// This prompt is meant only for slots with a season in progress; its visibility is set by
        /// the handler through ShowDeleteButton, not by this screen.
        /// </summary>
        [SerializeField] private ButtonPrompt m_delete_button;
        [SerializeField] private ButtonPrompt m_accept_button;
        /// <summary>
        /// Template cloned once per slot before the list controller is initialized.
        /// </summary>
        [SerializeField] private GameObject m_button_to_dupe;

        //Class Methods: User Input
        private void update_A_button()
        {
            var cs = GSProxy.gameState.GetChampionship();
            // Relabels accept from the selected slot: an in-progress slot reads 'Continue Season'
            // and an empty one reads 'Start New Season'.
            m_accept_button.SetButtonPromptText(cs.ChampionshipIsInProgress(get_selected_payload()) ? "Continue Season" : "Start New Season");
        }
 
        private void select_left()
        {
            m_list_controller.SelectLeft();
            update_A_button();
        }
        private void select_right()
        {
            m_list_controller.SelectRight();
            update_A_button();
        }
        private IEnumerator on_interact()
        {
            yield return m_list_controller.Interact();
        }
        private IEnumerator reset_button(int season_slot_idx)
        {
            // Rebuilds the slot's card from the current championship state under the same slot
            // index, so after a deletion the card reverts to the empty '+ Start New' form.
            ChampionshipListDataElement cslde = make_season_data_element(season_slot_idx);
            m_list_controller.UpdateDataElement(cslde.GetId(), cslde);
            yield break;
        }
        private int get_selected_payload()
        {
            return m_list_controller.GetSelectedPayload<int>();
        }
        private IEnumerator show_delete_button(bool is_visible)
        {
            m_delete_button.gameObject.SetActive(is_visible);
            yield break;
        }

        private ChampionshipListDataElement make_data_element(string title, string series_name, int place, int race_count,
            int race_total, int points, Sprite logo, int payload) {
            // The slot index is passed to the element both as a string and as the int payload.
            var cldc = new ChampionshipListDataElement(title, series_name, false, place,
                race_count, race_total, points, logo, payload.ToString());
            cldc.SetPayload(payload);
            return cldc;
        }

        private ChampionshipListDataElement make_season_data_element(int season_slot_idx) {
            var championship = GSProxy.gameState.GetChampionship();
            ChampionshipPeekStats stats = championship.PeekAtChampionshipStats(season_slot_idx);
            ISeasonInfo cs_pss = stats.seasonInfo;
            // Only in-progress slots carry standings and a league logo; empty slots get zeros and
            // a null logo.
            if (championship.ChampionshipIsInProgress(season_slot_idx)) {

                ILeagueInfo cs_li = LeagueManager.Instance.GetLeagueInfo(cs_pss.leagueType);
                // The stored place is 0-based, so a currentPlace of 0 is shown as 1.
                return make_data_element(cs_pss.seasonName, cs_li.shortName
                                                , stats.currentPlace + 1                    //We're 0-indexed
                                                , stats.currentEvent                        //We don't count the specific event the player is at.
                                                , stats.eventCount
                                                , stats.currentPoints                       //Points
                                                , cs_li.logo
                                                , season_slot_idx);
            }
            return make_data_element("+ Start New", "Empty"           //Title and series
                                            , 0, 0, 0, 0, null          //All 0s.
                                            , season_slot_idx);
        }

        private List<ChampionshipListDataElement> create_data_list() {
            var data_list = new List<ChampionshipListDataElement>();
            for (int i = 0; i < GSProxy.gameState.GetGameDataProvider().championshipDefaultSeasonSlotList.Count; ++i) {
                data_list.Add(make_season_data_element(i));
            }
            return data_list;
        }

        //Class Methods: Initialization
        private void initialize_list_controller()
        {
            var data_list = create_data_list();
            string default_id = data_list[0].GetId();
            for (int i = 0; i < data_list.Count; ++i)
            {
                // One button instance is made per data element and added before Initialize, so the
                // controller has a button for every card.
                GameObject new_button = Instantiate(m_button_to_dupe);
                m_list_controller.AddButton(new_button);
            }
            m_list_controller.Initialize(data_list, default_id, m_anim_system);
            // Called once here so the accept label matches the default slot before any input
            // arrives.
            update_A_button();
        }

        protected override void mach_init()
        {
            initialize_list_controller();
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterAction<int>("ResetButton", reset_button);
            m_msg_handler_registry.RegisterAction<bool>("ShowDeleteButton", show_delete_button);
            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);
            m_msg_handler_registry.RegisterRequest<int>("GetSelectedPayload", get_selected_payload);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_list_controller.TransitionOn();
        }
        protected override IEnumerator mach_transition_off()
        {
            yield return m_list_controller.TransitionOff();
        }
    }
}
