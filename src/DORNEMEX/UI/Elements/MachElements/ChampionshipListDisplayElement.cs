/*
 * Displays one championship tile: title, series name, logos, placement, points and completion as
 * text plus a fill bar. SetData stores the data, sets the logos and visual state and redraws once.
 * After that, Update redraws every frame from the same data, so the text follows changes in the
 * bound object and the title colour follows the animation system's zoom. Selection lives in the
 * overlapping-button animation system, which Start initialises. SetData expects non-null data,
 * while the redraw path substitutes blanks for null.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements {
    public class ChampionshipListDisplayElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {
        [SerializeField] private TMPro.TextMeshProUGUI m_title_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_series_name_text;
        [SerializeField] private UnityEngine.UI.Image[] m_logos;
        [SerializeField] private UnityEngine.UI.Image m_deselected_background;
        [SerializeField] private TMPro.TextMeshProUGUI m_place_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_place_label;
        [SerializeField] private TMPro.TextMeshProUGUI m_points_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_points_label;
        [SerializeField] private TMPro.TextMeshProUGUI m_percent_complete_text;
        [SerializeField] private FillBar m_fillbar;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        IMachMenuButtonDisplayable m_data = null;

        /// <summary>
        /// Regular and disabled states behave the same here; both deselect the animation system.
        /// </summary>
        void set_state_to_regular(bool instant) {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        void set_state_to_disabled(bool instant) {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        void set_state_to_selected(bool instant) {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }

        void set_state_to_deselected() {
            if (!m_data.IsEnabled())
                set_state_to_disabled(false);
            else
                set_state_to_regular(false);
        }

        /// <summary>
        /// The text fields and fill bar are optional and skipped when unassigned; the place and
        /// points labels are toggled alongside their texts.
        /// </summary>
        void update_helper(string title, string series_name, bool use_small_bar, int place, int race_count, int race_total, int points) {
            if (null != m_title_text) {
                m_title_text.text = title;
            }

            if (null != m_series_name_text) {
                m_series_name_text.text = series_name;
            }

            if (null != m_place_text) {
                //if we have a place, we should set it.
                if (place > 0) {
                    // A place of 3 becomes the ordinal of 3; a place of 0 or below blanks the text
                    // and hides the label.
                    m_place_text.text = DORNEMEX.Utility.StringUtil.MakeOrdinalString(place);
                    m_place_label.gameObject.SetActive(true);
                } else {
                    m_place_text.text = "";
                    m_place_label.gameObject.SetActive(false);
                }
            }

            if (null != m_points_text) {
                //if we have points, we should set it
                if (points > 0) {
                    // Points of 0 or below blank the text and hide the label, the same way an
                    // empty place does.
                    m_points_text.text = points.ToString();
                    m_points_label.gameObject.SetActive(true);
                } else {
                    m_points_text.text = "";
                    m_points_label.gameObject.SetActive(false);
                }
            }

            // Completion only shows when the total is positive. 3 of 8 races passes 0.375 to
            // MakePercentageString and fills 3/8 of the bar. A total of 0 blanks the percentage
            // and hides the bar rather than dividing by zero.
            if (race_total > 0) {
                if (m_percent_complete_text != null) {
                    m_percent_complete_text.text = $"{DORNEMEX.Utility.StringUtil.MakePercentageString((float)race_count / race_total)} Complete";
                }

                if (m_fillbar != null) {
                    m_fillbar.gameObject.SetActive(true);
                    m_fillbar.SetFillBar(race_count, race_total);
                }
            } else {
                if (m_percent_complete_text != null) {
                    m_percent_complete_text.text = "";
                }
                if (m_fillbar != null) {
                    m_fillbar.gameObject.SetActive(false);
                }
            }

            // The grayscale material is reassigned on every redraw, including each frame from
            // Update.
            m_deselected_background.material = MachStyleSupplier.grayscaleUIMaterial;
        }

        void do_update() {
            if (null != m_data) {
                // Maps the getters: GetLabel to series name, GetInt to place, GetInt2 and GetInt3
                // to races done and total, and GetInt4 to points.
                update_helper(m_data.GetTitle(), m_data.GetLabel(), m_data.GetBool(), m_data.GetInt(), m_data.GetInt2(), m_data.GetInt3(), m_data.GetInt4());
            } else {
                update_helper("", "", true, 0, 0, 0, 0);
            }

            // Color.Lerp clamps its factor to 0..1. A zoom of 0 gives the plain title colour, 1
            // gives the selected colour, and 0.5 gives the midpoint.
            if (null != m_title_text)
                m_title_text.color = Color.Lerp(
                                         MachStyleSupplier.tileTitleTextColor,
                                         MachStyleSupplier.tileTitleSelectedTextColor,
                                         m_overlaping_button_anim_sys.GetZoomAmt()
                                     );
        }

        private void Start() {
            m_overlaping_button_anim_sys.Init();
        }

        /// <summary>
        /// Redrawing each frame keeps the title colour in step with the zoom animation as it plays.
        /// </summary>
        private void Update() {
            do_update();
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data) {
            m_data = data;

            Sprite logo = m_data.GetImage();

            // With a sprite, every logo image gets the same one and is shown; with no sprite, all
            // of them are hidden.
            if (logo != null)
                Array.ForEach(m_logos, image => { image.sprite = logo; image.gameObject.SetActive(true); });
            else
                Array.ForEach(m_logos, image => image.gameObject.SetActive(false));


            // The selected flag is read back from the animation system, so a rebound selected tile
            // stays selected; otherwise the tile snaps instantly to regular.
            if (m_data.IsEnabled()) {
                if (m_overlaping_button_anim_sys.GetSelected())
                    set_state_to_selected(false);
                else
                    set_state_to_regular(true);
            } else {
                set_state_to_disabled(true);
            }

            gameObject.SetActive(m_data.IsVisible());

            do_update();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled() {
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable() {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible() {
            return m_data.IsVisible();
        }
    }
}
