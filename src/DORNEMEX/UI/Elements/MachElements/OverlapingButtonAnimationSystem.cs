/*
 * Animates a tile or button between its idle and selected looks, driven by one selection amount
 * from 0 to 1. Init must run first: it reads the RectTransform size to work out how far the button
 * grows, places the labels and applies amount 0 without reordering siblings. SetSelected sets the
 * target and reverses or advances the scaler Animators. Update then moves m_last_known_zoom_amt
 * toward 1 or 0, smooths it and passes it to set_selected_style. That method fades, recolours,
 * scales and slides the labels, and changes sibling order and shadow when 0.5 is crossed.
 * OnInteracted starts a short bloop that only rescales and pauses selection progress until it
 * ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class OverlapingButtonAnimationSystem : AMachVisual
    {
        /// <summary>
        /// Durations in seconds for the bloop, the rise to selected and the fall back to idle.
        /// Update divides Time.deltaTime by these, so at 60 fps the rise takes about 4 frames and
        /// the fall about 10.
        /// </summary>
        const float ZOOM_BUTTON_TIME_BLOOP = 0.135f;
        const float ZOOM_BUTTON_TIME_UP    = 0.06f;
        const float ZOOM_BUTTON_TIME_DOWN  = 0.16f;

        /// <summary>
        /// Extra size in units that a fully selected button gains in height, and in width when x
        /// scales separately. Init also uses it as the label offset.
        /// </summary>
        const float SELECTED_EXTRA_PADDING = 20f;

        /// <summary>
        /// Animator playback speeds: selection plays forward at normal rate, and deselection plays
        /// backward three times as fast.
        /// </summary>
        const float ZOOM_UP_SPEED      = 1f;
        const float ZOOM_DOWN_SPEED    = -3f;

        const float DESELECTED_ALPHA   = 0.95f;
        const float SELECTED_ALPHA     = 1f;

        [SerializeField] ButtonStyle m_button_style       = ButtonStyle.TILE;
        [SerializeField] TextMeshProUGUI m_label_text         = null;
        [SerializeField] TextMeshProUGUI m_sublabel_text      = null;
        [SerializeField] bool m_has_sublabel              = false;
        [SerializeField] CanvasGroup m_sublabel_canvas_group  = null;
        [SerializeField] RectTransform m_labels_rect          = null;

        [SerializeField] Image m_selected_background      = null;
        [SerializeField] CanvasGroup m_selected_canvas_group  = null;

        [SerializeField] GameObject m_shadow              = null;

        [SerializeField] CanvasGroup m_image_selected     = null;
        [SerializeField] CanvasGroup m_image_deselected   = null;

        [SerializeField] Animator[] m_button_scaler_anims = null;
        [SerializeField] bool m_scale_based_on_x_seperate = false;
        [SerializeField] RectTransform [] m_rects_that_scale_ignoring_seperate_x = null;
        [SerializeField] RectTransform [] m_rects_that_retain_scale_ignoring_seperate_x = null;
        [SerializeField] RectTransform m_hierachy_transform_override = null;
        
        [SerializeField] Image [] m_selection_colorized_images = null;
        [SerializeField] CanvasGroup [] m_extra_canvas_groups_that_fade = null;
        [SerializeField] TextMeshProUGUI [] m_extra_label_texts = null;
        [SerializeField] Image [] m_recolorizing_icons = null;

        /// <summary>
        /// Hash of the Animator float parameter that set_anim_speed writes.
        /// </summary>
        int ButtonZoomSpeed                               = Animator.StringToHash( "PlaybackSpeed" );
        bool m_is_selected                                = false;
        bool m_is_interacting                             = false;

        Vector2 m_labels_orig_pos                         = Vector2.zero;
        Vector2 m_labels_end_pos                          = Vector2.zero;

        /// <summary>
        /// m_bloop_zoom_amt is the 0–1 progress of the interaction bloop. m_last_known_zoom_amt is
        /// the raw selection progress. m_visual_zoom_amt is the smoothed amount last passed to
        /// set_selected_style and returned by GetZoomAmt.
        /// </summary>
        float m_bloop_zoom_amt                            = 0f;
        float m_last_known_zoom_amt                       = 0f;
        float m_visual_zoom_amt                           = 0f;

        RectTransform m_rect_trans                        = null;

        /// <summary>
        /// Growth factors set by Init. For example, a height of 80 gives (80 + 20) / 80 - 1 = 0.25,
        /// so full selection scales to 1.25.
        /// </summary>
        float m_amt_to_grow                               = 0f;
        float m_amt_to_grow_special_x                     = 0f;
        
        public enum ButtonStyle                           { TILE, BUTTON };

        /// <summary>
        /// Record which side of 0.5 the amount was last on, so sibling reordering and the shadow
        /// toggle happen once per crossing rather than every frame. Both start false, so the first
        /// call away from 0.5 picks a side.
        /// </summary>
        bool m_is_drawing_last                            = false;
        bool m_is_drawing_first                           = false;

        #region Utility Functions
        /// <summary>
        /// Sets the speed on each active scaler Animator, then replays layer 0's current state at
        /// its present normalized time. A change of direction therefore continues from the current
        /// pose. The time is clamped to 0.01–0.99 so the replay starts inside the clip.
        /// </summary>
        void set_anim_speed( float speed ) {
            for (int i = 0; i < m_button_scaler_anims.Length; i++) {
                if ( m_button_scaler_anims[i] != null && m_button_scaler_anims[i].isActiveAndEnabled ) {
                    var normalized_time = m_button_scaler_anims[i].GetCurrentAnimatorStateInfo(0).normalizedTime;

                    m_button_scaler_anims[i].SetFloat(ButtonZoomSpeed, speed);
                    if (normalized_time <= 0.01f) {
                        normalized_time = 0.01f;
                    }
                    if (normalized_time >= 0.99f) {
                        normalized_time = 0.99f;
                    }
                    if(m_button_scaler_anims[i].isActiveAndEnabled) {
                        m_button_scaler_anims[i].Play(0, 0, normalized_time);
                    }
                }
            }
        }

        // ------ COLORS / ALPHAS ------/
        void set_selected_style(float amount, bool is_init) {
            // Applies every visual that depends on the selection amount, where 0 is idle and 1 is
            // fully selected. Fades use the amount directly, while the selected and deselected
            // images cross-fade: at 0.3 the selected image has alpha 0.3 and the deselected one
            // 0.7. is_init suppresses sibling reordering but not the shadow toggle.
            m_visual_zoom_amt = amount;
            
            // Selected Background
            if (m_selected_background != null) {
                var temp_color = m_selected_background.color;
                temp_color.a = amount;
                m_selected_background.color = temp_color;
            }

            // Selected Canvas Group
            if (m_selected_canvas_group != null) {
                m_selected_canvas_group.alpha = amount;
            }

            // Selectd Canvas Group "Extras"
            for (int i = 0; i < m_extra_canvas_groups_that_fade.Length; i++) {
                if ( m_extra_canvas_groups_that_fade[i] != null ) {
                    m_extra_canvas_groups_that_fade[i].alpha = amount;
                }
            }
            
            // Image Selected
            if (m_image_selected != null) {
                m_image_selected.alpha = amount;
            }

            // Image Deselected
            if(m_image_deselected != null) {
                m_image_deselected.alpha = 1f - amount;
            }
            
            var color = MachStyleSupplier.tileBackgroundColor;
            // TILE blends between the tile background colours and any other style between the
            // button colours. The result goes to every image in m_selection_colorized_images.
            if( m_button_style == ButtonStyle.TILE) {
                color = Color.Lerp(MachStyleSupplier.tileBackgroundColor, MachStyleSupplier.tileBackgroundSelectedColor, amount);
            }
            else {
                color = Color.Lerp(MachStyleSupplier.buttonColor, MachStyleSupplier.buttonSelectedColor, amount);
            }

            for (int i = 0; i < m_selection_colorized_images.Length; i++) {
                if ( m_selection_colorized_images[i] != null ) {
                    m_selection_colorized_images[i].color = color;
                }
            }

            Color temp_text_color;
            // The label, extra labels and recolouring icons share one text colour, lerped by the
            // same amount.
            if ( m_button_style == ButtonStyle.TILE ) {
                temp_text_color = Color.Lerp( MachStyleSupplier.tileTitleTextColor, MachStyleSupplier.tileTitleSelectedTextColor, amount );
            } else {
                temp_text_color = Color.Lerp( MachStyleSupplier.mainTextColor, MachStyleSupplier.mainTextColorSelected, amount );
            }

            // Label Text
            if (m_label_text != null) {
                m_label_text.color = temp_text_color;
            }

            // Extra Label Texts
            for (int i = 0; i < m_extra_label_texts.Length; i++) {
                if ( m_extra_label_texts[i] != null ) {
                    m_extra_label_texts[i].color = temp_text_color;
                }
            }

            // Recoloring Icons
            for ( int i = 0; i < m_recolorizing_icons.Length; i++ ) {
                if ( m_recolorizing_icons[i] != null ) {
                    m_recolorizing_icons[ i ].color = temp_text_color;
                }
            }

            // Sub Label Text
            if (m_sublabel_text != null) {
                // The sublabel colour does not follow the amount; each call sets it to the
                // selected tile title colour.
                m_sublabel_text.color = MachStyleSupplier.tileTitleSelectedTextColor;
            }

            // Scale
            scale_button_amount(amount);
            move_button_amount(amount);

            // Sub Label Alpha and Position
            if (m_sublabel_canvas_group != null) {
                // Without a sublabel the group stays hidden; with one it fades in along a
                // smoothstep curve.
                m_sublabel_canvas_group.alpha = m_has_sublabel ? Mathf.SmoothStep(0f, 1f, amount) : 0f; ;
            }

            if (m_labels_rect != null && m_sublabel_text != null) {
                var pos = m_labels_orig_pos;
                // With a sublabel, the labels slide from the Init offset (0, 20) down to (0, 0) as
                // the amount rises. Without one they stay at (0, 20).
                if(m_has_sublabel) {
                    pos = Vector2.Lerp(m_labels_orig_pos, m_labels_end_pos, amount);
                }
                m_labels_rect.anchoredPosition = pos;
            }

            // Above 0.5 the button moves to the end of its parent, so it draws over overlapping
            // neighbours, and its shadow is shown. Below 0.5 it moves to the front of the sibling
            // list and loses the shadow. At exactly 0.5 neither branch runs. When the override
            // transform is set, it is moved instead of this one.
            if ( amount > 0.5f && !m_is_drawing_last ) {
                m_is_drawing_last = true;
                m_is_drawing_first = false;

                if(!is_init) {
                    if ( m_hierachy_transform_override != null ) {
                        m_hierachy_transform_override.SetAsLastSibling();
                    }
                    else {
                        transform.SetAsLastSibling();
                    }
                }
                

                if (m_shadow != null) {
                    m_shadow.SetActive( true );
                }
            }
            if( amount < 0.5f && !m_is_drawing_first ) {
                m_is_drawing_last = false;
                m_is_drawing_first = true;

                if(!is_init) {
                    if( m_hierachy_transform_override != null ) {
                        m_hierachy_transform_override.SetAsFirstSibling();
                    }
                    else {
                        transform.SetAsFirstSibling();
                    }
                }
                
                if (m_shadow != null) {
                    m_shadow.SetActive( false );
                }
            }
        }

        /// <summary>
        /// Scales by 1 + growth × amount, and does nothing before Init sets m_rect_trans. With
        /// separate x, the root's x uses the width factor and the children are counter-scaled. For
        /// factors 0.25 and 0.1 at amount 1, the root is (1.1, 1.25). The first list gets x
        /// 1.25/1.1 ≈ 1.14, so its net scale is a uniform 1.25. The second list gets y 1.1/1.25 =
        /// 0.88, so its net scale is a uniform 1.1.
        /// </summary>
        void scale_button_amount(float amount)
        {
            if (m_rect_trans != null)
            {
                var amt = 1f + m_amt_to_grow * amount;
                var spec_amt = 1f + m_amt_to_grow_special_x * amount;

                m_rect_trans.localScale = new Vector3((m_scale_based_on_x_seperate ? spec_amt : amt), amt, amt);
                
                if(m_scale_based_on_x_seperate) {
                    for (int i = 0; i < m_rects_that_scale_ignoring_seperate_x.Length; i++) {
                        if ( m_rects_that_scale_ignoring_seperate_x[i] != null ) {
                            m_rects_that_scale_ignoring_seperate_x[i].localScale = new Vector3(amt/spec_amt, 1f, 1f);
                        }
                    }

                    for (int i = 0; i < m_rects_that_retain_scale_ignoring_seperate_x.Length; i++) {
                        if ( m_rects_that_retain_scale_ignoring_seperate_x[i] != null ) {
                            m_rects_that_retain_scale_ignoring_seperate_x[i].localScale = new Vector3(1f, spec_amt / amt, 1f);
                        }
                    }
                }
            }
        }

        void move_button_amount(float amount) {
            
        }
        #endregion

        #region Entity System
        
        public bool GetSelected()
        {
            return m_is_selected;
        }

        /// <summary>
        /// Update reads the flag and animates the style toward the new end. With instant, the
        /// progress jumps straight to 0 or 1, the style is applied at once and the Animators are
        /// set to the matching end of their clip.
        /// </summary>
        public void SetSelected( bool is_selected, bool instant )
        {
            m_is_selected = is_selected;

			set_anim_speed( is_selected ? ZOOM_UP_SPEED : ZOOM_DOWN_SPEED );

            if ( instant ) {
                m_last_known_zoom_amt = is_selected ? 1f : 0f;
                set_selected_style(m_last_known_zoom_amt, false);
                for(int i = 0; i < m_button_scaler_anims.Length; i++) {
                    if ( m_button_scaler_anims[i] != null && m_button_scaler_anims[i].isActiveAndEnabled) {
                        m_button_scaler_anims[i].Play(0, 0, is_selected ? 1f : 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the bloop that Update runs over ZOOM_BUTTON_TIME_BLOOP. The coroutine itself
        /// waits for MachStyleSupplier.bloopTime, which is a separate value.
        /// </summary>
        public IEnumerator OnInteracted()
        {
            m_is_interacting = true;
            m_bloop_zoom_amt = 0f;
            yield return new WaitForSeconds(MachStyleSupplier.bloopTime );
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Returns the smoothed amount last applied, not the raw progress.
        /// </summary>
        public float GetZoomAmt( ) {
            return m_visual_zoom_amt;
        }

        /// <summary>
        /// Only zeroes the progress counter, without restyling. If the button is selected, Update
        /// then replays the rise from 0; otherwise nothing changes until the next selection.
        /// </summary>
        public void ResetZoom() {
            m_last_known_zoom_amt = 0f;
        }

        public void Init()
        {
            m_rect_trans   = GetComponent<RectTransform>();


            // Width and height must be nonzero, since each factor divides by its own dimension.
            m_amt_to_grow  = ( ( m_rect_trans.sizeDelta.y + SELECTED_EXTRA_PADDING ) / m_rect_trans.sizeDelta.y ) - 1f;
            m_amt_to_grow_special_x = ( ( m_rect_trans.sizeDelta.x + SELECTED_EXTRA_PADDING ) / m_rect_trans.sizeDelta.x ) - 1f;

            // The labels start at the origin. The style call at the end of Init then moves them 20
            // units up to m_labels_orig_pos when a sublabel text exists.
            if(m_labels_rect != null) {
                m_labels_rect.anchoredPosition = new Vector2(0f, 0f);
                m_labels_orig_pos = new Vector2(0f, SELECTED_EXTRA_PADDING);
                m_labels_end_pos = new Vector2(0f, 0f);
            }
            
            m_is_interacting                          = false;
            m_bloop_zoom_amt                          = 0f;

            // is_init keeps this first style pass from reordering siblings. It still hides the
            // shadow and marks the button as drawing first.
            set_selected_style(0f, true);
        }

        #endregion Public Functions

        #region Overriden Functions
        void Update()
        {
            // While the bloop runs, selection progress is paused and only the scale is animated.
            // Progress rises from 0 to 1 over 0.135 s. The scale sample smoothsteps from 0.8 down
            // to 0.5 over the first fifth and from 0.5 up to 1 over the rest, so at progress 0.1
            // it is SmoothStep(0.8, 0.5, 0.5) = 0.65.
            if( m_is_interacting ) {
                m_bloop_zoom_amt += Time.deltaTime / ZOOM_BUTTON_TIME_BLOOP;
                // On completion the scale is set to the full selected size, and this frame's
                // selection update is skipped.
                if(m_bloop_zoom_amt >= 1f) {
                    m_bloop_zoom_amt = 1f;
                    m_is_interacting = false;
                    scale_button_amount(1f);
                    return;
                }

                var sample_val = 1f;

                if (m_bloop_zoom_amt < 0.2f) {
                    sample_val = Mathf.SmoothStep(0.8f, 0.5f, m_bloop_zoom_amt / 0.2f);
                } else {
                    sample_val = Mathf.SmoothStep(0.5f, 1.0f, (m_bloop_zoom_amt-0.2f) / 0.8f);
                }

                scale_button_amount(sample_val);
            }
            else {
                if (m_is_selected) {
                    // Progress is clamped at 1 and smoothed before use. Once it reaches 1,
                    // set_selected_style is no longer called.
                    if (m_last_known_zoom_amt < 1f) {
                        m_last_known_zoom_amt += Time.deltaTime / ZOOM_BUTTON_TIME_UP;
                        if (m_last_known_zoom_amt > 1f) {
                            m_last_known_zoom_amt = 1f;
                        }

                        var lerp_amt = Mathf.SmoothStep(0f, 1f, m_last_known_zoom_amt);

                        set_selected_style(lerp_amt, false);
                    }
                }
                else {
                    // The fall works the same way: it takes ZOOM_BUTTON_TIME_DOWN and is clamped
                    // at 0.
                    if (m_last_known_zoom_amt > 0f) {
                        m_last_known_zoom_amt -= Time.deltaTime / ZOOM_BUTTON_TIME_DOWN;
                        if (m_last_known_zoom_amt < 0f) {
                            m_last_known_zoom_amt = 0f;
                        }

                        var lerp_amt = Mathf.SmoothStep(0f, 1f, m_last_known_zoom_amt);

                        set_selected_style(lerp_amt, false);
                    }
                }
            }
        }



        #endregion
    }
}
