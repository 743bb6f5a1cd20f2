/*
 * Runs a two-stage swatch picker: first a color column, then for most palettes a shade column,
 * driven by up/down and accept/back input. Init must run once first; it builds the scroll
 * animations, measures swatch heights, creates the swatch objects and precomputes one padded list
 * per palette. ModifyPaintColor then opens the picker for a given color, and the input handlers
 * move m_state from COLOR_PICKER to SHADE_PICKER and finally to DONE, which DonePicking reports.
 * Every handler reads and writes m_state and m_color_selected. The palette type and rainbow flag
 * of m_color_selected decide which precomputed list get_color_data_elements hands to the
 * controllers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    using Elements.MachElements;
    using DORNEMEX;
    using DORNEMEX.AudioSystem;

    public class ColorPicker : MonoBehaviour
    {
        /// <summary>
        /// COLOR_PICKER is the state while the color column takes input and SHADE_PICKER while the
        /// shade column does. DONE is set only after an accept or cancel closing animation has
        /// finished; UpPressed and DownPressed ignore it.
        /// </summary>
        enum CPState { COLOR_PICKER, SHADE_PICKER, DONE };

        /// <summary>
        /// All controllers in each array are moved in lockstep, and index 0 is the one queried for
        /// the selected id, wrap checks and element count, so it must exist.
        /// </summary>
        [SerializeField]
        ColorPickerVerticalMenuController[] m_color_picker;
        [SerializeField]
        ColorPickerVerticalMenuController[] m_shade_picker;
        /// <summary>
        /// Null entries are allowed; Init skips them when tinting.
        /// </summary>
        [SerializeField]
        Image[] m_selection_bars;
        /// <summary>
        /// Index 1 of each attach point array receives big swatches and every other index receives
        /// regular ones. Init reads the layout spacing of color attach points 0 and 1, so the color
        /// array needs at least two entries.
        /// </summary>
        [SerializeField]
        GameObject[] m_color_picker_attach_point;
        [SerializeField]
        GameObject[] m_shade_picker_attach_point;
        [SerializeField]
        GameObject m_color_swatch_regular = null;
        [SerializeField]
        GameObject m_color_swatch_big = null;
        [SerializeField]
        Animator m_anim = null;
        /// <summary>
        /// Index 1 of each scroll list array moves by middle_scroll_amount and every other index by
        /// upper_lower_scroll_amount, matching the big and regular swatch columns.
        /// </summary>
        [SerializeField]
        RectTransform[] m_color_scroll_lists = null;
        [SerializeField]
        RectTransform[] m_shade_scroll_lists = null;

        /// <summary>
        /// Last usable index of the active list. AcceptButtonPressed treats selecting this index as
        /// the toggle between default and rainbow colors rather than as a final pick, except for
        /// Skin.
        /// </summary>
        int m_current_max_colors = 0;

        const bool NOT_SKIPPABLE = false;
        const bool NOT_LOOPING = false;

        const string ANIM_STATE_REVEAL_COLORS = "ColorPicker_RevealColors";
        const string ANIM_STATE_REVEAL_SHADES = "ColorPicker_RevealShades";
        const string ANIM_STATE_BACK_TO_COLORS = "ColorPicker_BackToColors";
        const string ANIM_STATE_BACK_OUT_FROM_COLORS = "ColorPicker_BackOutFromColors";
        const string ANIM_STATE_BACK_OUT_FROM_SHADES = "ColorPicker_BackOutFromShades";

        /// <summary>
        /// Shade index used whenever a new color is picked or the color changed before the shade
        /// column opens. With 15 shades, indices 0 to 14, it is the middle one.
        /// </summary>
        const int CENTER_SHADE_ASSUMPTION = 7;

        CPState m_state = CPState.COLOR_PICKER;

        List<MachColorSwatchListDataElement> m_eye_colors;
        List<MachColorSwatchListDataElement> m_skin_tones;
        List<MachColorSwatchListDataElement> m_hair_custom_colors;
        List<MachColorSwatchListDataElement> m_hair_default_colors;
        List<MachColorSwatchListDataElement> m_outfit_colors;
        List<MachColorSwatchListDataElement> m_car_colors;
        List<MachColorSwatchListDataElement> m_paint_kit_colors;

        // Start with these values as defaults, which will also be in our end results in color_selected unless the user modifies anything
        DORNEMEXColorPickerColor m_color_selected = new DORNEMEXColorPickerColor(18, 18, PaletteType.PaintKit, true);
        /// <summary>
        /// Copy of the selection with its shading index forced to 18, refreshed in ModifyPaintColor
        /// and each time the shade column opens.
        /// </summary>
        DORNEMEXColorPickerColor m_color_selected_no_shade = new DORNEMEXColorPickerColor(18, 18, PaletteType.PaintKit, true);

        /// <summary>
        /// Snapshot taken in ModifyPaintColor. cancel_paint_swatches writes these three values
        /// back, so backing out of the color column returns color, shade and rainbow flag to their
        /// state on entry.
        /// </summary>
        int m_original_color_modified_idx = 0;
        int m_original_shade_modified_idx = 0;
        bool m_original_color_was_custom = false;
        /// <summary>
        /// Color and shade seen at the last color-column setup. modify_paint_shade keeps
        /// m_last_shade_modified_idx only while the color index still matches
        /// m_last_color_modified_idx, and otherwise starts at the center shade.
        /// </summary>
        int m_last_color_modified_idx = 0;
        int m_last_shade_modified_idx = 0;
        DORNEMEXAnimationSystem m_anim_system;

        // ANIM STUFF
        float upper_lower_scroll_amount = 0;
        /// <summary>
        /// Signed offsets set by pick_color or pick_shade just before a scroll animation starts.
        /// The scroll callbacks scale them by a factor easing from 1 to 0, so a column starts
        /// displaced and slides back to rest.
        /// </summary>
        float middle_scroll_amount = 0;
        /// <summary>
        /// Distance for one item in the regular columns: regular swatch height plus layout spacing,
        /// measured once in Init. MIDDLE_LIST_SCROLL_AMT is the same for the big swatch column.
        /// </summary>
        float UPPER_LOWER_LIST_SCROLL_AMT = 0;
        float MIDDLE_LIST_SCROLL_AMT = 0;
        const float ONE_ITEM_TIME_TO_SCROLL = 0.125f;
        const float FULL_LIST_TIME_TO_SCROLL = 0.125f;
        /// <summary>
        /// Built in Init. The two color sequences call color_scroll_list_anim and the two shade
        /// sequences call shade_scroll_list_anim; pick_color and pick_shade stop both sequences of
        /// their column before starting one.
        /// </summary>
        DORNEMEXAnimSequence color_one_item_scroll_anim = null;
        DORNEMEXAnimSequence color_full_list_scroll_anim = null;
        DORNEMEXAnimSequence shade_one_item_scroll_anim = null;
        DORNEMEXAnimSequence shade_full_list_scroll_anim = null;
        // END ANIM STUFF

        int find_largest_color_list()
        {
            // The palette length is counted as the longest palette plus one slot for the default
            // option. It sizes every padded list and the number of swatch objects in each color
            // column; for example, a longest palette of 20 gives 21 entries everywhere.
            return Mathf.Max(
                MachStyleSupplier.eyeDefaultsPalette.Length,
                MachStyleSupplier.skinPalette.Length,
                MachStyleSupplier.skinPalette.Length,
                MachStyleSupplier.hairDefaultsPalette.Length,
                MachStyleSupplier.outfitDefaultsPalette.Length,
                MachStyleSupplier.carDefaultsPalette.Length,
                MachStyleSupplier.paintKitPalette.Length)
            + 1; // +1 for our special default option at the end of the list!
        }

        /// <summary>
        /// Builds exactly max_colors entries with ids "0" to max_colors-1. Indices below the
        /// palette length copy palette colors. The entry at the palette length becomes a rainbow
        /// swatch, or a hair-texture swatch if only can_have_hairtone is set, and it reuses the
        /// last palette color. The rest are white and not clickable. Example: a 3-color palette,
        /// max 5, rainbow allowed gives colors at 0 to 2, rainbow at 3 and padding at 4. An empty
        /// palette with either flag set indexes -1 and throws.
        /// </summary>
        List<MachColorSwatchListDataElement> get_padded_color_list(int max_colors, Color[] starting_colors, bool can_have_rainbow, bool can_have_hairtone)
        {
            List<MachColorSwatchListDataElement> out_list = new List<MachColorSwatchListDataElement>();
            for (int i = 0; i < max_colors; ++i)
            {
                if (can_have_rainbow && i == starting_colors.Length)
                {
                    out_list.Add(new MachColorSwatchListDataElement(i + "", starting_colors[starting_colors.Length - 1],
                        is_rainbow: true, is_hair_texture: false, is_clickable: true));
                }
                else if (can_have_hairtone && i == starting_colors.Length)
                {
                    out_list.Add(new MachColorSwatchListDataElement(i + "", starting_colors[starting_colors.Length - 1],
                        is_rainbow: false, is_hair_texture: true, is_clickable: true));
                }
                else if (i < starting_colors.Length)
                {
                    out_list.Add(new MachColorSwatchListDataElement(i + "", starting_colors[i],
                        is_rainbow: false, is_hair_texture: false, is_clickable: true));
                }
                else
                {
                    // Padding keeps every palette list the same length, so it lines up with the
                    // fixed number of swatch objects created under each color attach point.
                    out_list.Add(new MachColorSwatchListDataElement(i + "", Color.white,
                        is_rainbow: false, is_hair_texture: false, is_clickable: false));
                }
            }
            return out_list;
        }

        /// <summary>
        /// Must run once before ModifyPaintColor. It builds the four scroll sequences, measures
        /// per-item scroll distances from the swatch prefabs, creates swatch objects under every
        /// attach point, precomputes the padded palette lists and leaves all controllers inactive.
        /// The custom list is built from the paint kit palette with a hair-texture entry, and
        /// get_color_data_elements returns it for eye, hair, outfit and car whenever rainbow_color
        /// is set.
        /// </summary>
        public void Init(DORNEMEXAnimationSystem anim_system)
        {
            m_anim_system = anim_system;

            // Each sequence wraps one over-time action that calls a scroll callback with progress
            // from 0 to 1.
            List<IAnimatableSequenceBlock> one_item_color_anim = new List<IAnimatableSequenceBlock>();
            one_item_color_anim.Add(new DORNEMEXAnimSequenceActionOverTime(ONE_ITEM_TIME_TO_SCROLL, color_scroll_list_anim));
            color_one_item_scroll_anim = new DORNEMEXAnimSequence(one_item_color_anim);

            List<IAnimatableSequenceBlock> full_list_color_anim = new List<IAnimatableSequenceBlock>();
            full_list_color_anim.Add(new DORNEMEXAnimSequenceActionOverTime(FULL_LIST_TIME_TO_SCROLL, color_scroll_list_anim));
            color_full_list_scroll_anim = new DORNEMEXAnimSequence(full_list_color_anim);

            List<IAnimatableSequenceBlock> one_item_shade_anim = new List<IAnimatableSequenceBlock>();
            one_item_shade_anim.Add(new DORNEMEXAnimSequenceActionOverTime(ONE_ITEM_TIME_TO_SCROLL, shade_scroll_list_anim));
            shade_one_item_scroll_anim = new DORNEMEXAnimSequence(one_item_shade_anim);

            List<IAnimatableSequenceBlock> full_list_shade_anim = new List<IAnimatableSequenceBlock>();
            full_list_shade_anim.Add(new DORNEMEXAnimSequenceActionOverTime(ONE_ITEM_TIME_TO_SCROLL, shade_scroll_list_anim));
            shade_full_list_scroll_anim = new DORNEMEXAnimSequence(full_list_shade_anim);

            RectTransform color_regular_rt = m_color_swatch_regular.GetComponent<RectTransform>();
            VerticalLayoutGroup color_lower_vert_grp = m_color_picker_attach_point[0].GetComponent<VerticalLayoutGroup>();
            // Example: a regular swatch 40 units tall in a layout with spacing 4 gives 44 units
            // per item.
            UPPER_LOWER_LIST_SCROLL_AMT = color_regular_rt.sizeDelta.y + color_lower_vert_grp.spacing;

            RectTransform color_big_rt = m_color_swatch_big.GetComponent<RectTransform>();
            VerticalLayoutGroup color_upper_vert_grp = m_color_picker_attach_point[1].GetComponent<VerticalLayoutGroup>();
            MIDDLE_LIST_SCROLL_AMT = color_big_rt.sizeDelta.y + color_upper_vert_grp.spacing;

            for (int i = 0; i < m_selection_bars.Length; ++i)
            {
                if (m_selection_bars[i] != null)
                {
                    m_selection_bars[i].color = MachStyleSupplier.verticalListWrapperSelected;
                }
            }

            int largest_color_list = find_largest_color_list();

            // Each color column gets largest_color_list swatch objects. SetParent with
            // worldPositionStays false keeps the prefab's local layout values instead of
            // preserving its world position.
            for (int i = 0; i < m_color_picker_attach_point.Length; ++i)
            {
                for (int j = 0; j < largest_color_list; ++j)
                {
                    GameObject go = null;
                    if (i != 1) {
                        go = (GameObject)Instantiate(m_color_swatch_regular);
                    } else {
                        go = (GameObject)Instantiate(m_color_swatch_big);
                    }

                    if (go != null) {
                        go.transform.SetParent(m_color_picker_attach_point[i].transform, false);
                    }
                }
            }

            // our shade picker is always 15 shades
            for (int i = 0; i < m_shade_picker_attach_point.Length; ++i)
            {
                for (int j = 0; j < 15; ++j)
                {
                    GameObject go = null;
                    if (i != 1) {
                        go = (GameObject)Instantiate(m_color_swatch_regular);
                    } else {
                        go = (GameObject)Instantiate(m_color_swatch_big);
                    }

                    if (go != null) {
                        go.transform.SetParent(m_shade_picker_attach_point[i].transform, false);
                    }
                }
            }

            // Eye Colors
            m_eye_colors = get_padded_color_list(
                largest_color_list, MachStyleSupplier.eyeDefaultsPalette, true, false);

            // Skin Tones
            m_skin_tones = get_padded_color_list(
                largest_color_list, MachStyleSupplier.skinPalette, false, false);

            // Hair Defaults
            m_hair_default_colors = get_padded_color_list(
                largest_color_list, MachStyleSupplier.hairDefaultsPalette, true, false);

            // Hair Custom
            m_hair_custom_colors = get_padded_color_list(
                largest_color_list, MachStyleSupplier.paintKitPalette, false, true);

            // Outfit Defaults
            m_outfit_colors = get_padded_color_list(
                largest_color_list, MachStyleSupplier.outfitDefaultsPalette, true, false);

            // Car Defaults
            m_car_colors = get_padded_color_list(
                largest_color_list, MachStyleSupplier.carDefaultsPalette, true, false);

            // Paint Kit
            m_paint_kit_colors = get_padded_color_list(
                largest_color_list, MachStyleSupplier.paintKitPalette, false, false);

            // The controllers stay hidden until ModifyPaintColor or modify_paint_shade activates
            // them.
            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < m_shade_picker.Length; ++i)
            {
                m_shade_picker[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Eases the color columns back to rest. SmoothStep is sampled on its upper half, from 0.5
        /// to 1, and mapped to a factor falling from 1 to 0. At progress 0.5, t is 0.75, SmoothStep
        /// gives 0.84375 and the factor is 0.3125, so a 44-unit offset sits at 13.75.
        /// </summary>
        void color_scroll_list_anim(float scroll_percent)
        {
            float smoothness = Mathf.SmoothStep(0.0f, 1.0f, (scroll_percent * 0.5f) + 0.5f);
            float reverse_percent = 2.0f - smoothness * 2.0f;
            for (int i = 0; i < m_color_scroll_lists.Length; ++i)
            {
                Vector2 position = m_color_scroll_lists[i].anchoredPosition;
                position.y = reverse_percent * ((i == 1) ? middle_scroll_amount : upper_lower_scroll_amount);
                m_color_scroll_lists[i].anchoredPosition = position;
            }
        }

        /// <summary>
        /// Same easing as color_scroll_list_anim, applied to the shade columns with the shared
        /// scroll amounts.
        /// </summary>
        void shade_scroll_list_anim(float scroll_percent)
        {
            float smoothness = Mathf.SmoothStep(0.0f, 1.0f, (scroll_percent * 0.5f) + 0.5f);
            float reverse_percent = 2.0f - smoothness * 2.0f;
            for (int i = 0; i < m_shade_scroll_lists.Length; ++i)
            {
                Vector2 position = m_shade_scroll_lists[i].anchoredPosition;
                position.y = reverse_percent * ((i == 1) ? middle_scroll_amount : upper_lower_scroll_amount);
                m_shade_scroll_lists[i].anchoredPosition = position;
            }
        }

        /// <summary>
        /// True only for the PaintKit palette, whose color picks always go on to the shade column.
        /// </summary>
        bool is_rainbow_palette()
        {
            return (m_color_selected.m_palette_type == PaletteType.PaintKit);
        }

        /// <summary>
        /// Returns the index of the first entry whose GetBool10() is false, or Count if every entry
        /// passes. Callers use the result as the list limit for the controllers, and one less than
        /// it as m_current_max_colors.
        /// </summary>
        int get_color_list_max(List<MachColorSwatchListDataElement> our_list)
        {
            for (int i = 0; i < our_list.Count; ++i)
            {
                if (!our_list[i].GetBool10())
                {
                    return i;
                }
            }
            return our_list.Count;
        }

        /// <summary>
        /// Opens the picker for our_color. It copies the color into both selection fields,
        /// snapshots the originals for cancel, activates the color controllers and initializes them
        /// with the active list starting at our_color's color index. It then yields until the
        /// reveal transition finishes. The list limit passed to the controllers hides entries
        /// beyond it.
        /// </summary>
        public IEnumerator ModifyPaintColor(DORNEMEXColorPickerColor our_color)
        {
            m_color_selected.CopyColor(our_color);
            m_color_selected_no_shade.CopyColor(our_color);
            m_color_selected_no_shade.shading_idx = 18;

            m_state = CPState.COLOR_PICKER;

            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].gameObject.SetActive(true);
            }

            m_last_color_modified_idx = m_color_selected.color_idx;
            m_last_shade_modified_idx = m_color_selected.shading_idx;
            m_original_color_modified_idx = m_color_selected.color_idx;
            m_original_shade_modified_idx = m_color_selected.shading_idx;
            m_original_color_was_custom = m_color_selected.rainbow_color;

            List<MachColorSwatchListDataElement> us = get_color_data_elements();
            // Example: if get_color_list_max returns 21, indices 0 to 20 are usable and 20 is the
            // default/rainbow toggle entry.
            m_current_max_colors = get_color_list_max(us) - 1; // -1 because we have built in default option on our list!

            // Initialize both menus
            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].Initialize(us, our_color.color_idx.ToString(), get_color_list_max(us), m_anim_system);
            }

            DORNEMEXAudio.PlayUISound(UISound.Action);
            DORNEMEXAudio.PlayUISound(UISound.PopupPresent);

            // what anim plays, who it belongs to, who controls it, whether we can interrupt it
            DORNEMEXAnimator card_anim = new DORNEMEXAnimator(
                    m_anim, // using the animator
                    ANIM_STATE_REVEAL_COLORS, // anim state we want to play
                    NOT_LOOPING
                );
            yield return m_anim_system.PlayTransition(card_anim);
        }

        // update the controllers to reflect any changes we make!
        public void update_paint_colors(bool select_the_last_item)
        {
            m_state = CPState.COLOR_PICKER;

            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].gameObject.SetActive(true);
            }

            m_last_color_modified_idx = m_color_selected.color_idx;
            m_last_shade_modified_idx = m_color_selected.shading_idx;
            m_color_selected.shading_idx = 7;

            // we use the shade value if the colors haven't changed!
            if (m_last_color_modified_idx == m_color_selected.color_idx)
            {
                m_color_selected.shading_idx = m_last_shade_modified_idx;
            }

            List<MachColorSwatchListDataElement> us = get_color_data_elements();
            m_current_max_colors = get_color_list_max(us) - 1; // -1 because we have built in default option on our list!

            // A rainbow toggle swaps the list, so the cursor is placed on the new list's last
            // usable index, the toggle entry, letting a second accept toggle back.
            if (select_the_last_item)
            {
                m_color_selected.color_idx = m_current_max_colors;
            }

            // Initialize both menus
            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].Initialize(us, m_color_selected.color_idx.ToString(), get_color_list_max(us), m_anim_system);
            }
        }

        /// <summary>
        /// True once an accept or cancel closing animation has completed.
        /// </summary>
        public bool DonePicking()
        {
            return m_state == CPState.DONE;
        }

        public DORNEMEXColorPickerColor GetColor()
        {
            return m_color_selected;
        }

        /// <summary>
        /// When the shade column is showing, accept closes and finishes. PaintKit colors always
        /// open the shade column. For other palettes, accept on the last usable index (except for
        /// Skin) flips rainbow_color and rebuilds the list. Any other default color closes and
        /// finishes, and any other rainbow color opens the shade column, except for Skin, which
        /// closes. Example: Hair with rainbow off and the cursor on the last entry turns rainbow on
        /// and shows the custom list.
        /// </summary>
        public IEnumerator AcceptButtonPressed()
        {
            if (m_state == CPState.SHADE_PICKER)
            {
                // accept the color when we are in the shade picker
                yield return accept_paint_swatches();
                m_state = CPState.DONE;
            }
            else if (is_rainbow_palette()) // all rainbow swatches should hide the back when displayed and go to the shade picker when picked!
            {
                yield return goto_shade_picker();
            }
            else
            {
                // If we can select a rainbow color: that means currently we have a normal, color selected and we can select the rainbow
                // If we are a rainbow color: that means that we selected the "rainbow option" back the curve override to the previous color picker values!
                if (!m_color_selected.rainbow_color)
                {
                    // if we are the last color picked and we are not custom AND we are allowed to be custom
                    if (m_color_selected.color_idx == m_current_max_colors && has_default_color_options())
                    {
                        DORNEMEXAudio.PlayUISound(UISound.Action);
                        // rainbow color now active
                        m_color_selected.rainbow_color = true;
                        update_paint_colors(true);
                    }
                    else
                    {
                        yield return accept_paint_swatches();
                        m_state = CPState.DONE;
                    }
                }
                else if ((m_color_selected.rainbow_color && has_default_color_options()) && m_color_selected.color_idx == m_current_max_colors)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Action);
                    // rainbow color now inactive
                    m_color_selected.rainbow_color = false;
                    update_paint_colors(true);
                }
                else
                {
                    // should_skip_shade is true only for Skin, so Skin picks close directly and
                    // every other palette continues to shades.
                    if (should_skip_shade())
                    {
                        yield return accept_paint_swatches();
                        m_state = CPState.DONE;
                    }
                    else
                    {
                        yield return goto_shade_picker();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the unshaded copy, fills and shows the shade controllers, then plays the
        /// reveal. m_state switches before the animation, so up/down during the transition already
        /// moves the shade column.
        /// </summary>
        IEnumerator goto_shade_picker()
        {
            DORNEMEXAudio.PlayUISound(UISound.Action);
            m_color_selected_no_shade.CopyColor(m_color_selected);
            m_color_selected_no_shade.shading_idx = 18;
            modify_paint_shade();
            m_state = CPState.SHADE_PICKER;
            DORNEMEXAudio.PlayUISound(UISound.PopupPresent);
            // what anim plays, who it belongs to, who controls it, whether we can interrupt it
            DORNEMEXAnimator card_anim = new DORNEMEXAnimator(
                    m_anim, // using the animator
                    ANIM_STATE_REVEAL_SHADES, // anim state we want to play
                    NOT_LOOPING
                );
            yield return m_anim_system.PlayTransition(card_anim);
        }

        /// <summary>
        /// From the shade column, this plays the back animation, hides the shade controllers and
        /// rebuilds the color column without moving the cursor; m_state returns to COLOR_PICKER
        /// only inside update_paint_colors, after the animation. From the color column, it cancels,
        /// restoring the original values, and then sets DONE.
        /// </summary>
        public IEnumerator BackButtonPressed()
        {
            if (m_state == CPState.SHADE_PICKER)
            {
                DORNEMEXAudio.PlayUISound(UISound.Back);
                DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);
                // what anim plays, who it belongs to, who controls it, whether we can interrupt it
                DORNEMEXAnimator card_anim = new DORNEMEXAnimator(
                        m_anim, // using the animator
                        ANIM_STATE_BACK_TO_COLORS, // anim state we want to play
                        NOT_LOOPING
                    );
                yield return m_anim_system.PlayTransition(card_anim);
                hide_paint_shade();
                update_paint_colors(false);
            }
            else
            {
                yield return cancel_paint_swatches();
                m_state = CPState.DONE;
            }
        }

        bool should_skip_shade()
        {
            return !has_default_color_options();
        }

        /// <summary>
        /// False only for Skin. Skin lists are padded without a rainbow entry, so their last usable
        /// index is an ordinary color, not a toggle.
        /// </summary>
        bool has_default_color_options()
        {
            return m_color_selected.m_palette_type != PaletteType.Skin;
        }

        /// <summary>
        /// Restores the snapshot only after the closing animation, and then hides the color
        /// controllers. It is reached only from the color column, so the shade controllers are
        /// already hidden.
        /// </summary>
        IEnumerator cancel_paint_swatches()
        {
            // it's camera dependant when the whole thing should backout
            DORNEMEXAudio.PlayUISound(UISound.Back);
            DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);
            // what anim plays, who it belongs to, who controls it, whether we can interrupt it
            DORNEMEXAnimator card_anim = new DORNEMEXAnimator(
                    m_anim, // using the animator
                    ANIM_STATE_BACK_OUT_FROM_COLORS, // anim state we want to play
                    NOT_LOOPING
                );
            yield return m_anim_system.PlayTransition(card_anim);
            m_color_selected.color_idx = m_original_color_modified_idx;
            m_color_selected.shading_idx = m_original_shade_modified_idx;
            m_color_selected.rainbow_color = m_original_color_was_custom;
            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Chooses the closing animation from m_state, so callers must set DONE only after this
        /// finishes. It then hides both columns.
        /// </summary>
        IEnumerator accept_paint_swatches()
        {
            // it's camera dependant when the whole thing should backout
            DORNEMEXAudio.PlayUISound(UISound.Action);
            DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);
            // what anim plays, who it belongs to, who controls it, whether we can interrupt it
            DORNEMEXAnimator card_anim = new DORNEMEXAnimator(
                    m_anim, // using the animator
                    m_state == CPState.SHADE_PICKER ? ANIM_STATE_BACK_OUT_FROM_SHADES : ANIM_STATE_BACK_OUT_FROM_COLORS, // anim state we want to play
                    NOT_LOOPING
                );
            yield return m_anim_system.PlayTransition(card_anim);
            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                m_color_picker[i].gameObject.SetActive(false);
            }
            hide_paint_shade();
        }

        void hide_paint_shade()
        {
            for (int i = 0; i < m_shade_picker.Length; ++i)
            {
                m_shade_picker[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds 15 shades of the selected list entry through GetShadedColor and shows them in
        /// every shade controller. The start shade is the last shade if the color index still
        /// matches m_last_color_modified_idx, otherwise CENTER_SHADE_ASSUMPTION. color_idx must be
        /// a valid index into the active list, since it is used to index it directly.
        /// </summary>
        void modify_paint_shade()
        {
            List<MachColorSwatchListDataElement> us = get_color_data_elements();
            for (int i = 0; i < m_shade_picker.Length; ++i)
            {
                m_shade_picker[i].gameObject.SetActive(true);
            }
            List<MachColorSwatchListDataElement> shades = new List<MachColorSwatchListDataElement>();
            Color original_color = us[m_color_selected.color_idx].GetColor();

            // Added from 14 down to 0, so the first element has id "14" and the last "0". Ids, not
            // positions, are parsed back into shading_idx.
            for (int i = 14; i >= 0; --i)
            {
                shades.Add(new MachColorSwatchListDataElement(i + "", m_color_selected.GetShadedColor(original_color, i),
                                                                         is_rainbow: false, is_hair_texture: false, is_clickable: true));
            }

            int idx = m_last_shade_modified_idx;

            if (m_last_color_modified_idx != m_color_selected.color_idx)
            {
                idx = CENTER_SHADE_ASSUMPTION;
            }

            m_color_selected.shading_idx = idx;

            // Initialize both menus
            for (int i = 0; i < m_shade_picker.Length; ++i)
            {
                m_shade_picker[i].Initialize(shades, idx.ToString(), shades.Count, m_anim_system);
            }
        }

        /// <summary>
        /// Routes to the column matching m_state. In DONE, input is ignored.
        /// </summary>
        public void UpPressed()
        {
            switch (m_state)
            {
                case CPState.COLOR_PICKER:
                    {
                        pick_color(true);
                        break;
                    }
                case CPState.SHADE_PICKER:
                    {
                        pick_shade(true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Same routing as UpPressed, moving the selection down instead.
        /// </summary>
        public void DownPressed()
        {
            switch (m_state)
            {
                case CPState.COLOR_PICKER:
                    {
                        pick_color(false);
                        break;
                    }
                case CPState.SHADE_PICKER:
                    {
                        pick_shade(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Stops a running sequence before a new one starts, so two sequences never write the same
        /// column's anchoredPosition at once.
        /// </summary>
        void stop_if_playing_anim(DORNEMEXAnimSequence anim)
        {
            if (m_anim_system.IsDecorationPlaying(anim))
            {
                m_anim_system.StopDecoration(anim);
            }
        }

        /// <summary>
        /// The wrap check is read before moving, because afterwards the controller sits at the
        /// opposite end. All controllers move, and the new id is read from controller 0. A changed
        /// color resets the shade to center and starts a scroll. A wrap offsets by the whole list
        /// with the opposite sign; for example, 21 selectable entries at 44 units gives -880 on
        /// wrap-up, against +44 for a normal step. An unchanged id starts no animation.
        /// </summary>
        void pick_color(bool up)
        {
            bool at_edge = up ? m_color_picker[0].WillWrapOnUpAtThisValue() : m_color_picker[0].WillWrapOnDownAtThisValue();
            stop_if_playing_anim(color_one_item_scroll_anim);
            stop_if_playing_anim(color_full_list_scroll_anim);
            int old_color_selected = m_color_selected.color_idx;

            for (int i = 0; i < m_color_picker.Length; ++i)
            {
                if (up) {
                    m_color_picker[i].SelectUp();
                } else {
                    m_color_picker[i].SelectDown();
                }
            }
            // The id is parsed as a number because get_padded_color_list assigns decimal index
            // strings. A non-numeric id would throw FormatException.
            int new_color_selected = int.Parse(m_color_picker[0].GetCurrentSelectedID());
            if (old_color_selected != new_color_selected)
            {
                m_color_selected.color_idx = new_color_selected;
                m_color_selected.shading_idx = CENTER_SHADE_ASSUMPTION;
                m_last_shade_modified_idx = m_color_selected.shading_idx;

                if (at_edge)
                {
                    int total_list = m_color_picker[0].GetSelectableElementCount() - 1;
                    upper_lower_scroll_amount = total_list * UPPER_LOWER_LIST_SCROLL_AMT * ((up) ? -1.0f : 1.0f);
                    middle_scroll_amount = total_list * MIDDLE_LIST_SCROLL_AMT * ((up) ? -1.0f : 1.0f);
                    m_anim_system.PlayDecoration(color_full_list_scroll_anim);
                }
                else
                {
                    upper_lower_scroll_amount = UPPER_LOWER_LIST_SCROLL_AMT * ((up) ? 1.0f : -1.0f);
                    middle_scroll_amount = MIDDLE_LIST_SCROLL_AMT * ((up) ? 1.0f : -1.0f);
                    m_anim_system.PlayDecoration(color_one_item_scroll_anim);
                }
            }
        }

        /// <summary>
        /// Mirrors pick_color for the shade column. shading_idx is written even when unchanged, and
        /// the color index is left untouched.
        /// </summary>
        void pick_shade(bool up)
        {
            bool at_edge = up ? m_shade_picker[0].WillWrapOnUpAtThisValue() : m_shade_picker[0].WillWrapOnDownAtThisValue();
            stop_if_playing_anim(shade_one_item_scroll_anim);
            stop_if_playing_anim(shade_full_list_scroll_anim);
            for (int i = 0; i < m_shade_picker.Length; ++i)
            {
                if (up) {
                    m_shade_picker[i].SelectUp();
                } else {
                    m_shade_picker[i].SelectDown();
                }
            }
            int new_shade_selected = int.Parse(m_shade_picker[0].GetCurrentSelectedID());
            if (new_shade_selected != m_color_selected.shading_idx)
            {
                if (at_edge)
                {
                    int total_list = m_shade_picker[0].GetSelectableElementCount() - 1;
                    upper_lower_scroll_amount = total_list * UPPER_LOWER_LIST_SCROLL_AMT * ((up) ? -1.0f : 1.0f);
                    middle_scroll_amount = total_list * MIDDLE_LIST_SCROLL_AMT * ((up) ? -1.0f : 1.0f);
                    m_anim_system.PlayDecoration(shade_full_list_scroll_anim);
                }
                else
                {
                    upper_lower_scroll_amount = UPPER_LOWER_LIST_SCROLL_AMT * ((up) ? 1.0f : -1.0f);
                    middle_scroll_amount = MIDDLE_LIST_SCROLL_AMT * ((up) ? 1.0f : -1.0f);
                    m_anim_system.PlayDecoration(shade_one_item_scroll_anim);
                }
            }
            m_color_selected.shading_idx = new_shade_selected;
        }

        /// <summary>
        /// Eye, hair, outfit and car switch to the shared custom list when rainbow_color is set.
        /// Skin and PaintKit ignore the flag, and any other palette type falls back to the eye
        /// list.
        /// </summary>
        List<MachColorSwatchListDataElement> get_color_data_elements()
        {
            switch (m_color_selected.m_palette_type)
            {
                case PaletteType.Eye:
                    {
                        if (m_color_selected.rainbow_color)
                        {
                            return m_hair_custom_colors;
                        }
                        return m_eye_colors;
                    }
                case PaletteType.Hair:
                    {
                        if (m_color_selected.rainbow_color)
                        {
                            return m_hair_custom_colors;
                        }
                        return m_hair_default_colors;
                    }
                case PaletteType.Skin:
                    {
                        return m_skin_tones;
                    }
                case PaletteType.Outfit:
                    {
                        if (m_color_selected.rainbow_color)
                        {
                            return m_hair_custom_colors;
                        }
                        return m_outfit_colors;
                    }
                case PaletteType.Car:
                    {
                        if (m_color_selected.rainbow_color)
                        {
                            return m_hair_custom_colors;
                        }
                        return m_car_colors;
                    }
                case PaletteType.PaintKit:
                    {
                        return m_paint_kit_colors;
                    }
            }
            return m_eye_colors;
        }
    }
}
