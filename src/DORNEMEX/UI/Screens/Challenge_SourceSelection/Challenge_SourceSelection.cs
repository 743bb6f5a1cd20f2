/*
 * Builds the horizontal list for choosing a challenge source, with one card per scenario pack
 * padded out with store cards, and exposes it to a screen handler through named messages.
 * init_season_schedule runs in mach_init before any message is registered, so the list is ready
 * when the handler first sends SelectLeft, SelectRight or OnInteract, or requests
 * GetSelectedPayload. Each card carries an EventOrShop payload that the handler reads back to tell
 * a pack card from a store card.
 */
using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Elements;

namespace DORNEMEX.UI.Screens.Challenge_SourceSelection
{
    public class Challenge_SourceSelection : AMachScreen
    {
        /// <summary>
        /// Visual elements handed to the list controller on Initialize; the screen itself does
        /// nothing else with them.
        /// </summary>
        [SerializeField] private GameObject [] m_visual_els;
        [SerializeField] MachChallengeSourceSelectionHorizontalListController m_source_list;

        /// <summary>
        /// Payload attached to every card: a pack card holds its scenario pack with is_store false,
        /// and a store card holds a null pack with is_store true.
        /// </summary>
        public class EventOrShop {
            public IScenarioPack scenario_pack;
            public bool is_store;
        }

        //Class Methods: User Input
        private void select_left() {
            m_source_list.SelectLeft();
        }
        private void select_right() {
            m_source_list.SelectRight();
        }
        

        /// <summary>
        /// Pack card: the false flag and the completed/total counts go straight into the element,
        /// and the payload is attached afterwards so the handler can recover it from the selected
        /// card.
        /// </summary>
        private ChallengeSourceDataElement make_challenge_card_data(string title, Sprite track_logo, EventOrShop payload
            , int completed, int total) {
            var cldc = new ChallengeSourceDataElement(title, track_logo, false, completed, total);
            cldc.SetPayload(payload);
            return cldc;
        }

        private ChallengeSourceDataElement make_store_card_data() {
            var payload = new EventOrShop();
            payload.scenario_pack = null;
            payload.is_store = true;
            // Store card: an empty title, no logo and -1 for both counts mean it has no progress
            // to show.
            var csde = new ChallengeSourceDataElement("", null, true, -1, -1, true, false, true);
            csde.SetPayload(payload);
            return csde;
        }

        private void init_season_schedule() {
            var data_list = new List<ChallengeSourceDataElement>();

            for(int i = 0; i < ScenarioWarehouse.GetNumScenarioPacks(); ++i) {
                var sp = ScenarioWarehouse.GetScenarioPack(i);
                var pl = new EventOrShop();
                pl.scenario_pack = sp;
                pl.is_store = false;
                int completed = 0;
                int total = 0;
                // For each pack, total counts the unlocked scenarios, while completed counts the
                // scenarios the scenario manager reports complete for this pack id. Both branches
                // walk every scenario index from 0.
                if (sp.scenarioSet != ScenarioSet.Standard) {
                    for (int k = 0; k < sp.GetNumberOfScenarios(); ++k) {
                        if (sp.IsScenarioUnlocked(k))
                            total++;

                        if (GSProxy.gameState.GetScenarioManager().IsScenarioCompleted(sp.id, k))
                            completed++;
                    }
                }
                else {
                    total = 0;
                    for (int k = 0; k < sp.GetNumberOfScenarios(); ++k) {
                        if (sp.IsScenarioUnlocked(k))
                            total++;

                        if (GSProxy.gameState.GetScenarioManager().IsScenarioCompleted(sp.id, k))
                            completed++;
                    }
                }

                data_list.Add(make_challenge_card_data(sp.packName, sp.packIcon, pl, completed, total));
            }
            // When there are fewer packs than visible slots, store cards fill the rest. For
            // example, 3 packs and a visible size of 5 add 2 store cards. When the packs already
            // fill the view, no store card is added.
            if (data_list.Count < m_source_list.GetVisibleListSize()) {
                int missing_store_cards = m_source_list.GetVisibleListSize() - data_list.Count;
                for (int i = 0; i < missing_store_cards; ++i) {
                    data_list.Add(make_store_card_data());
                }
            }

            // The first card, which is a pack if any exist, is the default selection. Indexing [0]
            // needs at least one card, and the padding supplies one whenever the visible size is
            // positive.
            var default_id = data_list[0].GetId();
            m_source_list.Initialize(data_list, m_visual_els, default_id, m_anim_system);
        }

        private EventOrShop get_selected_payload() {
            return m_source_list.GetSelectedPayload<EventOrShop>();
        }
        protected override void mach_init() {
            init_season_schedule();
            // These message names are the contract with the handler; renaming one here without
            // changing the caller leaves that input unhandled.
            m_msg_handler_registry.RegisterAction("OnInteract", m_source_list.Interact);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterRequest<EventOrShop>("GetSelectedPayload", get_selected_payload);
        }

        protected override IEnumerator mach_transition_on()
        {
            yield return m_source_list.TransitionOn();
        }
        protected override IEnumerator mach_transition_off()
        {
            yield return m_source_list.TransitionOff();
        }
    }
}
