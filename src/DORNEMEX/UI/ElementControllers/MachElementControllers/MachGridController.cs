/*
 * Lets the player move a selection between buttons placed anywhere in 2D, working out each
 * button's up, down, left and right neighbour from its on-screen corners. init_grid_controller
 * stores the paired data and visual lists and lets screen history override the starting id. It
 * then builds the neighbour table, binds each visual to its data and marks the selection. The four
 * directional Select methods only read that table, so FindYourNeighbors must run again after
 * buttons move or change selectability. Each selection change is written back to screen history.
 * TransitionOn and TransitionOff animate the buttons either staggered or together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class MachGridController<TData, TVisual> : MonoBehaviour
        where TData : AMachDataElement, IMachMenuButtonDisplayable
        where TVisual : Component, IMachListable<IMachMenuButtonDisplayable>
    {
        [SerializeField] protected bool m_cascades_on = false;
        [SerializeField] protected float m_cascades_on_delay = 0.05f;
        [SerializeField] protected bool m_cascades_off = false;
        [SerializeField] protected float m_cascades_off_delay = 0.05f;

        /// <summary>
        /// When false, TransitionOff leaves the selected button out, so it gets no off animation.
        /// </summary>
        [SerializeField] protected bool m_selected_trans_off = true;

        protected List<TData> m_data_els;
        protected List<TVisual> m_display_btns = new List<TVisual>();
        /// <summary>
        /// Index into both m_data_els and m_display_btns, which are paired by position.
        /// </summary>
        protected int m_selected_data_idx;
        protected DORNEMEXAnimationSystem m_anim_sys = null;

        /// <summary>
        /// FindYourNeighbors builds one entry per display button, in the same order. Each field
        /// holds the neighbour's index, or -1 when there is none in that direction.
        /// </summary>
        private List<ButtonDirs> m_button_dirs = new List<ButtonDirs>();
        private struct ButtonDirs
        {
            public int up;
            public int down;
            public int right;
            public int left;
        }

        /// <summary>
        /// Screen history overrides starting_id when it holds a non-empty selection. If no element
        /// has the id, the selection falls back to index 0. With duplicate ids the last match wins,
        /// because the loop doesn't stop at the first.
        /// </summary>
        public virtual void init_grid_controller(List<TData> data_els, List<TVisual> visual_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            m_data_els = data_els;
            m_display_btns = visual_els;
            m_anim_sys = anim_sys;

            //update starting_index if history has it, call set_select down below
            string sel = screen_history_get_selection();
            if (sel != null && sel != "")
            {
                starting_id = sel;
            }

            //start with our first element selected:
            m_selected_data_idx = 0;
            for (int i = 0; i < m_data_els.Count; i++)
            {
                if (m_data_els[i].GetId() == starting_id)
                {
                    m_selected_data_idx = i;
                }
            }

            FindYourNeighbors();
            //this resolves a timing issue where we get percentage into something we visually want to stretch bigger -
            //so we disallow this changing called on the same frame and use update_selected instead to forcibly update
            update_data_to_display_connections();
            update_selected();
        }

        //
        //Selection
        //

        public T GetSelectedPayload<T>()
        {
            // Payload of the selected data element, converted by the element's own GetPayload.
            return m_data_els[m_selected_data_idx].GetPayload<T>();
        }        

        /// <summary>
        /// Plays Select when the move happened and Bonk when it was refused.
        /// </summary>
        private void play_select_sounds(bool select_succeeded)
        {
            if(select_succeeded)
            {
                DORNEMEXAudio.PlayUISound(UISound.Select);
            }
            else
            {
                DORNEMEXAudio.PlayUISound(UISound.Bonk);
            }
        }

        /// <summary>
        /// Reads the neighbour table only. A -1 entry means no move, and the failure sound plays.
        /// SelectDown, SelectRight and SelectLeft follow the same pattern.
        /// </summary>
        public void SelectUp()
        {
            if (m_button_dirs[m_selected_data_idx].up >= 0)
            {
                m_selected_data_idx = m_button_dirs[m_selected_data_idx].up;
                update_selected();
                play_select_sounds(true);
            }
            else
            {
                play_select_sounds(false);
            }
        }

        public void SelectDown()
        {
            if (m_button_dirs[m_selected_data_idx].down >= 0)
            {
                m_selected_data_idx = m_button_dirs[m_selected_data_idx].down;
                update_selected();
                play_select_sounds(true);
            }
            else
            {
                play_select_sounds(false);
            }
        }

        public void SelectRight()
        {
            if (m_button_dirs[m_selected_data_idx].right >= 0)
            {
                m_selected_data_idx = m_button_dirs[m_selected_data_idx].right;
                update_selected();
                play_select_sounds(true);
            }
            else
            {
                play_select_sounds(false);
            }
        }

        public void SelectLeft()
        {
            if (m_button_dirs[m_selected_data_idx].left >= 0)
            {
                m_selected_data_idx = m_button_dirs[m_selected_data_idx].left;
                update_selected();
                play_select_sounds(true);
            }
            else
            {
                play_select_sounds(false);
            }
        }

        /// <summary>
        /// Jumps straight to the element with this id, skipping the neighbour table and playing no
        /// sound. The selection is still stored in screen history.
        /// </summary>
        public void SetSelected(string id)
        {
            int idx = get_idx_of(id);
            m_selected_data_idx = idx;
            update_selected();
        }

        /// <summary>
        /// Changes the flag on the data element, then rebinds the visual at the same index so it
        /// shows the new state.
        /// </summary>
        public void SetIsEnabledById(string id, bool enabled)
        {
            int idx = get_idx_of(id);
            m_data_els[idx].SetIsEnabled(enabled);
            m_display_btns[idx].SetData(m_data_els[idx]);
        }

        /// <summary>
        /// The neighbour table isn't rebuilt here. A change in selectability only affects
        /// navigation after the next FindYourNeighbors call.
        /// </summary>
        public void SetIsSelectableById(string id, bool selectable)
        {
            int idx = get_idx_of(id);
            m_data_els[idx].SetIsSelectable(selectable);
            m_display_btns[idx].SetData(m_data_els[idx]);
        }

        /// <summary>
        /// find_neighbor doesn't check visibility; only selectability decides which buttons can be
        /// reached.
        /// </summary>
        public void SetIsVisibleById(string id, bool visible)
        {
            int idx = get_idx_of(id);
            m_data_els[idx].SetIsVisible(visible);
            m_display_btns[idx].SetData(m_data_els[idx]);
        }

        /// <summary>
        /// Waits for the selected button's own interaction coroutine to finish.
        /// </summary>
        public virtual System.Collections.IEnumerator Interact()
        {
            yield return m_display_btns[m_selected_data_idx].OnInteracted();
        }

        /// <summary>
        /// Swaps in new data at the id's position and rebinds that visual; the neighbour table
        /// stays as it is.
        /// </summary>
        public void UpdateDataElement(string id, TData new_data)
        {
            int idx = get_idx_of(id);
            m_data_els[idx] = new_data;
            m_display_btns[idx].SetData(m_data_els[idx]);
        }

        /// <summary>
        /// Linear search returning the first index with this id, or -1 when none matches.
        /// </summary>
        protected int get_idx_of(string id)
        {
            for(int i = 0; i < m_data_els.Count; i++)
            {
                if(m_data_els[i].GetId() == id)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Binds visual i to data i using a counter captured by the lambda. The data list must have
        /// at least as many entries as there are visuals.
        /// </summary>
        private void update_data_to_display_connections()
        {
            int data_idx = 0;
            m_display_btns.ForEach(d => d.SetData(m_data_els[data_idx++]));
        }

        /// <summary>
        /// Virtual, so a subclass can keep its selection somewhere other than the shared screen
        /// history.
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
        /// Selects the visual at m_selected_data_idx and deselects all the others, so only that
        /// button shows as selected. The chosen id is then stored in screen history, where
        /// init_grid_controller can read it back.
        /// </summary>
        private void update_selected()
        {
            int data_idx = 0;
            m_display_btns.ForEach(d =>
            {
                if (data_idx == m_selected_data_idx)
                {
                    d.OnSelected();
                }
                else
                {
                    d.OnDeselected();
                }
                data_idx++;
            });

            screen_history_set_selection(m_data_els[m_selected_data_idx].GetId());
        }

        /// <summary>
        /// Unity's GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
        /// order. Index 1 is therefore the top-left corner in world space; z is dropped on return.
        /// </summary>
        private Vector2 get_ul_corner_pos(RectTransform rt)
        {
            Vector3[] array = new Vector3[4];
            rt.GetWorldCorners(array);
            Vector3 item = array[1];
            return item;
        }

        /// <summary>
        /// Index 3 is the bottom-right corner.
        /// </summary>
        private Vector2 get_lr_corner_pos(RectTransform rt)
        {
            Vector3[] array = new Vector3[4];
            rt.GetWorldCorners(array);
            Vector3 item = array[3];
            return item;
        }

        /// <summary>
        /// Scans every other selectable button and compares top-left corners. A candidate passes
        /// the x test when it lies in dir_x's direction, with 1 unit of slack, or, if can_match_x,
        /// when its x roughly equals the current x. A cutoff then rejects candidates that don't
        /// clear it by that slack, and the y test works the same way. Survivors must differ by more
        /// than 10 units on the primary axis (x when x_is_best, else y). The nearest by
        /// straight-line distance wins. Returns -1 when no candidate qualifies.
        /// </summary>
        private int find_neighbor(
            int cur_idx,
            int dir_x, bool can_match_x,
            int dir_y, bool can_match_y,
            bool x_is_best,
            bool has_x_cut_off, float x_cutoff,
            bool has_y_cut_off, float y_cutoff)
        {
            Vector2 cur_pos = get_ul_corner_pos(m_display_btns[cur_idx].GetComponent<RectTransform>());
            int best_match = -1;
            Vector2 best_match_pos = Vector2.zero;

            //don't permit directional neighboring past the cut offs, using small buffer for float issues
            float buffer = 1.0f;

            for (int test_idx = 0; test_idx < m_display_btns.Count; test_idx++)
            {
                //exclude self and non-selectables
                if (test_idx != cur_idx && m_data_els[test_idx].IsSelectable())
                {
                    Vector2 test_pos = get_ul_corner_pos(m_display_btns[test_idx].GetComponent<RectTransform>());
                    bool correct_x_dir = false;
                    if (dir_x < 0)
                    {
                        //check low_x,
                        correct_x_dir = test_pos.x < cur_pos.x + buffer;
                    }
                    else
                    {
                        correct_x_dir = test_pos.x > cur_pos.x - buffer;
                    }
                    //if we need to match...default we are below - if testing same column, overlay match
                    if (can_match_x && (Mathf.Approximately(test_pos.x, cur_pos.x)))
                    {
                        //this case doesn't affect the buffer
                        correct_x_dir = true;
                    }
                    if (has_x_cut_off)
                    {
                        if (dir_x < 0)
                        {
                            // For leftward searches the candidate's x must be below the cutoff
                            // plus the slack; for rightward searches it must be above the cutoff
                            // minus the slack.
                            if (test_pos.x >= x_cutoff + buffer)
                            {
                                correct_x_dir = false;
                            }
                        }
                        else
                        {
                            if (test_pos.x <= x_cutoff - buffer)
                            {
                                correct_x_dir = false;
                            }
                        }
                    }

                    //repeat for y
                    bool correct_y_dir = false;
                    if (dir_y < 0)
                    {
                        correct_y_dir = test_pos.y < cur_pos.y + buffer;
                    }
                    else
                    {
                        correct_y_dir = test_pos.y > cur_pos.y - buffer;
                    }
                    //if we need to match...default we are below - if testing same column, overlay match
                    if (can_match_y && (Mathf.Approximately(test_pos.y, cur_pos.y)))
                    {
                        //this case doesn't affect the buffer
                        correct_y_dir = true;
                    }
                    if (has_y_cut_off)
                    {
                        if (dir_y < 0)
                        {
                            if (test_pos.y >= y_cutoff + buffer)
                            {
                                correct_y_dir = false;
                            }
                        }
                        else
                        {
                            if (test_pos.y <= y_cutoff - buffer)
                            {
                                correct_y_dir = false;
                            }
                        }
                    }

                    if (correct_x_dir && correct_y_dir)
                    {
                        float x_diff = Mathf.Abs(test_pos.x - cur_pos.x);
                        float y_diff = Mathf.Abs(test_pos.y - cur_pos.y);

                        //exclude overlap cases
                        if(x_is_best ? (x_diff > 10) : (y_diff > 10))
                        {
                            //this is basic best spatial optimization
                            if (best_match == -1)
                            {
                                best_match = test_idx;
                                best_match_pos = test_pos;
                            }
                            else if (Vector2.Distance(test_pos, cur_pos) < Vector2.Distance(best_match_pos, cur_pos))
                            {
                                best_match = test_idx;
                                best_match_pos = test_pos;
                            }
                        }
                    }
                }
            }

            return best_match;
        }

        /// <summary>
        /// Rebuilds m_button_dirs from scratch. Scale, rotation and zoom are reset first because
        /// world corners depend on them, and a scaled or rotated button would report shifted
        /// corners.
        /// </summary>
        public void FindYourNeighbors()
        {
            m_button_dirs.Clear();

            //reset scales before doing this
            for (int i = 0; i < m_display_btns.Count; i++)
            {
                var rt = m_display_btns[i].GetComponent<RectTransform>();
                var anim_sys = m_display_btns[i].GetComponent<OverlapingButtonAnimationSystem>();
                rt.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                rt.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                if (anim_sys != null)
                {
                    anim_sys.ResetZoom();
                }
            }

            for (int cur_idx = 0; cur_idx < m_display_btns.Count; cur_idx++)
            {
                ButtonDirs dirs = new ButtonDirs();

                // Up and down search along y, cutting off at this button's top or bottom edge.
                // Right and left search along x, cutting off at its right or left edge. Each
                // direction first searches one side, including the same column or row, and tries
                // the other side only if that finds nothing.
                var cur_rt = m_display_btns[cur_idx].GetComponent<RectTransform>();

                //up - prioritize y spatial first, high limit
                dirs.up = find_neighbor(cur_idx,
                    -1, true,
                    1, false,
                    false,
                    false, 0.0f,
                    true, get_ul_corner_pos(cur_rt).y);
                // Example: from a button with top-left (100, 200), the first up pass accepts a
                // button at (100, 260), since x matches and y is more than 10 higher. It rejects
                // one at (150, 260) as lying to the right; this second, rightward pass would
                // accept it.
                if (dirs.up == -1)
                {
                    //try moving right and left
                    dirs.up = find_neighbor(cur_idx,
                        1, true,
                        1, false,
                        false,
                        false, 0.0f,
                        true, get_ul_corner_pos(cur_rt).y);
                }

                //down - prioritize y spatial first, low limit
                dirs.down = find_neighbor(cur_idx,
                    1, true,
                    -1, false,
                    false,
                    false, 0.0f,
                    true, get_lr_corner_pos(cur_rt).y);
                // Down cuts off at the bottom edge, so a candidate's top must sit below this
                // button's bottom, plus the slack, to count.
                if (dirs.down == -1)
                {
                    //try moving right and left
                    dirs.down = find_neighbor(cur_idx,
                        -1, true,
                        -1, false,
                        false,
                        false, 0.0f,
                        true, get_lr_corner_pos(cur_rt).y);
                }

                //right - prioritize x spatial first, low limit
                dirs.right = find_neighbor(cur_idx,
                    1, false,
                    1, true,
                    true,
                    true, get_lr_corner_pos(cur_rt).x,
                    false, 0.0f);
                // A candidate's left edge must exceed this button's right edge minus 1, so buttons
                // overlapping it horizontally are skipped. The first pass takes the same row or
                // higher; this fallback looks at lower rows.
                if (dirs.right == -1)
                {
                    //try moving right and left
                    dirs.right = find_neighbor(cur_idx,
                        1, false,
                        -1, true,
                        true,
                        true, get_lr_corner_pos(cur_rt).x,
                        false, 0.0f);
                }

                //left - prioritize x spatial first, high limit
                dirs.left = find_neighbor(cur_idx,
                    -1, false,
                    1, true,
                    true,
                    true, get_ul_corner_pos(cur_rt).x,
                    false, 0.0f);
                // Left cuts off at this button's own left edge, so any candidate starting to its
                // left qualifies; the fallback again turns to lower rows.
                if (dirs.left == -1)
                {
                    //try moving right and left
                    dirs.left = find_neighbor(cur_idx,
                        -1, false,
                        -1, true,
                        true,
                        true, get_ul_corner_pos(cur_rt).x,
                        false, 0.0f);
                }

                // Added in button order, which keeps m_button_dirs index-aligned with
                // m_display_btns.
                m_button_dirs.Add(dirs);
            }
        }
        //
        //Selection
        //

        public System.Collections.IEnumerator TransitionOn()
        {
            // Plays VisualTransitionOn on every button, staggered when cascading; the grid has no
            // controller animation of its own.
            if(m_cascades_on)
            {
                yield return AnimationHelper.CascadeTransition(m_anim_sys, m_display_btns, no_controller_animation, "VisualTransitionOn", m_cascades_on_delay);
            }
            else
            {
                yield return AnimationHelper.ParallelTransition(m_anim_sys, m_display_btns, no_controller_animation, "VisualTransitionOn");
            }
        }

        public System.Collections.IEnumerator TransitionOff()
        {
            //slightly customized list depending on if selected idx cascades in or not
            List<TVisual> temp_list = new List<TVisual>(m_display_btns);
            if (m_selected_data_idx < temp_list.Count)
            {
                temp_list.RemoveAt(m_selected_data_idx);
            }

            if (m_cascades_off)
            {
                // m_selected_trans_off chooses between the full list and the copy without the
                // selected button.
                yield return AnimationHelper.CascadeTransition(m_anim_sys, m_selected_trans_off ? m_display_btns : temp_list, no_controller_animation, "VisualTransitionOff", m_cascades_off_delay);
            }
            else
            {
                yield return AnimationHelper.ParallelTransition(m_anim_sys, m_selected_trans_off ? m_display_btns : temp_list, no_controller_animation, "VisualTransitionOff");
            }
        }

        /// <summary>
        /// Controller step handed to AnimationHelper where other controllers pass their own
        /// transition; it yields null once and ends.
        /// </summary>
        private System.Collections.IEnumerator no_controller_animation()
        {
            yield return null;
        }
    }
}
