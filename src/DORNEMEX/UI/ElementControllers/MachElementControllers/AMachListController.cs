/*
 * Drives a menu list in which a list of data elements, each flagged visible, selectable or blank,
 * is shown through a smaller or equal set of visual buttons. The selection is kept as a data index
 * and a button index. Selectable and visible edges bound both the selection and an optional
 * display window that follows it. Derived controllers move the selection or the window through the
 * protected increment and decrement methods, which then rebind buttons, update the arrows, scroll
 * bar and UIScreenHistory, and play sounds. Most members index the data list, so
 * init_list_controller has to run before them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Input;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    /// <summary>
    /// Generic over the data element type and the button component. Each button is told which data
    /// element to show through SetData. The data element answers the visibility, selectability,
    /// blank-line and id queries that all the index math below relies on.
    /// </summary>
    public abstract class AMachListController<TDataElement, TVisualElement> : MonoBehaviour
                                where TDataElement : AMachDataElement, IMachMenuButtonDisplayable
                                where TVisualElement : Component, IMachListable<IMachMenuButtonDisplayable>
    {
        /// <summary>
        /// When true, stepping past either selectable edge wraps to the other one.
        /// init_list_controller forces it off for lists of two or fewer elements.
        /// </summary>
        [SerializeField] private bool m_list_loops = true;
        /// <summary>
        /// Switches to a mode where the selected item stays on the middle button and every button's
        /// data is rewritten on each move, instead of the highlight moving between buttons.
        /// </summary>
        [SerializeField] private bool m_list_keeps_selected_centered = false;
        /// <summary>
        /// Enables the display window (m_display_low_idx to m_display_high_idx) that follows the
        /// selection. Outside centered mode, when this is false the bounds are set to -1 and
        /// buttons are bound from data index 0.
        /// </summary>
        [SerializeField] private bool m_list_scrolls = false;
        [SerializeField] private bool m_plays_sound = true;
        /// <summary>
        /// Only takes effect together with m_list_scrolls. In that case button i is bound to data
        /// i, and the selected button index starts out equal to the data index.
        /// </summary>
        [SerializeField] private bool m_scrolls_canvas = false;
        /// <summary>
        /// When set, selection changes don't fire OnSelected or OnDeselected on the buttons, and
        /// the arrows show whether the window itself can still move rather than where the selection
        /// sits.
        /// </summary>
        [SerializeField] private bool m_selected_is_unmarked = false;
        /// <summary>
        /// When set, the selected id is neither restored from nor written to screen history.
        /// </summary>
        [SerializeField] private bool m_does_not_listen_to_screen_history = false;
        /// <summary>
        /// Number of visible items the window spans. find_visible_index_high uses it as a count: a
        /// window starting at 4 with size 3 ends on the third visible non-blank item, which is 6
        /// when all are visible.
        /// </summary>
        [SerializeField] protected int m_window_size;

        protected int m_selected_data_idx; // this idx is the actual selected element
        protected int m_selected_display_idx; // this idx is the visual button item that matches the selected index
        private bool m_has_been_inited = false; // false until the first init before we would normally play a sound

        // calculated bounds of the visible items, may not line up with canvas
        protected int m_display_low_idx;
        protected int m_display_high_idx;

        /// <summary>
        /// Combined with the edge checks in is_enabled; when that is false, selection, payload and
        /// id calls return early.
        /// </summary>
        private bool m_enabled = true;
        /// <summary>
        /// Gates moves that start from a wrap edge. Every accepted move attempt clears it. Update
        /// sets it again one frame after a frame with no directional ButtonDown, and
        /// init_list_controller also sets it, so a run of inputs stops at the edge before wrapping.
        /// </summary>
        private bool m_scroll_unlocked = true;

        // vars used internally for scrolling calculations
        private int m_selected_offset_from_low_idx = 0;

        // keep track of bounds, will be initialized to beginning and end of whole list
        // low edge 0 is going to the left, high edge size - 1 is going to the right
        protected int m_low_selectable_edge_idx;
        protected int m_high_selectable_edge_idx;
        /// <summary>
        /// Visible edges can lie outside the selectable ones, for example a visible header above
        /// the first selectable row. Window and scroll bar math use the visible edges, while
        /// selection uses the selectable ones.
        /// </summary>
        private int m_low_visible_edge_idx;
        private int m_high_visible_edge_idx;

        /// <summary>
        /// Both lists are handed over by init_list_controller. Until then m_data_els is null, and
        /// only has_enough_items_to_scroll checks for that.
        /// </summary>
        protected List<TDataElement> m_data_els = null;
        protected List<TVisualElement> m_display_btns = null;
        protected DORNEMEXAnimationSystem m_anim_sys = null;

        [SerializeField] private MachListScrollBar m_scroll_bar = null;
        [SerializeField] protected Animator m_decrement_arrow_anim = null;
        [SerializeField] protected Animator m_increment_arrow_anim = null;
        /// <summary>
        /// Wrappers around the two Animators, built in create_arrow_animations only for animators
        /// that are assigned. Each arrow call checks the animator field before touching its
        /// wrapper.
        /// </summary>
        private ArrowAnims m_decrement_arrow;
        private ArrowAnims m_increment_arrow;
        /// <summary>
        /// Set on a frame with no directional input and turned into m_scroll_unlocked at the start
        /// of the next Update, so the unlock lags one frame behind the idle frame.
        /// </summary>
        private bool m_unlock_next_update = false;
        /// <summary>
        /// True after a Bonk sound until a successful move or an idle Update, so a run of failed
        /// moves plays Bonk only once.
        /// </summary>
        private bool m_bonked = false;

        public abstract IEnumerator TransitionOn();
        public abstract IEnumerator TransitionOff();

        /// <summary>
        /// Reads player 0's controls. It applies the unlock scheduled on the previous frame, then
        /// schedules the next unlock or cancels it depending on whether any of the four UI
        /// directions reports ButtonDown this frame.
        /// </summary>
        public virtual void Update()
        {
            IPlayerControls player_control = InputSys.Global().GetPlayerControls(0);

            if (m_unlock_next_update)
            {
                m_scroll_unlocked = true;
            }

            if (!player_control.ButtonDown(GameDigitalControlType.UI_UP) && 
                !player_control.ButtonDown(GameDigitalControlType.UI_DOWN) &&
                !player_control.ButtonDown(GameDigitalControlType.UI_LEFT) && 
                !player_control.ButtonDown(GameDigitalControlType.UI_RIGHT))
            {
                m_unlock_next_update = true;
                m_bonked = false;
            }
            else
            {
                // Any directional input cancels a pending unlock, so the lock clears only after an
                // input-free frame is followed by another Update.
                m_unlock_next_update = false;
            }
        }

        /// <summary>
        /// Returns true only when more items are visible between the low visible edge and the high
        /// selectable edge than the window holds, for example 5 visible with m_window_size 3. A
        /// null data list counts as not scrollable.
        /// </summary>
        private bool has_enough_items_to_scroll()
        {
            if (m_data_els == null)
            {
                return false;
            }
            bool visible_items_more_than_window_size = visible_items_between_edges() > m_window_size;
            if (visible_items_more_than_window_size)
            {
                return true;
            }
            return false;
        }

        private int visible_items_between_edges()
        {
            return visible_items_between(m_low_visible_edge_idx, m_high_selectable_edge_idx);
        }

        private int visible_items_between_low_edge_and_idx(int idx)
        {
            return visible_items_between(m_low_visible_edge_idx, idx);
        }

        /// <summary>
        /// Counts visible elements from high_idx down to low_idx inclusive and never goes below
        /// index 0, so a low_idx of -1 still ends the walk at 0.
        /// </summary>
        private int visible_items_between(int low_idx, int high_idx)
        {
            int visible_items = 0;

            int idx_to_check = high_idx;
            while (idx_to_check >= low_idx && idx_to_check >= 0)
            {
                TDataElement data_el = m_data_els[idx_to_check];
                if (data_el.IsVisible())
                {
                    visible_items++;
                }
                idx_to_check--;
            }

            return visible_items;
        }

        /// <summary>
        /// Scans forward for the first selectable element and, separately, the first visible one,
        /// storing -1 for either that doesn't exist. Returns false when either is missing, which
        /// also makes is_enabled false.
        /// </summary>
        protected bool init_low_edge()
        {
            // find the low edge of visible elements that we can loop based on visibility
            int selectable_idx = 0;

            while (selectable_idx <= m_data_els.Count - 1)
            {
                if (m_data_els[selectable_idx].IsSelectable())
                {
                    break;
                }

                selectable_idx++;
            }

            int visible_idx = 0;
            while (visible_idx <= m_data_els.Count - 1)
            {
                if (m_data_els[visible_idx].IsVisible())
                {
                    break;
                }

                visible_idx++;
            }

            if (selectable_idx >= m_data_els.Count)
            {
                selectable_idx = -1;
            }

            if (visible_idx >= m_data_els.Count)
            {
                visible_idx = -1;
            }

            m_low_selectable_edge_idx = selectable_idx;
            m_low_visible_edge_idx = visible_idx;

            if (m_low_visible_edge_idx == -1 || m_low_selectable_edge_idx == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirror of init_low_edge scanning backwards; a loop that runs out already leaves -1, so
        /// no extra check is needed.
        /// </summary>
        protected bool init_high_edge()
        {
            // find the high edge of visible elements that we can loop based on visibility
            int selectable_idx = m_data_els.Count - 1;

            while (selectable_idx >= 0)
            {
                if (m_data_els[selectable_idx].IsSelectable())
                {
                    break;
                }

                selectable_idx--;
            }

            int visible_idx = m_data_els.Count - 1;
            while (visible_idx >= 0)
            {
                if (m_data_els[visible_idx].IsVisible())
                {
                    break;
                }

                visible_idx--;
            }

            m_high_selectable_edge_idx = selectable_idx;
            m_high_visible_edge_idx = visible_idx;

            if (m_high_visible_edge_idx == -1 || m_high_selectable_edge_idx == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All four edges must exist; an empty list, or one with nothing selectable or nothing
        /// visible, fails here.
        /// </summary>
        private bool has_elements_to_select()
        {
            if (m_high_selectable_edge_idx == -1 || m_high_visible_edge_idx == -1 ||
                m_low_selectable_edge_idx == -1 || m_low_visible_edge_idx == -1)
            {
                return false;
            }
            return true;
        }

        private bool is_enabled()
        {
            return m_enabled && has_elements_to_select();
        }
        // this function may hit an out of bounds because it tries to jump to a next idx based on the raw start idx
        private int find_visible_index_low(int start_idx, int offset_count)
        {
            int count_visible = 0;
            int idx = start_idx;

            while (idx >= 0)
            {
                TDataElement data = m_data_els[idx];
                if (data.IsVisible())
                {
                    count_visible++;
                    if (count_visible == offset_count)
                    {
                        return idx;
                    }
                }

                idx--;
            }
            return m_low_visible_edge_idx;
        }

        // this function may hit an out of bounds because it tries to jump to a next idx based on the raw start idx
        private int find_visible_index_high(int start_idx, int offset_count)
        {
            int count_visible = 0;
            int idx = start_idx;

            while (idx < m_data_els.Count)
            {
                TDataElement data = m_data_els[idx];
                if (data.IsVisible() && !data.IsBlankLine())
                {
                    count_visible++;
                    if (count_visible == offset_count)
                    {
                        return idx;
                    }
                }

                idx++;
            }
            return m_high_visible_edge_idx;
        }

        /// <summary>
        /// Wraps raw_idx into the selectable span from the low edge to the high edge. Example:
        /// edges 2 and 6 give a span of 5; raw 7 has offset 5, and 5 % 5 = 0 gives 2; raw 1 has
        /// offset -1, and 5 - 1 - (0 % 5) = 4 gives 6. The separate negative branch is needed
        /// because the % operator keeps the sign of a negative left operand.
        /// </summary>
        protected int loop_index(int raw_idx)
        {
            if (!m_list_loops)
            {
                return raw_idx;
            }

            int between_count = m_high_selectable_edge_idx - m_low_selectable_edge_idx + 1; // +1 because 0 based index counting for IDs

            if (between_count == 1)
            {
                // refresh data or item changed data to null visibility etc, return same index do not use loop math
                // should also be used when loop math would not really make any difference anyway
                return m_low_selectable_edge_idx;
            }

            int offset_of_idx_relative_to_low_edge = raw_idx - m_low_selectable_edge_idx;
            if (offset_of_idx_relative_to_low_edge < 0)
            {
                offset_of_idx_relative_to_low_edge = between_count - 1 - ((-offset_of_idx_relative_to_low_edge - 1) % between_count);
            }
            else
            {
                offset_of_idx_relative_to_low_edge %= between_count;
            }

            return m_low_selectable_edge_idx + offset_of_idx_relative_to_low_edge;
        }

        protected bool is_scrolling_canvas()
        {
            return m_list_scrolls && m_scrolls_canvas;
        }

        /// <summary>
        /// Predicts, without changing state, whether update_scroll_window would move the low bound
        /// to display_low_idx after clamping at 0. Always false when the list doesn't scroll. The
        /// arrows use it in unmarked mode.
        /// </summary>
        private bool can_scroll_window_low_idx(int display_low_idx)
        {
            int old_low_idx = m_display_low_idx;
            int new_low_idx = old_low_idx;
            if (m_list_scrolls)
            {
                new_low_idx = DORNEMEXMath.iMax(0, display_low_idx);
            }

            if (old_low_idx == new_low_idx)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same prediction for the high bound, clamped to the last data index.
        /// </summary>
        private bool can_scroll_window_high_idx(int display_high_idx)
        {
            int old_high_idx = m_display_high_idx;
            int new_high_idx = old_high_idx;
            if (m_list_scrolls)
            {
                new_high_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, display_high_idx);
            }

            if (old_high_idx == new_high_idx)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clamps the requested bounds and keeps them only if both changed, then rebinds the
        /// buttons. A request that changes only one bound, such as hitting index 0, is reverted.
        /// Returns whether the bounds changed, which is always false when the list doesn't scroll.
        /// </summary>
        protected virtual bool update_scroll_window(int display_low_idx, int display_high_idx)
        {
            int old_low_idx = m_display_low_idx;
            int old_high_idx = m_display_high_idx;
            if (m_list_scrolls)
            {
                m_display_low_idx = DORNEMEXMath.iMax(0, display_low_idx);
                m_display_high_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, display_high_idx);

                // if we can scroll the canvas update the connection of which item maps to display to ensure no updating occurs
                bool should_connect_data_to_display = m_display_low_idx != old_low_idx && m_display_high_idx != old_high_idx;
                if (should_connect_data_to_display)
                {
                    update_data_to_display_connections();
                }
                else
                {
                    // we did not update here due to not being able to scroll, reset to original values
                    m_display_low_idx = old_low_idx;
                    m_display_high_idx = old_high_idx;
                }
            }

            return old_low_idx != m_display_low_idx || old_high_idx != m_display_high_idx;
        }

        /// <summary>
        /// Counts visible elements from start_idx to end_idx inclusive, in either direction, and
        /// subtracts one, giving the visible steps between them. Example: start 5, end 2, all
        /// visible: 5, 4, 3 and 2 count 4, so the result is 3. Equal indexes return 0.
        /// </summary>
        private int find_offset_to_visible(int start_idx, int end_idx)
        {
            int visible_count = 0;
            if (start_idx == end_idx)
            {
                return 0;
            }
            else if (start_idx > end_idx)
            {
                for (int i = start_idx; i >= 0; i--)
                {
                    if (m_data_els[i].IsVisible())
                    {
                        visible_count += 1;
                    }
                    if (i == end_idx)
                    {
                        break;
                    }
                }
            }
            else if (start_idx < end_idx)
            {
                for (int i = start_idx; i < m_data_els.Count; i++)
                {
                    if (m_data_els[i].IsVisible())
                    {
                        visible_count += 1;
                    }
                    if (i == end_idx)
                    {
                        break;
                    }
                }
            }

            return visible_count - 1;
        }

        /// <summary>
        /// Steps one element at a time from starting in the chosen direction, wrapping through
        /// loop_index. Returns the index where the offset-th selectable element is reached. Gives
        /// up after Count steps and returns -1.
        /// </summary>
        private int find_data_idx_offset(int starting, int offset, bool up_this_list)
        {
            int new_data_idx = loop_index(starting + (up_this_list ? -1 : 1));

            int offset_found = 0;
            for (int i = 0; i < m_data_els.Count; i++)
            {
                TDataElement data = m_data_els[new_data_idx];
                if (data.IsSelectable())
                {
                    offset_found += 1;
                    if (offset_found == offset)
                    {
                        return new_data_idx;
                    }
                }

                new_data_idx = loop_index(new_data_idx + (up_this_list ? -1 : 1));
            }
            return -1;
        }

        /// <summary>
        /// Puts the selection on the middle button (Count / 2, for example 2 of 5) and finds the
        /// data index that many selectable steps above the selection. It then fills the buttons in
        /// order with consecutive selectable elements. Example: selected 10 with all elements
        /// selectable fills the buttons with 8, 9, 10, 11 and 12.
        /// </summary>
        private void update_list_with_selected_as_center()
        {
            if (is_enabled())
            {
                int keep_idx_center = m_display_btns.Count / 2;
                m_selected_display_idx = keep_idx_center;
                int start_data_idx = find_data_idx_offset(m_selected_data_idx, keep_idx_center, true);
                m_display_btns.ForEach(d => {
                    d.SetData(m_data_els[start_data_idx]);
                    start_data_idx = find_data_idx_offset(start_data_idx, 1, false);
                });
            }
        }

        /// <summary>
        /// Blank lines are the only elements skipped. The count caps how high the window end may go
        /// when the last selectable item is selected.
        /// </summary>
        private int total_non_blank_data_elements()
        {
            int ret = 0;
            for (int i = 0; i < m_data_els.Count; i++)
            {
                TDataElement data = m_data_els[i];
                if (!data.IsBlankLine())
                {
                    ret += 1;
                }
            }
            return ret;
        }

        /// <summary>
        /// Brings the window to the selection after a change, acting only when the list scrolls and
        /// is_enabled holds. The edge cases run after the general ones and can override them. The
        /// offset and, outside canvas mode, the button index are then recomputed from the final
        /// window.
        /// </summary>
        private void update_scroll_window_by_selected()
        {
            if (m_list_scrolls && is_enabled())
            {
                // if selected is less than the display low idx (moving away from item)
                if (m_selected_data_idx < m_display_low_idx)
                {
                    // we will use the selected -1 if it is visible, if not go to the selected low visible edge, the - 1 is offset of visible
                    update_scroll_window(m_selected_data_idx, get_next_visible_high_idx(m_selected_data_idx, m_window_size - 1));
                }

                // if selected is highr than the display high idx (moving away from end of list)
                if (m_selected_data_idx > m_display_high_idx)
                {
                    // we will use the selected which by nature will be visible if we are selecting it
                    update_scroll_window(get_next_visible_low_idx(m_selected_data_idx, m_window_size - 1), m_selected_data_idx);
                }

                // if we selected the low edge of the bounds, just find the offset of visible from the low index with the visible window size
                // since we would otherwise not always select the first item due to the above checks
                // example: use_visibility_to_loop is on, elements 1 - 3 are not visible, elements 4 - 8 are list, but only 3 visible at a time
                // if we selected 4 after 5, display_low_idx would not update and not show 5, so trust that the low edge index is then the display low idx
                if (m_selected_data_idx == m_low_selectable_edge_idx)
                {
                    int high_visible_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, find_visible_index_high(m_low_visible_edge_idx, m_window_size));
                    update_scroll_window(m_low_visible_edge_idx, high_visible_idx);
                }

                if (m_selected_data_idx == m_high_selectable_edge_idx)
                {
                    // ensure we do not try to start higher than we can possibly show based on how many blank and non visible indexes there are above us
                    int non_blanks = total_non_blank_data_elements();
                    int max_possible_high_idx = DORNEMEXMath.iMin(non_blanks - 1, find_visible_index_high(m_high_selectable_edge_idx, m_window_size));
                    int low_visible_idx = find_visible_index_low(max_possible_high_idx, m_window_size);
                    update_scroll_window(low_visible_idx, max_possible_high_idx);
                }

                // update offset from selected index where the display bounds signify the min
                m_selected_offset_from_low_idx = find_offset_to_visible(m_selected_data_idx, m_display_low_idx);

                // if not scrolling update aka grids, keep display idx in sync with actual idx
                if (!is_scrolling_canvas())
                {
                    // Example: selection 7 with the window starting at 5 puts the highlight on
                    // button 2.
                    m_selected_display_idx = m_selected_data_idx - m_display_low_idx;
                }
            }
        }

        /// <summary>
        /// Only the first step goes through loop_index, so wrapping happens only when the search
        /// starts at the low edge; after that the walk goes down to the low selectable edge without
        /// wrapping again. Returns -1 when fewer than offset_count selectable elements are found.
        /// Example: looping with edges 0 and 6, starting at 0 jumps to 6 and returns it if it is
        /// selectable.
        /// </summary>
        private int get_next_selectable_low_idx(int start_search_idx, int offset_count)
        {
            int count_selectable = 0;
            for (int i = loop_index(start_search_idx - 1); i >= m_low_selectable_edge_idx; i--)
            {
                TDataElement data = m_data_els[i];
                if (data.IsSelectable())
                {
                    count_selectable++;
                    if (count_selectable == offset_count)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Mirror upward; without looping, starting at the high edge leaves nothing to scan, so it
        /// returns -1.
        /// </summary>
        private int get_next_selectable_high_idx(int start_search_idx, int offset_count)
        {
            int count_selectable = 0;
            for (int i = loop_index(start_search_idx + 1); i <= m_high_selectable_edge_idx; i++)
            {
                TDataElement data = m_data_els[i];
                if (data.IsSelectable())
                {
                    count_selectable++;
                    if (count_selectable == offset_count)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same downward walk over visible elements. An offset of 0 returns the start, and running
        /// out falls back to the low visible edge instead of -1.
        /// </summary>
        private int get_next_visible_low_idx(int start_search_idx, int offset_count)
        {
            int count_visible = 0;
            if (offset_count == 0) // delta 0 will just return start
            {
                return start_search_idx;
            }
            for (int i = loop_index(start_search_idx - 1); i >= m_low_visible_edge_idx; i--)
            {
                TDataElement data = m_data_els[i];
                if (data.IsVisible())
                {
                    count_visible++;
                    if (count_visible == offset_count)
                    {
                        return i;
                    }
                }
            }
            return m_low_visible_edge_idx;
        }

        /// <summary>
        /// Upward counterpart, except that running out returns -1.
        /// </summary>
        private int get_next_visible_high_idx(int start_search_idx, int offset_count)
        {
            int count_visible = 0;
            if (offset_count == 0) // delta 0 will just return start
            {
                return start_search_idx;
            }
            for (int i = loop_index(start_search_idx + 1); i <= m_high_visible_edge_idx; i++)
            {
                TDataElement data = m_data_els[i];
                if (data.IsVisible())
                {
                    count_visible++;
                    if (count_visible == offset_count)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Hooks that let derived controllers animate or replace a selection change; by default
        /// both apply it at once. direction is 1 for moves to a lower index and -1 for moves to a
        /// higher one, or old minus new in SetSelectedById.
        /// </summary>
        protected virtual IEnumerator update_animated_selected(int new_idx, int direction) { update_selected_immediate(new_idx, direction); yield break; }
        protected virtual void update_selected(int new_idx, int direction) { update_selected_immediate(new_idx, direction); }

        /// <summary>
        /// Virtual so derived controllers can keep selections somewhere other than the shared
        /// UIScreenHistory instance; the value stored is the element id.
        /// </summary>
        protected virtual string screen_history_get_selection()
        {
            return UIScreenHistory.Instance.SelectionStorageGetSelected();
        }

        protected virtual void screen_history_set_selection(string selection)
        {
            UIScreenHistory.Instance.SelectionStorageSetSelected(selection);
        }
        
        /// <summary>
        /// Applies a selection and returns early when disabled. Both indexes take new_idx first,
        /// which is already right in canvas mode where button i shows data i.
        /// update_scroll_window_by_selected then shifts the window and corrects the button index.
        /// Buttons are swapped only when the button index actually changed.
        /// </summary>
        private void update_selected_immediate(int new_idx, int direction)
        {
            if (!is_enabled())
            {
                return;
            }

            int old_display_idx = m_selected_display_idx;

            m_selected_data_idx = new_idx;
            m_selected_display_idx = new_idx;

            update_scroll_window_by_selected();
            if (old_display_idx != m_selected_display_idx && !m_selected_is_unmarked)
            {
                m_display_btns[old_display_idx].OnDeselected();
                StartCoroutine(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[old_display_idx], "VisualOnDeselected")); // will never stop coroutine

                m_display_btns[m_selected_display_idx].OnSelected();
                StartCoroutine(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[m_selected_display_idx], "VisualOnSelected")); // will never stop coroutine
            }
            // The id is stored rather than the index, so init_selected_from_history can find the
            // item again by id even if its position changed.
            if (!m_does_not_listen_to_screen_history)
            {
                screen_history_set_selection(m_data_els[m_selected_data_idx].GetId());
            }
        }

        /// <summary>
        /// Rebinds buttons to data. Centered mode refills around the selection; canvas mode binds
        /// button i to data i; otherwise buttons take consecutive data elements from the window's
        /// low bound, or from 0 when the list doesn't scroll. data_idx advances once per button, so
        /// enough data elements must follow the start.
        /// </summary>
        protected virtual void update_data_to_display_connections()
        {
            if (m_list_keeps_selected_centered)
            {
                update_list_with_selected_as_center();
            }
            else if (is_scrolling_canvas())
            {
                int data_idx = 0;
                m_display_btns.ForEach(d => d.SetData(m_data_els[data_idx++]));
            }
            else
            {
                int starting_idx = (m_list_scrolls) ? m_display_low_idx : 0;
                int data_idx = starting_idx;
                m_display_btns.ForEach(d => d.SetData(m_data_els[data_idx++]));
            }
        }

        /// <summary>
        /// Runs each active arrow's visibility rule only when the list has enough items to scroll;
        /// otherwise both active arrows are turned off.
        /// </summary>
        private void show_or_hide_arrows()
        {
            if (has_enough_items_to_scroll())
            {
                // if the decrement arrow is not null and active then update it 
                if ((m_decrement_arrow_anim != null) && m_decrement_arrow_anim.isActiveAndEnabled)
                {
                    determine_decrement_arrow_visibility();
                }
                // if the increment arrow is not null and active in the editor
                if (m_increment_arrow_anim != null && m_increment_arrow_anim.isActiveAndEnabled)
                {
                    determine_increment_arrow_visibility();
                }
            }
            else
            {
                if ((m_decrement_arrow_anim != null) && (m_decrement_arrow_anim != null) && m_decrement_arrow_anim.isActiveAndEnabled)
                {
                    m_decrement_arrow.TurnOffArrow();
                }

                if ((m_increment_arrow_anim != null) && (m_increment_arrow_anim != null) && m_increment_arrow_anim.isActiveAndEnabled)
                {
                    m_increment_arrow.TurnOffArrow();
                }
            }
        }

        /// <summary>
        /// Needs m_anim_sys already set, which is why init_list_controller calls it only after
        /// storing the animation system. It finishes by syncing the arrows to the current state.
        /// </summary>
        protected void create_arrow_animations()
        {
            if(m_decrement_arrow_anim != null)
            {
                m_decrement_arrow = new ArrowAnims(m_decrement_arrow_anim, m_anim_sys);
            }

            if (m_increment_arrow_anim != null)
            {
                m_increment_arrow = new ArrowAnims(m_increment_arrow_anim, m_anim_sys);
            }

            show_or_hide_arrows();
        }

        /// <summary>
        /// The arrow is hidden when the list is disabled or the selection sits at or below the low
        /// selectable edge. In unmarked mode the rule is instead whether the window can move one
        /// step lower. ToggleArrow receives the hide flag.
        /// </summary>
        private void determine_decrement_arrow_visibility()
        {
            bool turn_off = (!is_enabled() || at_lowest_value(m_selected_data_idx));
            if (m_selected_is_unmarked)
            {
                turn_off = !can_scroll_window_low_idx(m_display_low_idx - 1);
            }

            if ((m_decrement_arrow_anim != null) && m_decrement_arrow_anim.isActiveAndEnabled)
            {
                m_decrement_arrow.ToggleArrow(turn_off);
            }
        }

        /// <summary>
        /// Mirror for the upper edge, testing one step higher in unmarked mode.
        /// </summary>
        private void determine_increment_arrow_visibility()
        {
            bool turn_off = (!is_enabled() || at_highest_value(m_selected_data_idx));
            if (m_selected_is_unmarked)
            {
                turn_off = !can_scroll_window_high_idx(m_display_high_idx + 1);
            }

            if (m_increment_arrow_anim != null && m_increment_arrow_anim.isActiveAndEnabled)
            {
                m_increment_arrow.ToggleArrow(turn_off);
            }
        }

        /// <summary>
        /// Maps the window onto a 0 to 1 bar by counting visible items from the low visible edge.
        /// Example: 10 visible items and window 4..6 with everything visible: the start counts 0..4
        /// = 5, minus 1 = 4; the end counts 0..6 = 7; so the bar spans 0.4 to 0.7. The bar is
        /// hidden when the list doesn't scroll or has too few items.
        /// </summary>
        private void set_scroll_bar()
        {
            if (m_scroll_bar != null)
            {
                if (m_list_scrolls && has_enough_items_to_scroll())
                {
                    // calculate the slider percent start and end for the scroll bar
                    int visible_items_total = visible_items_between_edges();
                    float slider_start = visible_items_between_low_edge_and_idx(m_display_low_idx) - 1; // tied down to the visible bounds, so bar off screen is actually 0 and pos at far edge is just 1 less than the item we are starting on
                    float slider_end = visible_items_between_low_edge_and_idx(m_display_high_idx); // end index needs to add back in the amount we subtracted from the start, so slider does not get cut off

                    // if there is room to scroll set the slider bar with offsets
                    m_scroll_bar.setSliderPos(slider_start / visible_items_total, slider_end / visible_items_total);
                    m_scroll_bar.setVisible(true);
                }
                else
                {
                    m_scroll_bar.setVisible(false);
                }
            }
        }

        /// <summary>
        /// Refreshes the single button that shows data_idx after the element's flags or data
        /// changed. In canvas mode the button index is the data index.
        /// </summary>
        private void update_visual_element(int data_idx)
        {
            if (m_list_scrolls)
            {
                if (m_scrolls_canvas)
                {
                    m_display_btns[data_idx].SetData(m_data_els[data_idx]);
                    return;
                }
                // The high bound is recomputed first because a visibility change may have moved
                // the window's end.
                m_display_high_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, find_visible_index_high(m_display_low_idx, m_window_size));

                // Blank lines within m_window_size of the low bound are also refreshed, even past
                // the recomputed high bound, because find_visible_index_high skips blanks.
                // Elements outside the window are left alone.
                bool data_idx_less_than_display_high_idx = data_idx >= m_display_low_idx && data_idx <= m_display_high_idx;
                bool data_idx_is_display_blank = data_idx >= m_display_low_idx && data_idx < m_display_low_idx + m_window_size && m_data_els[data_idx].IsBlankLine();
                // when scroll bounds exist, data idx has to fit within the window and we can just go to the item in the window that is the data idx - the low display idx
                bool should_update_display = data_idx_less_than_display_high_idx || data_idx_is_display_blank;
                if (should_update_display)
                {
                    m_display_btns[data_idx - m_display_low_idx].SetData(m_data_els[data_idx]);
                    return;
                }
            }
            else
            {
                // when there are no scroll bounds, the element has to be somewhere in the list on the screen and we can jump to 
                // data idx - selected data idx (the offset of selected to the item - the visual element offset, we know the index cannot be above the list length since all lists must have an item for the visual element at least to represent size of the list, and selected index is visual index, we can subtract the offset to find visual position)
                int offset = data_idx - m_selected_data_idx;
                int visual_el_idx = m_selected_display_idx + offset;
                m_display_btns[visual_el_idx].SetData(m_data_els[data_idx]);
            }
        }

        /// <summary>
        /// Restores a stored selection by id. If storage is null or empty, or the id is not in the
        /// list, the index chosen from starting_id is kept.
        /// </summary>
        protected void init_selected_from_history()
        {
            string previous_selection = screen_history_get_selection();
            if (previous_selection == null)
            {
                return;
            }
            if (previous_selection == "")
            {
                return;
            }
            for (int i = 0; i < m_data_els.Count; i++)
            {
                if (m_data_els[i].GetId() == previous_selection)
                {
                    m_selected_data_idx = i;
                    m_selected_display_idx = i;
                    return;
                }
            }
            // default to what the editor was set to
            return;
        }

        /// <summary>
        /// Sets the controller up and can be called again to refresh it. Order matters: buttons are
        /// trimmed, the lists are stored, the edges are found, and only then is the selection
        /// chosen, since is_enabled and get_idx_of read the edges and the list. The caller's button
        /// list is trimmed in place: 8 buttons for 5 elements drops buttons 5 to 7.
        /// </summary>
        protected virtual void init_list_controller(List<TDataElement> data_els, List<TVisualElement> display_btns, string starting_id, DORNEMEXAnimationSystem anim_system)
        {
            // remove excess buttons
            while (display_btns.Count > data_els.Count)
            {
                display_btns.RemoveAt(data_els.Count);
            }

            // original selected idx
            int original_selected_display_idx = m_selected_display_idx;

            m_anim_sys = anim_system;
            // unlock scrolling for init start
            m_scroll_unlocked = true;

            // Each button is cast to IMGIAnimatable, so any visual element type used here has to
            // implement it or the cast throws.
            for (int i = 0; i < display_btns.Count; i++)
            {
                ((IMGIAnimatable)display_btns[i]).SetAnimSystem(anim_system);
            }

            m_data_els = data_els;
            m_display_btns = display_btns;
    
            // turn off wrapping when there are 2 because moving left then right would flip the selected order
            m_list_loops = m_list_loops && (data_els.Count > 2);

            init_low_edge();
            init_high_edge();

            // With no selectable or visible elements, or an unknown starting_id, the selection is
            // -1; history may still replace it.
            int starting_idx = is_enabled() ? get_idx_of(starting_id) : -1;
            m_selected_data_idx = starting_idx;
            m_selected_display_idx = starting_idx;

            if (!m_does_not_listen_to_screen_history)
            {
                init_selected_from_history();
            }

            if (!m_list_keeps_selected_centered)
            {
                if (m_list_scrolls)
                {
                    // The initial window ends on the low selectable edge where possible: edge 0
                    // with window 3 gives low bound 0, and edge 4 gives 2.
                    // update_scroll_window_by_selected then moves the window to the chosen
                    // selection.
                    m_display_low_idx = DORNEMEXMath.iMax(m_low_selectable_edge_idx - m_window_size + 1, 0);
                    m_display_high_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, find_visible_index_high(m_display_low_idx, m_window_size));
                    update_scroll_window_by_selected();
                }
                else
                {
                    // -1 marks that there is no window; update_data_to_display_connections then
                    // binds from index 0.
                    m_display_low_idx = -1;
                    m_display_high_idx = -1;
                }
            }
            update_data_to_display_connections();

            // The previous button is deselected only if the highlight moved and the old index is
            // in range. The new one is selected on the first init or when the highlight moved, so
            // a plain refresh replays nothing.
            if (!m_selected_is_unmarked && is_enabled())
            {
                if (original_selected_display_idx != m_selected_display_idx && original_selected_display_idx >= 0 && original_selected_display_idx < m_display_btns.Count)
                {
                    StartCoroutine(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[original_selected_display_idx], "VisualOnDeselected"));
                    m_display_btns[original_selected_display_idx].OnDeselected();
                }
                // only play on selected the first time we init
                if (!m_has_been_inited || original_selected_display_idx != m_selected_display_idx)
                {
                    if (m_selected_display_idx >= 0 && m_selected_display_idx < m_display_btns.Count)
                    {
                        StartCoroutine(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[m_selected_display_idx], "VisualOnSelected"));
                        m_display_btns[m_selected_display_idx].OnSelected();
                    }
                }
            }

            create_arrow_animations(); // Will check if they are null in begin animate anyway
            set_scroll_bar();
            m_has_been_inited = true;
        }

        /// <summary>
        /// Presses the decrement arrow, hiding it if the next lower selectable index is at or below
        /// the low edge; a failed search gives -1, which also counts as lowest. The increment arrow
        /// is hidden only when that same next index is at or past the high edge, which happens when
        /// the move wraps. In unmarked mode the press uses the window rule instead.
        /// </summary>
        private void play_decrement_arrow_anim()
        {
            if (has_enough_items_to_scroll() && is_enabled())
            {
                if ((m_decrement_arrow_anim != null))
                {
                    bool at_desired_index = at_lowest_value(get_next_selectable_low_idx(m_selected_data_idx, 1));
                    if (m_selected_is_unmarked)
                    {
                        at_desired_index = !can_scroll_window_low_idx(m_display_low_idx - 1);
                    }
                    m_decrement_arrow.PressAndPossiblyHide(at_desired_index);
                }
                if(m_increment_arrow_anim != null)
                {
                    m_increment_arrow.ToggleArrow(at_highest_value(get_next_selectable_low_idx(m_selected_data_idx, 1)));
                }
            }
            else
            {
                if ((m_decrement_arrow_anim != null))
                {
                    m_decrement_arrow.TurnOffArrow();
                }

                if (m_increment_arrow_anim != null)
                {
                    m_increment_arrow.TurnOffArrow();
                }
            }
        }

        /// <summary>
        /// Mirror of play_decrement_arrow_anim for a move to a higher index.
        /// </summary>
        private void play_increment_arrow_anim()
        {
            if (has_enough_items_to_scroll() && is_enabled())
            {
                if ((m_increment_arrow_anim != null))
                {
                    bool at_desired_index = at_highest_value(get_next_selectable_high_idx(m_selected_data_idx, 1));
                    if (m_selected_is_unmarked)
                    {
                        at_desired_index = !can_scroll_window_high_idx(m_display_high_idx + 1);
                    }
                    m_increment_arrow.PressAndPossiblyHide(at_desired_index);
                }
                if (m_decrement_arrow_anim != null)
                {
                    m_decrement_arrow.ToggleArrow(at_lowest_value(get_next_selectable_high_idx(m_selected_data_idx, 1)));
                }
            }
            else
            {
                if ((m_decrement_arrow_anim != null))
                {
                    m_decrement_arrow.TurnOffArrow();
                }

                if (m_increment_arrow_anim != null)
                {
                    m_increment_arrow.TurnOffArrow();
                }
            }
        }


        /// <summary>
        /// Moves the selection one selectable step lower. At a wrap edge the move needs
        /// m_scroll_unlocked, and every accepted attempt clears it. Centered mode writes the index
        /// and refills the buttons directly, bypassing update_selected, and did_update stays false.
        /// Otherwise the move happens when above the low edge or when looping, and then reports
        /// true.
        /// </summary>
        private bool do_decrement_selected()
        {
            if (!will_wrap_on_up_at_value(m_selected_data_idx) || m_scroll_unlocked)
            {
                m_scroll_unlocked = false;
                bool did_update = false;
                if (m_list_keeps_selected_centered)
                {
                    play_decrement_arrow_anim();
                    m_selected_data_idx = get_next_selectable_low_idx(m_selected_data_idx, 1);
                    set_scroll_bar();
                    update_list_with_selected_as_center();
                }
                else if (m_selected_data_idx > m_low_selectable_edge_idx || m_list_loops)
                {
                    play_decrement_arrow_anim();
                    update_selected(get_next_selectable_low_idx(m_selected_data_idx, 1), 1);
                    set_scroll_bar();
                    did_update = true;
                }
                return did_update;
            }
            return false;
        }

        /// <summary>
        /// Upward mirror, passing direction -1 to update_selected.
        /// </summary>
        private bool do_increment_selected()
        {
            if (!will_wrap_on_down_at_value(m_selected_data_idx) || m_scroll_unlocked)
            {
                m_scroll_unlocked = false;
                bool did_update = false;
                if (m_list_keeps_selected_centered)
                {
                    play_increment_arrow_anim();
                    m_selected_data_idx = get_next_selectable_high_idx(m_selected_data_idx, 1);
                    set_scroll_bar();
                    update_list_with_selected_as_center();
                }
                else if (m_selected_data_idx < m_high_selectable_edge_idx || m_list_loops)
                {
                    play_increment_arrow_anim();
                    update_selected(get_next_selectable_high_idx(m_selected_data_idx, 1), -1);
                    set_scroll_bar();
                    did_update = true;
                }
                return did_update;
            }
            return false;
        }

        /// <summary>
        /// Animated variant without the lock check. It waits for update_animated_selected, then
        /// yields did_update as the final value of the sequence.
        /// </summary>
        private IEnumerator do_animated_decrement_selected()
        {
            bool did_update = false;
            if (m_selected_data_idx > m_low_selectable_edge_idx || m_list_loops)
            {
                play_decrement_arrow_anim();
                yield return update_animated_selected(get_next_selectable_low_idx(m_selected_data_idx, 1), 1);
                did_update = true;
            }
            yield return did_update;
        }

        private IEnumerator do_animated_increment_selected()
        {
            bool did_update = false;
            if (m_selected_data_idx < m_high_selectable_edge_idx || m_list_loops)
            {
                play_increment_arrow_anim();
                yield return update_animated_selected(get_next_selectable_high_idx(m_selected_data_idx, 1), -1);
                did_update = true;
            }
            yield return did_update;
        }

        protected virtual bool increment_selected()
        {
            return do_increment_selected();
        }

        protected virtual bool decrement_selected()
        {
            return do_decrement_selected();
        }
        protected DORNEMEXCoroutine<bool> increment_animated_selected()
        {
            return DORNEMEXCoroutine<bool>.Start("IncrementSelected", do_animated_increment_selected());
        }

        protected DORNEMEXCoroutine<bool> decrement_animated_selected()
        {
            return DORNEMEXCoroutine<bool>.Start("DecrementSelected", do_animated_decrement_selected());
        }

        /// <summary>
        /// Clamps the selection into the window; for example, window 3..5 with selection 7 selects
        /// 5, so scrolling the window drags the selection along.
        /// </summary>
        private void update_selected_within_window(int direction)
        {
            int start_selecting_idx = DORNEMEXMath.iMin(m_display_high_idx, m_selected_data_idx);
            start_selecting_idx = DORNEMEXMath.iMax(m_display_low_idx, start_selecting_idx);
            update_selected(start_selecting_idx, direction);
        }

        /// <summary>
        /// Shifts the whole window one element lower. Because update_scroll_window keeps a change
        /// only when both bounds move, at index 0 nothing happens and false is returned.
        /// </summary>
        private bool do_decrement_window()
        {
            // decrement
            bool did_update = update_scroll_window(m_display_low_idx - 1, m_display_high_idx - 1);
            if (did_update)
            {
                play_decrement_arrow_anim();
                update_selected_within_window(1);
                set_scroll_bar();
            }
            return did_update;
        }

        /// <summary>
        /// Mirror, stopping once the high bound is at the last data index.
        /// </summary>
        private bool do_increment_window()
        {
            // increment
            bool did_update = update_scroll_window(m_display_low_idx + 1, m_display_high_idx + 1);
            if (did_update)
            {
                play_increment_arrow_anim();
                update_selected_within_window(-1);
                set_scroll_bar();
            }
            return did_update;
        }

        protected bool increment_window()
        {
            return do_increment_window();
        }

        protected bool decrement_window()
        {
            return do_decrement_window();
        }

        /// <summary>
        /// Anything at or below the low edge counts, so -1 from a failed search reads as lowest.
        /// </summary>
        protected bool at_lowest_value(int idx_to_check)
        {
            if (idx_to_check > m_low_selectable_edge_idx)
            {
                return false;
            }
            return true;
        }

        protected bool at_highest_value(int idx_to_check)
        {
            if (idx_to_check < m_high_selectable_edge_idx)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for a looping list sitting on its low selectable edge, where the next upward
        /// move wraps.
        /// </summary>
        protected bool will_wrap_on_up_at_value(int idx_to_check)
        {
            if(m_list_loops && idx_to_check == m_low_selectable_edge_idx)
            {
                return true;
            }
            return false;
        }

        protected bool will_wrap_on_down_at_value(int idx_to_check)
        {
            if (m_list_loops && idx_to_check == m_high_selectable_edge_idx)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts every selectable element, whatever its visibility or position relative to the
        /// edges.
        /// </summary>
        protected int get_selectable_elements()
        {
            int count_selectable_els = 0;
            for (int i = 0; i < m_data_els.Count; i++)
            {
                if (m_data_els[i].IsSelectable())
                {
                    count_selectable_els++;
                }
            }
            return count_selectable_els;
        }

        /// <summary>
        /// Linear search comparing ids with string equality; returns the first match, or -1.
        /// Callers that index with the result assume the id exists.
        /// </summary>
        protected int get_idx_of(string id)
        {
            for (int i = 0; i < m_data_els.Count; i++)
            {
                if (m_data_els[i].GetId() == id)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Payload of the next selectable item above the selection; from the high edge onward it
        /// uses element 0, not the low selectable edge. Returns default(TPayload) when disabled.
        /// </summary>
        protected virtual TPayload get_next_high_payload<TPayload>()
        {
            if (!is_enabled())
            {
                return default(TPayload);
            }

            int next_high_idx = (m_selected_data_idx < m_high_selectable_edge_idx) ? get_next_selectable_high_idx(m_selected_data_idx, 1) : 0;
            return m_data_els[next_high_idx].GetPayload<TPayload>();
        }

        /// <summary>
        /// From the low edge downward it uses the last element, Count - 1.
        /// </summary>
        protected virtual TPayload get_next_low_payload<TPayload>()
        {
            if (!is_enabled())
            {
                return default(TPayload);
            }

            int next_low_idx = (m_selected_data_idx > m_low_selectable_edge_idx) ? get_next_selectable_low_idx(m_selected_data_idx, 1) : m_data_els.Count - 1;
            return m_data_els[next_low_idx].GetPayload<TPayload>();
        }

        /// <summary>
        /// Empty hook for derived controllers; SetEnabled calls it first.
        /// </summary>
        protected virtual void set_enabled(bool enabled)
        {
            
        }

        /// <summary>
        /// Plays Select on success. A failed move plays Bonk only if the previous sound wasn't
        /// already a Bonk; m_bonked stays set until a success or an idle Update clears it.
        /// </summary>
        protected void play_select_sounds(bool select_succeeded)
        {
            if (m_plays_sound)
            {
                if (select_succeeded)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Select);
                    m_bonked = false;
                }
                else
                {
                    if (!m_bonked)
                    {
                        DORNEMEXAudio.PlayUISound(UISound.Bonk);
                    }

                    m_bonked = true;
                }
            }
        }

        /// <summary>
        /// direction is old minus new; moving from 5 to 2 gives 3, positive like a decrement.
        /// Selecting the current index does nothing.
        /// </summary>
        public void SetSelectedById(string id)
        {
            if (!is_enabled())
            {
                return;
            }

            int id_idx = get_idx_of(id);
            if (id_idx != m_selected_data_idx)
            {
                int direction = m_selected_data_idx - id_idx;
                update_selected(id_idx, direction);
            }
        }

        /// <summary>
        /// Selects the first selectable element at or after idx; if there is none, the selection
        /// stays where it is.
        /// </summary>
        public void SetSelectedByIdx(int idx)
        {
            if (!is_enabled())
            {
                return;
            }

            int num_data_els = m_data_els.Count;
            for (int id_idx = idx; id_idx < num_data_els; ++id_idx)
            {
                if (m_data_els[id_idx].IsSelectable())
                {
                    int direction = m_selected_data_idx - id_idx;
                    update_selected(id_idx, direction);
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds the edges and the window around the current selection. The offset to the
        /// default window is measured first, then the low bound is placed that many visible items
        /// before the selection, or on the low visible edge when the selection is the first
        /// selectable item. update_scroll_window accepts this only if both bounds change; the
        /// arrows and bar are refreshed at the end.
        /// </summary>
        public void ResetScrollWindow()
        {
            if (!is_enabled())
            {
                return;
            }

            init_low_edge();
            init_high_edge();

            // figure out how it is scrolling normally for default setup and show scroll wheel
            m_display_low_idx = DORNEMEXMath.iMax(m_low_selectable_edge_idx - m_window_size + 1, 0);
            m_display_high_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, find_visible_index_high(m_display_low_idx, m_window_size));
            m_selected_offset_from_low_idx = find_offset_to_visible(m_selected_data_idx, m_display_low_idx);

            m_display_low_idx = m_selected_data_idx;
            if (m_selected_offset_from_low_idx > 0)
            {
                m_display_low_idx = get_next_visible_low_idx(m_selected_data_idx, m_selected_offset_from_low_idx);
            }
            if (m_selected_data_idx == m_low_selectable_edge_idx)
            {
                m_display_low_idx = m_low_visible_edge_idx;
            }

            m_display_high_idx = DORNEMEXMath.iMin(m_data_els.Count - 1, find_visible_index_high(m_display_low_idx, m_window_size));

            update_scroll_window(m_display_low_idx, m_display_high_idx);
            UpdateControllerSelectableEdges();
        }

        /// <summary>
        /// Runs the selected button's interact animation and its OnInteracted coroutine side by
        /// side through ParallelCoroutine, and yields on that combined coroutine.
        /// </summary>
        public virtual IEnumerator Interact()
        {
            List<IEnumerator> actions = new List<IEnumerator>();
            actions.Add(AnimationHelper.MaybePlayAnimation(m_anim_sys, m_display_btns[m_selected_display_idx], "VisualOnInteract"));
            actions.Add(m_display_btns[m_selected_display_idx].OnInteracted());

            yield return ParallelCoroutine.StartCoroutine(actions);
        }

        public virtual T GetSelectedPayload<T>()
        {
            return m_data_els[m_selected_data_idx].GetPayload<T>();
        }

        /// <summary>
        /// Changes only the data flag and its button; the edges are not recomputed.
        /// </summary>
        public void SetIsEnabledById(string id, bool enabled)
        {
            int id_idx = get_idx_of(id);
            m_data_els[id_idx].SetIsEnabled(enabled);
            update_visual_element(id_idx);
        }

        /// <summary>
        /// Selects id and marks it selectable, then rebuilds the edges and moves the window back to
        /// start at the low visible edge, recomputing the offset from that window.
        /// </summary>
        public void ResetListsPosition(string id)
        {
            int id_idx = get_idx_of(id);
            update_selected_immediate(id_idx, -1);
            m_data_els[id_idx].SetIsSelectable(true);
            update_visual_element(id_idx);

            init_low_edge();
            init_high_edge();

            int high = DORNEMEXMath.iMin(m_data_els.Count - 1, find_visible_index_high(m_low_visible_edge_idx, m_window_size));
            update_scroll_window(m_low_visible_edge_idx, high);
            m_selected_offset_from_low_idx = find_offset_to_visible(m_selected_data_idx, m_display_low_idx);
        }

        /// <summary>
        /// Looping is switched off during the neighbour search, so unselecting the selected item
        /// moves the selection to the nearest lower selectable item, or else the nearest higher
        /// one, instead of wrapping to the far edge. The move happens before the flag changes, and
        /// the edges are rebuilt last.
        /// </summary>
        public void SetIsSelectableById(string id, bool is_selectable)
        {
            if(!is_enabled())
            {
                return;
            }

            bool save_list_loops = m_list_loops;
            m_list_loops = false; /// so we do not accidentally land on the edge of the others

            int id_idx = get_idx_of(id);
            if (!is_selectable && id_idx == m_selected_data_idx)
            {
                int next_low_selectable_idx = get_next_selectable_low_idx(m_selected_data_idx, 1);
                if (next_low_selectable_idx > -1)
                {
                    update_selected_immediate(next_low_selectable_idx, -1);
                }
                else
                {
                    int next_high_selectable_idx = get_next_selectable_high_idx(m_selected_data_idx, 1);
                    if (next_high_selectable_idx > -1)
                    {
                        update_selected_immediate(next_high_selectable_idx, 1);
                    }
                }
            }
            m_list_loops = save_list_loops;

            m_data_els[id_idx].SetIsSelectable(is_selectable);
            update_visual_element(id_idx);
            init_low_edge();
            init_high_edge();
        }

        /// <summary>
        /// Leaves the edges as they were; call UpdateControllerSelectableEdges afterwards when the
        /// change affects the first or last selectable item.
        /// </summary>
        public void SetIsSelectableByIdWithoutRedoingBounds(string id, bool is_selectable)
        {
            if (!is_enabled())
            {
                return;
            }

            int id_idx = get_idx_of(id);
            m_data_els[id_idx].SetIsSelectable(is_selectable);
            update_visual_element(id_idx);
        }

        /// <summary>
        /// Visibility feeds the window math, but neither the edges nor the window are rebuilt here.
        /// </summary>
        public void SetIsVisibleById(string id, bool is_visible)
        {
            int id_idx = get_idx_of(id);
            m_data_els[id_idx].SetIsVisible(is_visible);
            update_visual_element(id_idx);
        }

        public bool GetIsEnabledById(string id)
        {
            int id_idx = get_idx_of(id);
            return m_data_els[id_idx].IsEnabled();
        }

        public bool GetIsSelectableById(string id)
        {
            int id_idx = get_idx_of(id);
            return m_data_els[id_idx].IsSelectable();
        }

        public bool GetIsVisibleById(string id)
        {
            int id_idx = get_idx_of(id);
            return m_data_els[id_idx].IsVisible();
        }


        /// <summary>
        /// Calls the hook, then refreshes the arrows: with enough items each arrow's rule runs,
        /// otherwise both are turned off. Finally the selected button gets OnSelected or
        /// OnDeselected to match, if buttons exist and something is selected.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            set_enabled(enabled);
            // if the enabled state is false, and there are enough items to scroll show or hide arrows is called which calls determine wich sets arrows
            // to visible because we are not enabled (weird name, should be updated arrows, but just fixing behavior)
            if (has_enough_items_to_scroll())
            {
                if (m_increment_arrow_anim != null)
                {
                    determine_increment_arrow_visibility();
                }
                if (m_decrement_arrow_anim != null)
                {
                    determine_decrement_arrow_visibility();
                }
            }
            else
            {
                if (m_decrement_arrow_anim != null && m_decrement_arrow_anim.isActiveAndEnabled)
                {
                    m_decrement_arrow.TurnOffArrow();
                }
                if (m_increment_arrow_anim != null && m_increment_arrow_anim.isActiveAndEnabled)
                {
                    m_increment_arrow.TurnOffArrow();
                }

            }
            if (m_display_btns != null && m_display_btns.Count > 0 && m_selected_display_idx > -1) // some controllers do not initialize their display_btns
            {
                // toggle selected state
                if(enabled)
                {
                    m_display_btns[m_selected_display_idx].OnSelected();
                }
                else
                {
                    m_display_btns[m_selected_display_idx].OnDeselected();
                }
            }
        }

        /// this should be used for accessing the list size since the size can change with direction. Size it is not based on number of buttons.
        public int GetVisibleListSize()
        {
            return m_window_size;
        }

        /// this should be used for setting the list size since the size can change with direction. Size it is not based on number of buttons.
        public void SetVisibleListSize(int size)
        {
            // Only stores the size; window bounds computed from it change the next time code reads
            // it, such as ResetScrollWindow.
            m_window_size = size; 
        }

        public TDataElement GetDataElement(string id)
        {
            int id_idx = get_idx_of(id);
            return m_data_els[id_idx];
        }
        /// <summary>
        /// Lookups go through each stored element's GetId, so a replacement with a different id is
        /// found afterwards by its new id.
        /// </summary>
        public void UpdateDataElement(string id, TDataElement data)
        {
            int id_idx = get_idx_of(id);
            m_data_els[id_idx] = data;
            update_visual_element(id_idx);
        }

        /// <summary>
        /// Rebuilds both edges first because the arrow and scroll bar refreshes that follow read
        /// them.
        /// </summary>
        public void UpdateControllerSelectableEdges()
        {
            init_low_edge();
            init_high_edge();
            show_or_hide_arrows();
            set_scroll_bar();
        }

        /// <summary>
        /// Returns an empty string when disabled.
        /// </summary>
        public string GetCurrentSelectedID()
        {
            if (!is_enabled())
            {
                return "";
            }

            return m_data_els[m_selected_data_idx].GetId();
        }

        public bool IsEnabled()
        {
            return is_enabled();
        }
    }
}
