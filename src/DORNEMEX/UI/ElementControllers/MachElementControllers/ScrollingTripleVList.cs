/*
 * Keeps one large and two small picker menus on the same selection and animates their rows sliding
 * into place. Init builds two eased scroll sequences that share scroll_list_anim, measures one
 * item's step, and clones one template row per selection into each attach point. Show initialises
 * all three pickers. SelectUp and SelectDown move all three, and they play a sequence only when
 * the large picker's ID actually changed. Init must run first.
 */
using DORNEMEX.UI.Elements.MachElements;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class ScrollingTripleVList : MonoBehaviour
    {
        /// <summary>
        /// All three move together; only the large picker is asked for the selected ID and element
        /// count.
        /// </summary>
        [SerializeField] private BasicScrollingPickerVerticalMenuController     m_large_picker_controller;
        [SerializeField] private BasicScrollingPickerVerticalMenuController     m_small_above_picker_controller;
        [SerializeField] private BasicScrollingPickerVerticalMenuController     m_small_below_picker_controller;

        /// <summary>
        /// Cloned once per selection in Init; their sizeDelta heights also set the scroll step.
        /// </summary>
        [SerializeField] private GameObject                                     m_large_slot_to_dupe;
        [SerializeField] private GameObject                                     m_small_slot_to_dupe;

        /// <summary>
        /// Receive the clones; the large and small-above points need a VerticalLayoutGroup because
        /// Init reads its spacing.
        /// </summary>
        [SerializeField] private GameObject                                     m_large_attach_point;
        [SerializeField] private GameObject                                     m_small_above_attach_point;
        [SerializeField] private GameObject                                     m_small_below_attach_point;

        /// <summary>
        /// scroll_list_anim writes only anchoredPosition.y of these and keeps x.
        /// </summary>
        [SerializeField] private RectTransform[]                                m_small_scroll_lists;
        [SerializeField] private RectTransform[]                                m_large_scroll_lists;

        /// <summary>
        /// Signed start offsets for the current sequence, set by SelectUp or SelectDown just before
        /// playing.
        /// </summary>
        private float    small_scroll_amount = 0.0f;
        private float    large_scroll_amount = 0.0f;
        /// <summary>
        /// One item's step, slot height plus layout spacing, computed in Init; these are not
        /// constants despite the casing.
        /// </summary>
        private float SMALL_LIST_SCROLL_AMT = 0.0f;
        private float BIG_LIST_SCROLL_AMT   = 0.0f;

        /// <summary>
        /// Both durations are equal, so a full-list scroll covers its larger distance in the same
        /// 0.125 seconds.
        /// </summary>
        private const float ONE_ITEM_TIME_TO_SCROLL = 0.125f;
        private const float FULL_LIST_TIME_TO_SCROLL = 0.125f;
        private const bool NOT_SKIPPABLE = false;
        private const bool NOT_LOOPING = false;

        private DORNEMEXAnimationSystem                                              m_anim_system = null;
        private DORNEMEXAnimSequence                                                 one_item_scroll_anim = null;
        private DORNEMEXAnimSequence                                                 full_list_scroll_anim = null;
        /// <summary>
        /// Shared by reference with all three pickers; its count sets how many rows Init clones.
        /// </summary>
        private List<MachBasicMenuDataElement>                                  m_our_selections = null;

        #region private functions
        private void scroll_list_anim(float scroll_percent)
        {
            // Uses the upper half of SmoothStep, so motion eases out and the factor falls from 1
            // to 0. A scroll_percent of 0 gives 1, 0.5 gives 2 - 2*0.84375 = 0.3125, and 1 gives
            // 0. Each list therefore starts displaced by its scroll amount and settles at y 0.
            float ret_val = 2f - (Mathf.SmoothStep(0, 1, ((scroll_percent * 0.5f) + 0.5f)) * 2f);
            for (int i = 0; i < m_small_scroll_lists.Length; i++)
            {
                Vector2 new_pos = m_small_scroll_lists[i].anchoredPosition;
                new_pos.y = (ret_val) * small_scroll_amount;
                m_small_scroll_lists[i].anchoredPosition = new_pos;
            }
            for (int i = 0; i < m_large_scroll_lists.Length; i++)
            {
                Vector2 new_pos = m_large_scroll_lists[i].anchoredPosition;
                new_pos.y = (ret_val) * large_scroll_amount;
                m_large_scroll_lists[i].anchoredPosition = new_pos;
            }
        }
        #endregion //private functions

        #region public functions
        public void Init(DORNEMEXAnimationSystem anim_system, List<MachBasicMenuDataElement> selections)
        {
            m_anim_system = anim_system;

            List<IAnimatableSequenceBlock> one_item_seq = new List<IAnimatableSequenceBlock>();
            one_item_seq.Add(new DORNEMEXAnimSequenceActionOverTime(ONE_ITEM_TIME_TO_SCROLL, scroll_list_anim));
            one_item_scroll_anim = new DORNEMEXAnimSequence(one_item_seq, NOT_SKIPPABLE);

            List<IAnimatableSequenceBlock> big_list_seq = new List<IAnimatableSequenceBlock>();
            big_list_seq.Add(new DORNEMEXAnimSequenceActionOverTime(FULL_LIST_TIME_TO_SCROLL, scroll_list_anim));
            full_list_scroll_anim = new DORNEMEXAnimSequence(big_list_seq, NOT_SKIPPABLE);

            RectTransform big_item_bounds = m_large_slot_to_dupe.GetComponent<RectTransform>();
            VerticalLayoutGroup big_item_layout = m_large_attach_point.GetComponent<VerticalLayoutGroup>();
            // Example: a large slot 100 high with spacing 10 gives a step of 110.
            BIG_LIST_SCROLL_AMT = (big_item_bounds.sizeDelta.y) + (big_item_layout.spacing);

            RectTransform small_item_bounds = m_small_slot_to_dupe.GetComponent<RectTransform>();
            // The small step takes its spacing from the above attach point only; the layout on the
            // below point is not read.
            VerticalLayoutGroup small_item_layout = m_small_above_attach_point.GetComponent<VerticalLayoutGroup>();
            SMALL_LIST_SCROLL_AMT = (small_item_bounds.sizeDelta.y) + (small_item_layout.spacing);


            m_our_selections = selections;
            int selection_count = m_our_selections.Count;

            // Clones are appended to existing children, so calling Init again adds another full
            // set.
            for (int i = 0; i < selection_count; i++)
            {
                GameObject new_row = GameObject.Instantiate(m_large_slot_to_dupe);
                new_row.transform.SetParent(m_large_attach_point.transform, false);
            }

            for (int i = 0; i < selection_count; i++)
            {
                GameObject new_row = GameObject.Instantiate(m_small_slot_to_dupe);
                new_row.transform.SetParent(m_small_above_attach_point.transform, false);
            }

            for (int i = 0; i < selection_count; i++)
            {
                GameObject new_row = GameObject.Instantiate(m_small_slot_to_dupe);
                new_row.transform.SetParent(m_small_below_attach_point.transform, false);
            }
        }

        private void init_lists(float offset_y, int selected_idx, DORNEMEXAnimationSystem anim_system)
        {
            // Each picker gets the same list, the selected index as a decimal string (3 becomes
            // "3") as its starting ID, and the system stored by Init.
            m_large_picker_controller.Initialize(m_our_selections, selected_idx.ToString(), m_anim_system);
            m_small_above_picker_controller.Initialize(m_our_selections, selected_idx.ToString(), m_anim_system);
            m_small_below_picker_controller.Initialize(m_our_selections, selected_idx.ToString(), m_anim_system);
        }

        public void Show(float offset_y, int selected_idx)
        {
            this.init_lists(offset_y, selected_idx, m_anim_system);
        }

        private void stop_if_playing_anim(DORNEMEXAnimSequence anim)
        {
            // Checks first so that StopDecoration is only called on a running sequence.
            if (m_anim_system.IsDecorationPlaying(anim))
            {
                m_anim_system.StopDecoration(anim);
            }
        }

        public void SelectUp(bool do_a_big_scroll)
        {
            // Both sequences write the same positions through the same amount fields, so any
            // running sequence is stopped before the amounts change.
            this.stop_if_playing_anim(one_item_scroll_anim);
            this.stop_if_playing_anim(full_list_scroll_anim);

            string old_selection = m_large_picker_controller.GetCurrentSelectedID();
            m_large_picker_controller.SelectUp();
            m_small_above_picker_controller.SelectUp();
            m_small_below_picker_controller.SelectUp();
            string new_selection = m_large_picker_controller.GetCurrentSelectedID();

            // No animation plays when the large picker's ID is unchanged; the small pickers are
            // not checked.
            if (old_selection != new_selection)
            {
                if (do_a_big_scroll)
                {
                    // Holds the element count minus one, the distance in items of a full-list
                    // scroll. Example: 5 elements with a small step of 40 give -160, opposite in
                    // sign to the single-step +40.
                    int selectable_element_count = m_large_picker_controller.GetSelectableElementCount() - 1;
                    small_scroll_amount = -selectable_element_count * SMALL_LIST_SCROLL_AMT;
                    large_scroll_amount = -selectable_element_count * BIG_LIST_SCROLL_AMT;
                    m_anim_system.PlayDecoration(full_list_scroll_anim);
                }
                else
                {
                    // Positive y, so a single step up starts the lists one item higher and eases
                    // them down to 0.
                    small_scroll_amount = SMALL_LIST_SCROLL_AMT;
                    large_scroll_amount = BIG_LIST_SCROLL_AMT;
                    m_anim_system.PlayDecoration(one_item_scroll_anim);
                }
            }
        }

        public void SelectDown(bool do_a_big_scroll)
        {
            this.stop_if_playing_anim(one_item_scroll_anim);
            this.stop_if_playing_anim(full_list_scroll_anim);

            string old_selection = m_large_picker_controller.GetCurrentSelectedID();
            m_large_picker_controller.SelectDown();
            m_small_above_picker_controller.SelectDown();
            m_small_below_picker_controller.SelectDown();
            string new_selection = m_large_picker_controller.GetCurrentSelectedID();

            if (old_selection != new_selection)
            {
                if (do_a_big_scroll)
                {
                    // Mirrors SelectUp with the signs swapped: a full-list scroll is positive, for
                    // example 4 * 110 = 440 on the large lists, and a single step is negative.
                    int selectable_element_count = m_large_picker_controller.GetSelectableElementCount() - 1;
                    small_scroll_amount = selectable_element_count * SMALL_LIST_SCROLL_AMT;
                    large_scroll_amount = selectable_element_count * BIG_LIST_SCROLL_AMT;

                    m_anim_system.PlayDecoration(full_list_scroll_anim);
                }
                else
                {
                    small_scroll_amount = -SMALL_LIST_SCROLL_AMT;
                    large_scroll_amount = -BIG_LIST_SCROLL_AMT;
                    m_anim_system.PlayDecoration(one_item_scroll_anim);
                }
            }
        }
        #endregion //public functions
    }
}
