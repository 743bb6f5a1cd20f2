/*
 * Runs the outfit and helmet editor screen. It builds a vertical list of color, pattern, intensity
 * and decal options, registers its operations with the message registry and keeps a live
 * OutfitDefinition in step with the current menu selections. mach_init builds the list and
 * registers every handler. GetScreenReady adds the title-bar pages and waits for the
 * TextureBuilder paint kit, the on-transition swaps the skybox and rebuilds the outfit, and
 * CleanupScreen turns the paint kit off and restores the earlier skybox. The color and decal
 * dictionaries hold the same objects that were handed to the menu's control nodes, and edits go
 * into those objects in place.
 */
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.TextureBuilder;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using DORNEMEX.UI.Screens.Common_PaintKit;

namespace DORNEMEX.UI.Screens.Common_CharacterCreator
{
    /// <summary>
    /// A screen driven by messages. Other code reaches it only through the handler names registered
    /// in mach_init, not through public methods, so renaming an option ID or message name has to be
    /// matched by every sender.
    /// </summary>
    public class Common_CharacterCreator : AMachScreen
    {
        /// <summary>
        /// The vertical list that owns every option row. Its payloads, visibility, selectability
        /// and snapshot state are what most methods here read or change.
        /// </summary>
        [SerializeField] private MachBasicVerticalListController m_menu_controller;
        /// <summary>
        /// Plays the CharacterCreator_TransitionOn and CharacterCreator_TransitionOff states
        /// through the two DORNEMEXAnimator wrappers built in mach_init.
        /// </summary>
        [SerializeField] private Animator m_screen_animator;
        /// <summary>
        /// Color editing popup. It is moved to the selected row's height before ModifyPaintColor,
        /// and its accept, back, up, down and done inputs are wired straight to registry messages.
        /// </summary>
        [SerializeField] private ColorPicker m_color_picker;
        /// <summary>
        /// Decal browsing popup. It is initialised in get_screen_ready, shown by
        /// popup_decal_picker, refreshed by switch_decal_sets and closed by the accept and cancel
        /// handlers.
        /// </summary>
        [SerializeField] private DecalPicker m_decal_picker;
        /// <summary>
        /// Root object of the B prompt. show_cancel_button toggles it as a whole, and its
        /// ButtonPrompt component is fetched once in mach_init.
        /// </summary>
        [SerializeField] private GameObject m_b_button_prompt;
        /// <summary>
        /// Text row that show_career_alt1_button rewrites with the current UI_ALT_1 button tag each
        /// time it is shown.
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_career_alt_1_text_prompt;
        /// <summary>
        /// Object that show_decal_alt1_button toggles. Its text lives on the separate ButtonPrompt
        /// field below.
        /// </summary>
        [SerializeField] private GameObject m_decal_alt_1_button_prompt;
        /// <summary>
        /// Receives the "Decal Layout[n/m]" text built in update_alt_1_decal_button.
        /// </summary>
        [SerializeField] private ButtonPrompt m_decal_alt_1_mui_button_prompt;
        /// <summary>
        /// The A prompt. set_a_button_text hides it for null or empty text.
        /// </summary>
        [SerializeField] private ButtonPrompt m_a_mui_button_prompt;
        /// <summary>
        /// Skybox applied while the screen is on; it replaces RenderSettings.skybox in
        /// mach_transition_on.
        /// </summary>
        [SerializeField] private Material m_skybox_material;
        /// <summary>
        /// Skybox that was active when mach_transition_on ran. cleanup_screen puts it back, so the
        /// transition must run before cleanup for the earlier skybox to be restored.
        /// </summary>
        private Material m_skybox_material_was;
        /// <summary>
        /// Page controller. set_as_visible only acts on options that this bar reports on its page,
        /// and the bumper messages page through it.
        /// </summary>
        [SerializeField] private VL_TitleBarPages m_title_bar;

        private Material m_body_material;

        /// <summary>
        /// Message payload for SetSliderMaxAndValue. If the total is 1 or less, the option is
        /// hidden instead of being given choices.
        /// </summary>
        public class SliderValueSetter
        {
            public string m_menu_option;
            public int m_total_values;
            public int m_cur_value;

            public SliderValueSetter(string menu_option, int total_values, int cur_value)
            {
                m_menu_option = menu_option;
                m_total_values = total_values;
                m_cur_value = cur_value;
            }
        }

        /// <summary>
        /// Message payload for SetValue. The current value is turned into its string form and used
        /// as the sub-control ID to select.
        /// </summary>
        public class SwitchValueSetter
        {
            public string m_menu_option;
            public int m_cur_value;

            public SwitchValueSetter(string menu_option, int cur_value)
            {
                m_menu_option = menu_option;
                m_cur_value = cur_value;
            }
        }

        /// <summary>
        /// Payload for SetColorValue, also built inside set_from_outfit_def. Only the value's
        /// color_idx, shading_idx and rainbow_color are copied out of it.
        /// </summary>
        public class ColorValueSetter
        {
            public string m_menu_option;
            public DORNEMEXColorPickerColor m_cur_value;

            public ColorValueSetter(string menu_option, DORNEMEXColorPickerColor cur_value)
            {
                m_menu_option = menu_option;
                m_cur_value = cur_value;
            }
        }

        public class SFDValueSetter
        {
            public string m_menu_option;
            public TextureBuilder.TextureBuilder.SpriteFinderData m_cur_value;

            public SFDValueSetter(string menu_option, TextureBuilder.TextureBuilder.SpriteFinderData cur_value)
            {
                m_menu_option = menu_option;
                m_cur_value = cur_value;
            }
        }

        /// <summary>
        /// Maps each color option ID to the single color object from its list. Membership answers
        /// DoesCurrentSelectionHaveColorSwatch, and the indexer throws KeyNotFoundException for IDs
        /// that are not color options.
        /// </summary>
        Dictionary<string, DORNEMEXColorPickerColor> m_color_picker_controls = null;
        /// <summary>
        /// Maps each CC_Constants.DECAL_IDS entry to its picker data. Membership answers
        /// DoesCurrentSelectionHaveSpriteSelector, and every decal method indexes it with the
        /// current selection.
        /// </summary>
        Dictionary<string, PaintKitSpriteChooserData> m_sprite_picker_controls = null;
        /// <summary>
        /// Snapshot of the edited decal's sfd, sprite and panel_set, taken in modify_decal so that
        /// cancel_decal_select can roll the slot back.
        /// </summary>
        PaintKitSpriteChooserData m_original_decal_selected = null;

        /// <summary>
        /// ButtonPrompt taken from m_b_button_prompt in mach_init. The decal accept and cancel
        /// paths reset its text to "Exit".
        /// </summary>
        private ButtonPrompt m_b_mui_button_prompt;

        /// <summary>
        /// Set by the SetCareerMode message. get_screen_ready reads it to choose the first page's
        /// rows, and mach_transition_on reads it to show or hide name entry.
        /// </summary>
        private bool m_career_mode = false;

        /// <summary>
        /// Passes the live m_outfit_def to TextureBuilder's SaveOutfitCamTargetTexture. It runs
        /// only when the SaveOutfitTextures message arrives.
        /// </summary>
        private void save_outfit_textures()
        {
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.SaveOutfitCamTargetTexture(m_outfit_def);
        }
        /// <summary>
        /// Navigation wrappers. The up and down moves finish at once, while left and right return
        /// the controller's coroutine so the registry can wait for it.
        /// </summary>
        private void select_up() { m_menu_controller.SelectUp(); }
        private void select_down() { m_menu_controller.SelectDown(); }
        private IEnumerator select_left() { yield return m_menu_controller.SelectLeft(); }
        private IEnumerator select_right() { yield return m_menu_controller.SelectRight(); }

        /// <summary>
        /// Answers the GetPayloadById request by reading the selected sub-control payload as an
        /// int. Options whose payload is another type depend on what GetPayloadById&lt;int&gt;
        /// does.
        /// </summary>
        private int get_payload_by_id(string id) { return m_menu_controller.GetPayloadById<int>(id); }

        /// <summary>
        /// Shows the A prompt with the given text, or hides it when the text is null or "". For
        /// example, SetAButtonPrompt with "" leaves the old text in place but turns the prompt
        /// object off.
        /// </summary>
        private void set_a_button_text(string text)
        {
            if ((text != null) && (text != ""))
            {
                m_a_mui_button_prompt.SetButtonPromptText(text);
                m_a_mui_button_prompt.gameObject.SetActive(true);
            }
            else
                m_a_mui_button_prompt.gameObject.SetActive(false);
        }

        /// <summary>
        /// Typed payload readers for the GetColorById, GetSCDById and GetNameById requests. The
        /// caller picks the type by which message it sends.
        /// </summary>
        private DORNEMEXColorPickerColor get_color_by_id(string id) { return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>(id); }
        private PaintKitSpriteChooserData get_scd_by_id(string id) { return m_menu_controller.GetPayloadById<PaintKitSpriteChooserData>(id); }
        private string get_string_by_id(string id) { return m_menu_controller.GetPayloadById<string>(id); }
        /// <summary>
        /// Returns the ID of the highlighted row. Most decal and color methods use it as a
        /// dictionary key.
        /// </summary>
        private string get_current_menu_selection() { return m_menu_controller.GetCurrentSelectedID(); }

        /// <summary>
        /// Builds the switch nodes for "Hat Pinstripe": values 0 to 99 paired with the labels
        /// "Option 0" to "Option 99".
        /// </summary>
        List<MachVListBasicControlNode> init_switch_control_nodes()
        {
            const int number_of_options = 100;

            int[] selection_values = new int[number_of_options];
            string[] selection_texts = new string[number_of_options];

            for (int i = 0; i < number_of_options; i++)
            {
                selection_values[i] = i;
                selection_texts[i] = "Option " + i;
            }

            // Values and texts are parallel arrays, so entry i pairs value i with text "Option i".
            return MachDataElementUtil.CreateControlNodes(selection_values, selection_texts);
        }

        /// <summary>
        /// One color list per color option. After init_settings_controller each list holds exactly
        /// one entry, which serves as the option's only node and as its dictionary value.
        /// </summary>
        List<DORNEMEXColorPickerColor> m_facial_hair_color = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hair_color = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_eyebrow_color = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_eye_color = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_skin_tone = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_base = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_fill = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_color1 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_color2 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_color3 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_fill1 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_fill2 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_outfit_fill3 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_base = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_fill = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_color1 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_color2 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_color3 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_fill1 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_fill2 = new List<DORNEMEXColorPickerColor>();
        List<DORNEMEXColorPickerColor> m_hat_fill3 = new List<DORNEMEXColorPickerColor>();

        /// <summary>
        /// One picker-data list per decal slot, each filled with a single empty
        /// PaintKitSpriteChooserData. Entry [0] becomes the dictionary value for that slot.
        /// </summary>
        List<PaintKitSpriteChooserData> m_decal_icon_1 = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_icon_2 = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_icon_3 = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_icon_4 = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_helmet_sides = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_helmet_forehead = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_icon_7 = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_icon_8 = new List<PaintKitSpriteChooserData>();
        List<PaintKitSpriteChooserData> m_decal_icon_9 = new List<PaintKitSpriteChooserData>();

        /// <summary>
        /// The live definition that set_outfit_override fills from the menu and sends to the
        /// builder. Its decals array is indexed in the same order as CC_Constants.DECAL_IDS.
        /// </summary>
        TextureBuilder.TextureBuilder.OutfitDefinition m_outfit_def = new TextureBuilder.TextureBuilder.OutfitDefinition();

        /// <summary>
        /// Builds every menu row and both lookup dictionaries, then initialises the list
        /// controller. Rows are added in list order: the primary section, the dress section, the
        /// hat section, then 18 blank lines. The lists are cleared first and the dictionaries are
        /// rebuilt, so running it again does not pile up entries or throw on duplicate keys.
        /// </summary>
        void init_settings_controller()
        {
            List<MachVListSubDataElement> tmp_list_data = new List<MachVListSubDataElement>();

            // Fresh snapshot holder. Any snapshot from an earlier decal edit is dropped.
            m_original_decal_selected = new PaintKitSpriteChooserData();

            // Populate all of the color lists
            m_facial_hair_color.Clear();
            m_hair_color.Clear();
            m_eyebrow_color.Clear();
            m_eye_color.Clear();
            m_skin_tone.Clear();

            m_outfit_base.Clear();
            m_outfit_fill.Clear();
            m_outfit_color1.Clear();
            m_outfit_color2.Clear();
            m_outfit_color3.Clear();
            m_outfit_fill1.Clear();
            m_outfit_fill2.Clear();
            m_outfit_fill3.Clear();

            m_hat_base.Clear();
            m_hat_fill.Clear();
            m_hat_color1.Clear();
            m_hat_color2.Clear();
            m_hat_color3.Clear();
            m_hat_fill1.Clear();
            m_hat_fill2.Clear();
            m_hat_fill3.Clear();

            // Each color list gets one entry, so each color row has a single node. The lines below
            // can read [0] without a bounds problem.
            m_facial_hair_color.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Hair));
            m_hair_color.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Hair));
            m_eyebrow_color.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Hair));
            m_eye_color.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Eye));
            m_skin_tone.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Skin));

            m_outfit_base.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_fill.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_color1.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_color2.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_color3.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_fill1.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_fill2.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_outfit_fill3.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));

            m_hat_base.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_fill.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_color1.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_color2.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_color3.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_fill1.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_fill2.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));
            m_hat_fill3.Add(new DORNEMEXColorPickerColor(7, 7, PaletteType.Outfit));

            // Each decal list is cleared and given one empty entry, which keeps the [0] reads
            // below valid.
            m_decal_icon_1.Clear(); m_decal_icon_1.Add(new PaintKitSpriteChooserData());
            m_decal_icon_2.Clear(); m_decal_icon_2.Add(new PaintKitSpriteChooserData());
            m_decal_icon_3.Clear(); m_decal_icon_3.Add(new PaintKitSpriteChooserData());
            m_decal_icon_4.Clear(); m_decal_icon_4.Add(new PaintKitSpriteChooserData());
            m_decal_helmet_sides.Clear(); m_decal_helmet_sides.Add(new PaintKitSpriteChooserData());
            m_decal_helmet_forehead.Clear(); m_decal_helmet_forehead.Add(new PaintKitSpriteChooserData());
            m_decal_icon_7.Clear(); m_decal_icon_7.Add(new PaintKitSpriteChooserData());
            m_decal_icon_8.Clear(); m_decal_icon_8.Add(new PaintKitSpriteChooserData());
            m_decal_icon_9.Clear(); m_decal_icon_9.Add(new PaintKitSpriteChooserData());

            // Single placeholder option. set_name later replaces the whole FirstName or LastName
            // element with the entered name.
            string[] name_options = new string[] { "Test Name" };

            //  PRIMARY SECTION
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("FirstName", "First Name", MachDataElementUtil.CreateControlNodes(name_options), name_options[0]));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("LastName", "Last Name", MachDataElementUtil.CreateControlNodes(name_options), name_options[0]));
            // Preset row built from the range arguments (0, 50, 1), starting on "0".
            // hide_preset_options and show_preset_options toggle it.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Preset", "Preset", MachDataElementUtil.CreateControlNodes(0, 50, 1), "0"));

            //  DRESS SECTION
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Style", "Style", MachDataElementUtil.CreateControlNodes(0, 50, 1), "0")); // pinstripe idx
            // The color rows take their single list entry as both the node set and the initial
            // selection, which is given as that entry's ToString.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Base Color", "Base", MachDataElementUtil.CreateControlNodes(m_outfit_base.ToArray()), m_outfit_base[0].ToString())); // color palette
            // Pattern rows start on "-1". set_outfit_override treats a negative index as no
            // pattern and leaves the cleared pattern in place.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Base Pattern", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Base Fill", "  Fill", MachDataElementUtil.CreateControlNodes(m_outfit_fill.ToArray()), m_outfit_fill[0].ToString())); // color palette

            // Intensity rows are built from (0, 10, 1). update_gradient_options shows an intensity
            // row only when its pattern forces color.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Base Pattern Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Color 1", "Primary", MachDataElementUtil.CreateControlNodes(m_outfit_color1.ToArray()), m_outfit_color1[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Pattern 1", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Fill 1", "  Fill", MachDataElementUtil.CreateControlNodes(m_outfit_fill1.ToArray()), m_outfit_fill1[0].ToString())); // color palette

            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Pattern1 Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Color 2", "Secondary", MachDataElementUtil.CreateControlNodes(m_outfit_color2.ToArray()), m_outfit_color2[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Pattern 2", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Fill 2", "  Fill", MachDataElementUtil.CreateControlNodes(m_outfit_fill2.ToArray()), m_outfit_fill2[0].ToString())); // color palette

            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Pattern2 Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Color 3", "Accent", MachDataElementUtil.CreateControlNodes(m_outfit_color3.ToArray()), m_outfit_color3[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Pattern 3", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Fill 3", "  Fill", MachDataElementUtil.CreateControlNodes(m_outfit_fill3.ToArray()), m_outfit_fill3[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Outfit Pattern3 Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider
            // Decal rows use the overload with no label. update_decal_placement_titles fills in
            // their titles from the builder's slot info.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[0], MachDataElementUtil.CreateControlNodes(m_decal_icon_1.ToArray()), m_decal_icon_1[0].ToString())); // sprite picker
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[1], MachDataElementUtil.CreateControlNodes(m_decal_icon_2.ToArray()), m_decal_icon_2[0].ToString())); // sprite picker
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[2], MachDataElementUtil.CreateControlNodes(m_decal_icon_3.ToArray()), m_decal_icon_3[0].ToString())); // sprite picker
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[3], MachDataElementUtil.CreateControlNodes(m_decal_icon_4.ToArray()), m_decal_icon_4[0].ToString())); // sprite picker
            // Dress decals are added in the order 0, 1, 2, 3, 8, 6, 7. The order on screen differs
            // from slot order, but get_decal_idx maps by ID, so slot lookups are unaffected.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[8], MachDataElementUtil.CreateControlNodes(m_decal_icon_9.ToArray()), m_decal_icon_9[0].ToString())); // sprite picker
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[6], MachDataElementUtil.CreateControlNodes(m_decal_icon_7.ToArray()), m_decal_icon_7[0].ToString())); // sprite picker
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[7], MachDataElementUtil.CreateControlNodes(m_decal_icon_8.ToArray()), m_decal_icon_8[0].ToString())); // sprite picker

            //  HAT SECTION
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pinstripe", "Style", init_switch_control_nodes(), "0"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Helmet Base Color", "Base", MachDataElementUtil.CreateControlNodes(m_hat_base.ToArray()), m_hat_base[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Helmet Base Pattern", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Helmet Base Fill", "  Fill", MachDataElementUtil.CreateControlNodes(m_hat_fill.ToArray()), m_hat_fill[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Base Pattern Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider

            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Color 1", "Primary Color", MachDataElementUtil.CreateControlNodes(m_hat_color1.ToArray()), m_hat_color1[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pattern 1", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Fill 1", "  Fill", MachDataElementUtil.CreateControlNodes(m_hat_fill1.ToArray()), m_hat_fill1[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pattern1 Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider

            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Color 2", "Secondary Color", MachDataElementUtil.CreateControlNodes(m_hat_color2.ToArray()), m_hat_color2[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pattern 2", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Fill 2", "  Fill", MachDataElementUtil.CreateControlNodes(m_hat_fill2.ToArray()), m_hat_fill2[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pattern2 Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider

            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Color 3", "Accent Color", MachDataElementUtil.CreateControlNodes(m_hat_color3.ToArray()), m_hat_color3[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pattern 3", "  Pattern", MachDataElementUtil.CreateControlNodes(-1, 50, 1), "-1"));
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Fill 3", "  Fill", MachDataElementUtil.CreateControlNodes(m_hat_fill3.ToArray()), m_hat_fill3[0].ToString())); // color palette
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement("Hat Pattern3 Intensity", "  Intensity", MachDataElementUtil.CreateControlNodes(0, 10, 1), "0")); // Slider

            // The two helmet decals, IDs 4 and 5, sit with the hat rows and are listed on the
            // Helmet Coloring page.
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[4], MachDataElementUtil.CreateControlNodes(m_decal_helmet_sides.ToArray()), m_decal_helmet_sides[0].ToString())); // sprite picker
            tmp_list_data.Add(MachDataElementUtil.MakeVListSubDataElement(CC_Constants.DECAL_IDS[5], MachDataElementUtil.CreateControlNodes(m_decal_helmet_forehead.ToArray()), m_decal_helmet_forehead[0].ToString()));// sprite picker

            // BLANK LINES
            for (int i = 0; i < 18; ++i)
                tmp_list_data.Add((MachVListSubDataElement)MachDataElementUtil.MakeVListBlankLine());

            // Starts the selection on element 1, the LastName row. The menu therefore opens on a
            // name row whether or not career mode later shows it.
            string initial_selection_id = ((IMachMenuButtonDisplayable)tmp_list_data[1]).GetId();

            // Keys must match the row IDs above exactly. The values are the same objects passed
            // into the control nodes, so set_color_value and update_color edit them in place.
            m_color_picker_controls = new Dictionary<string, DORNEMEXColorPickerColor>();
            m_color_picker_controls.Add("Outfit Base Color", m_outfit_base[0]);
            m_color_picker_controls.Add("Base Fill", m_outfit_fill[0]);
            m_color_picker_controls.Add("Outfit Color 1", m_outfit_color1[0]);
            m_color_picker_controls.Add("Outfit Color 2", m_outfit_color2[0]);
            m_color_picker_controls.Add("Outfit Color 3", m_outfit_color3[0]);
            m_color_picker_controls.Add("Outfit Fill 1", m_outfit_fill1[0]);
            m_color_picker_controls.Add("Outfit Fill 2", m_outfit_fill2[0]);
            m_color_picker_controls.Add("Outfit Fill 3", m_outfit_fill3[0]);
            m_color_picker_controls.Add("Helmet Base Color", m_hat_base[0]);
            m_color_picker_controls.Add("Helmet Base Fill", m_hat_fill[0]);
            m_color_picker_controls.Add("Hat Color 1", m_hat_color1[0]);
            m_color_picker_controls.Add("Hat Color 2", m_hat_color2[0]);
            m_color_picker_controls.Add("Hat Color 3", m_hat_color3[0]);
            m_color_picker_controls.Add("Hat Fill 1", m_hat_fill1[0]);
            m_color_picker_controls.Add("Hat Fill 2", m_hat_fill2[0]);
            m_color_picker_controls.Add("Hat Fill 3", m_hat_fill3[0]);

            // Covers all nine DECAL_IDS from 0 to 8, whatever order the rows appear in.
            m_sprite_picker_controls = new Dictionary<string, PaintKitSpriteChooserData>();
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[0], m_decal_icon_1[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[1], m_decal_icon_2[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[2], m_decal_icon_3[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[3], m_decal_icon_4[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[4], m_decal_helmet_sides[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[5], m_decal_helmet_forehead[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[6], m_decal_icon_7[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[7], m_decal_icon_8[0]);
            m_sprite_picker_controls.Add(CC_Constants.DECAL_IDS[8], m_decal_icon_9[0]);

            // Hands the finished rows, the starting selection and the animation system to the
            // controller. Later ID-based calls depend on this having run.
            m_menu_controller.Initialize(tmp_list_data, initial_selection_id, m_anim_system);
        }

        /// <summary>
        /// Only stores the flag. It takes effect at the next GetScreenReady and the next
        /// on-transition, so it has to be sent before them.
        /// </summary>
        private void set_career_mode(bool is_career_mode)
        {
            m_career_mode = is_career_mode;
        }

        /// <summary>
        /// Prepares the screen: it initialises the title bar, adds four pages, waits for the paint
        /// kit to be enabled in OutfitBuilder mode, rebuilds the outfit, initialises the decal
        /// picker and relabels the decal rows. set_outfit_override runs only after EnablePaintKit
        /// has finished, so the builder has a chance to report ReadyToBuildOutfit before the full
        /// rebuild is tried.
        /// </summary>
        private IEnumerator get_screen_ready()
        {
            m_title_bar.Init(m_anim_system, m_menu_controller);

            // In career mode the first page also lists the two name rows. Otherwise it holds only
            // Preset, and set_as_visible will refuse to show the name rows there.
            if (m_career_mode)
            {
                m_title_bar.AddPage(new VL_TitleBarPages.PageDisplayInfo(
                    true,
                    "Primary Options",
                    new string[] { "FirstName", "LastName", "Preset" },
                    new string[] { }));
            }
            else
            {
                m_title_bar.AddPage(new VL_TitleBarPages.PageDisplayInfo(
                    true,
                    "Primary Options",
                    new string[] { "Preset" },
                    new string[] { }));
            }

            // Pages are added in the order Primary, Helmet Coloring, Outfit Coloring, Outfit
            // Decals; NextPage and PrevPage move through them. The helmet page includes decal IDs
            // 4 and 5.
            m_title_bar.AddPage(new VL_TitleBarPages.PageDisplayInfo(
                true,
                "Helmet Coloring",
                new string[] { "Hat Pinstripe", "Helmet Base Color", "Helmet Base Pattern", "Helmet Base Fill", "Hat Base Pattern Intensity", "Hat Color 1", "Hat Pattern 1", "Hat Fill 1", "Hat Pattern1 Intensity", "Hat Color 2", "Hat Pattern 2", "Hat Fill 2", "Hat Pattern2 Intensity", "Hat Color 3", "Hat Pattern 3", "Hat Fill 3", "Hat Pattern3 Intensity", CC_Constants.DECAL_IDS[4], CC_Constants.DECAL_IDS[5] },
                new string[] { }));

            m_title_bar.AddPage(new VL_TitleBarPages.PageDisplayInfo(true, "Outfit Coloring",
                new string[] { "Outfit Style", "Outfit Base Color", "Base Pattern", "Base Fill", "Base Pattern Intensity", "Outfit Color 1", "Outfit Pattern 1", "Outfit Fill 1", "Outfit Pattern1 Intensity", "Outfit Color 2", "Outfit Pattern 2", "Outfit Fill 2", "Outfit Pattern2 Intensity", "Outfit Color 3", "Outfit Pattern 3", "Outfit Fill 3", "Outfit Pattern3 Intensity" }, new string[] { }));

            m_title_bar.AddPage(new VL_TitleBarPages.PageDisplayInfo(
                true,
                "Outfit Decals",
                new string[] { CC_Constants.DECAL_IDS[0], CC_Constants.DECAL_IDS[1], CC_Constants.DECAL_IDS[2], CC_Constants.DECAL_IDS[3], CC_Constants.DECAL_IDS[6], CC_Constants.DECAL_IDS[7], CC_Constants.DECAL_IDS[8] },
                new string[] { }));

            // Waits for the paint kit with null first arguments and the OutfitBuilder mode before
            // anything touches outfit textures.
            yield return BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.EnablePaintKit(null, null, TextureBuilder.TextureBuilder.PaintkitMode.OutfitBuilder);

            // set the outfit
            set_outfit_override();

            // The decal picker is initialised only here, so decal messages that arrive before
            // GetScreenReady find it uninitialised.
            m_decal_picker.Init(m_anim_system);

            // Runs after EnablePaintKit so that the builder's slot count and slot names are
            // available.
            update_decal_placement_titles();
        }

        /// <summary>
        /// Gives each decal row its slot name, or "---" past the builder's slot count. For example,
        /// with 7 slots and IDs up to index 8, rows 0 to 6 get slot names and rows 7 and 8 show
        /// "---".
        /// </summary>
        void update_decal_placement_titles()
        {
            for (int i = 0; i < CC_Constants.DECAL_IDS.Length; i++)
            {
                // Compared against GetTotalOutfitDecalSlots on each pass, so
                // GetOutfitDecalSlotInfo is asked only for indexes below that count.
                if (i < BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetTotalOutfitDecalSlots())
                {
                    m_menu_controller.SetTitle(CC_Constants.DECAL_IDS[i], BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitDecalSlotInfo(i).name);
                }
                else
                {
                    m_menu_controller.SetTitle(CC_Constants.DECAL_IDS[i], "---");
                }
            }
        }

        /// <summary>
        /// Starts the menu, applies name-entry visibility for the current mode, saves and swaps the
        /// skybox, rebuilds the outfit from the menu, and then waits for the on animation.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            m_title_bar.StartMenu();
            show_name_entry(m_career_mode);

            // The previous skybox must be captured before it is overwritten, because
            // cleanup_screen restores exactly this value.
            m_skybox_material_was = RenderSettings.skybox;
            RenderSettings.skybox = m_skybox_material;

            // Rebuilds the outfit from the current menu payloads each time the screen comes on.
            set_outfit_override();

            yield return m_anim_system.PlayTransition(character_creator_transition_on, false);
        }

        /// <summary>
        /// Only plays the off animation. The paint kit and the skybox stay as they are until
        /// CleanupScreen.
        /// </summary>
        protected override IEnumerator mach_transition_off()
        {
            yield return m_anim_system.PlayTransition(character_creator_transition_off, false);
        }

        /// <summary>
        /// Waits for the paint kit to turn off, then restores the skybox saved by
        /// mach_transition_on.
        /// </summary>
        private IEnumerator cleanup_screen()
        {
            yield return BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.DisablePaintKit();
            RenderSettings.skybox = m_skybox_material_was;
        }

        /// <summary>
        /// Shows a row without letting the cursor land on it. Like set_as_visible, it does nothing
        /// for rows that the title bar does not report on its page.
        /// </summary>
        private void set_as_visible_but_not_selectable(string id)
        {
            if (m_title_bar.PageHasThisOption(id))
            {
                m_menu_controller.SetIsEnabledById(id, true);
                m_menu_controller.SetIsSelectableById(id, false);
                m_menu_controller.SetIsVisibleById(id, true);
            }
        }

        /// <summary>
        /// Enables, makes selectable and shows a row, but only when the title bar reports it on its
        /// page. Rows from other pages therefore stay hidden even when their pattern state would
        /// show them.
        /// </summary>
        private void set_as_visible(string id)
        {
            if (m_title_bar.PageHasThisOption(id))
            {
                m_menu_controller.SetIsEnabledById(id, true);
                m_menu_controller.SetIsSelectableById(id, true);
                m_menu_controller.SetIsVisibleById(id, true);
            }
        }

        /// <summary>
        /// Disables, unselects and hides the row whether or not it is on the page, so hiding always
        /// takes effect.
        /// </summary>
        private void set_as_hidden(string id)
        {
            m_menu_controller.SetIsEnabledById(id, false);
            m_menu_controller.SetIsSelectableById(id, false);
            m_menu_controller.SetIsVisibleById(id, false);
        }

        /// <summary>
        /// Toggles the Preset row, then resets the scroll window so the list layout matches the
        /// changed row count.
        /// </summary>
        private void hide_preset_options()
        {
            set_as_hidden("Preset");
            m_menu_controller.ResetScrollWindow();
        }

        private void show_preset_options()
        {
            set_as_visible("Preset");
            m_menu_controller.ResetScrollWindow();
        }

        /// <summary>
        /// Records the list state that HaveMadeChanges later compares against with
        /// ChangedFromSnapshot.
        /// </summary>
        private void mark_list_savepoint()
        {
            m_menu_controller.SaveSnapshot();
        }

        private bool have_made_changes()
        {
            return m_menu_controller.ChangedFromSnapshot();
        }

        /// <summary>
        /// Gives a row its choice count and current value, or hides it when there is at most one
        /// value. For example, total 5 with current 2 sets five choices and selects "2", while
        /// total 1 hides the row. A row that is currently hidden gets its choices but stays hidden.
        /// </summary>
        private void set_slider_value(SliderValueSetter val_setter)
        {
            if (val_setter.m_total_values > 1)
            {
                // Re-running set_as_visible on a visible row restores enabled and selectable,
                // which an earlier hide would have cleared.
                if(m_menu_controller.IsVisible(val_setter.m_menu_option))
                {
                    set_as_visible(val_setter.m_menu_option);
                }

                m_menu_controller.SetSubControlNumberOfChoices(val_setter.m_menu_option, val_setter.m_total_values);
                m_menu_controller.SetSubControlSelectedById(val_setter.m_menu_option, val_setter.m_cur_value.ToString());
            }
            else
            {
                // At one value or fewer there is nothing to choose, so the row is hidden rather
                // than shown as a single-choice slider.
                set_as_hidden(val_setter.m_menu_option);
            }

            // just make sure everything's aligned!
            m_menu_controller.ResetScrollWindow();
        }

        /// <summary>
        /// Selects the sub-control whose ID is the value's string form, for example 3 becomes "3".
        /// The row's visibility is left alone.
        /// </summary>
        private void set_value(SwitchValueSetter val_setter)
        {
            m_menu_controller.SetSubControlSelectedById(val_setter.m_menu_option, val_setter.m_cur_value.ToString());
        }

        /// <summary>
        /// Writes "Decal Layout[n/m]" for the highlighted slot, where n is the builder's panel-set
        /// index plus one and m is that slot's total decal styles. With panel index 0 and 3 styles
        /// it reads "Decal Layout[1/3]". An empty slot reads "Decal Layout[-/3]", and a null picker
        /// leaves the text unchanged.
        /// </summary>
        void update_alt_1_decal_button(PaintKitSpriteChooserData our_sprite_picker)
        {
            // Uses the current selection, not the picker argument, to find the slot, so the
            // highlight must still be on the decal row.
            int decal_slot_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
            if (our_sprite_picker != null)
            {
                if (our_sprite_picker.sfd != null)
                    m_decal_alt_1_mui_button_prompt.SetButtonPromptText("Decal Layout[" + (BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetPanelSetIdx() + 1) + "/" + BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitTotalDecalStyles(decal_slot_idx) + "]");
                else
                    m_decal_alt_1_mui_button_prompt.SetButtonPromptText("Decal Layout[-/" + BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitTotalDecalStyles(decal_slot_idx) + "]");
            }
        }

        /// <summary>
        /// Opens the decal picker for the highlighted slot at that row's screen height, with the
        /// style the builder reports for the slot's panel. The highlight must be a decal ID,
        /// because the dictionary indexer throws for any other row.
        /// </summary>
        private IEnumerator popup_decal_picker()
        {
            PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
            int cur_decal_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
            // The style comes from the builder's panel state for this slot, which modify_decal
            // sets just before this runs.
            int set_idx = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitDecalStyleFromPanel(cur_decal_idx);
            update_alt_1_decal_button(our_sprite_picker);
            yield return m_decal_picker.Show(our_sprite_picker, set_idx, m_menu_controller.GetSelectVisualPosition().y);
        }

        /// <summary>
        /// The same lookup as popup_decal_picker, but it swaps the picker's contents in place
        /// without waiting. It serves the style and set switching messages while the picker is
        /// already open.
        /// </summary>
        private void switch_decal_sets()
        {
            PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
            int cur_decal_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
            int set_idx = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitDecalStyleFromPanel(cur_decal_idx);
            update_alt_1_decal_button(our_sprite_picker);
            m_decal_picker.ChangeDecalSets(our_sprite_picker, set_idx, m_menu_controller.GetSelectVisualPosition().y, m_anim_system);
        }

        /// <summary>
        /// Starts editing a decal slot. It snapshots the slot for cancel, points the builder at the
        /// decal set and panel set to browse, then opens the picker. For example, a slot whose
        /// sfd.set is 2 browses set 2, while an empty slot or a set below 0 browses whatever
        /// GetCurrentDecalSet returns.
        /// </summary>
        private IEnumerator modify_decal()
        {
            int decal_slot_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
            PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];

            // The snapshot copies the three fields into the long-lived holder, so the picker's own
            // object can change during browsing without losing the rollback values.
            m_original_decal_selected.sfd = our_sprite_picker.sfd;
            m_original_decal_selected.sprite = our_sprite_picker.sprite;
            m_original_decal_selected.panel_set = our_sprite_picker.panel_set;

            int decal_set = 0;
            if (our_sprite_picker.sfd != null && our_sprite_picker.sfd.set >= 0)
            {
                // this decal is already spoken for, so use the same set
                decal_set = our_sprite_picker.sfd.set;
            }
            else
            {
                // this decal is not in use, so use the one we're currently looking at
                decal_set = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetCurrentDecalSet();
            }

            int panel_set = our_sprite_picker.panel_set;
            // Must run before popup_decal_picker, because that method reads the panel style back
            // from the builder.
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.SetCurrentDecalSetAndPanelSet(decal_slot_idx, decal_set, panel_set, false);
            yield return popup_decal_picker();
        }

        /// <summary>
        /// Rolls the highlighted slot back to the snapshot from modify_decal and pushes the
        /// restored slot to the builder. It then closes the picker with false and resets the B
        /// prompt to "Exit".
        /// </summary>
        private IEnumerator cancel_decal_select()
        {
            PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[m_menu_controller.GetCurrentSelectedID()];
            if (our_sprite_picker != null)
            {
                our_sprite_picker.sfd = m_original_decal_selected.sfd;

                int decal_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
                // A null slot in the definition is left null; only an existing slot gets the
                // snapshot's set, index and panel set written back.
                if (m_outfit_def.decals[decal_idx] != null)
                {
                    m_outfit_def.decals[decal_idx].sfd_set = m_original_decal_selected.sfd.set;
                    m_outfit_def.decals[decal_idx].sfd_idx_in_set = m_original_decal_selected.sfd.idx_in_set;
                    m_outfit_def.decals[decal_idx].panel_set = m_original_decal_selected.panel_set;
                }

                // Sends the restored slot to the builder before set_decal_sprite_data rebuilds the
                // picker's sfd from that same slot data.
                BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.SetOneOutfitDecal(get_decal_idx(m_menu_controller.GetCurrentSelectedID()), m_outfit_def.decals[decal_idx]);
                set_decal_sprite_data(m_menu_controller.GetCurrentSelectedID(), m_outfit_def.decals[decal_idx]);
            }
            yield return m_decal_picker.HideDecals(false);
            m_b_mui_button_prompt.SetButtonPromptText("Exit");
        }

        /// <summary>
        /// Closes the picker with true and keeps whatever save_decal_slot last wrote into
        /// m_outfit_def during browsing. It refreshes the picker data from that slot and sends the
        /// slot to the builder.
        /// </summary>
        private IEnumerator accept_decal_select()
        {
            int decal_slot_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
            yield return m_decal_picker.HideDecals(true);
            m_b_mui_button_prompt.SetButtonPromptText("Exit");
            // The slot in m_outfit_def was already replaced by save_decal_slot, so accepting only
            // syncs the row's data with it.
            set_decal_sprite_data(m_menu_controller.GetCurrentSelectedID(), m_outfit_def.decals[decal_slot_idx]);

            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.SetOneOutfitDecal(get_decal_idx(m_menu_controller.GetCurrentSelectedID()), m_outfit_def.decals[decal_slot_idx]);
        }

        /// <summary>
        /// Returns the position of the ID in CC_Constants.DECAL_IDS, or -1 when it is absent. The
        /// result is used directly as a decals array index, so callers must pass a decal row ID.
        /// </summary>
        int get_decal_idx(string control_name)
        {
            for (int i = 0; i < CC_Constants.DECAL_IDS.Length; i++)
            {
                if (control_name == CC_Constants.DECAL_IDS[i])
                {
                    return i;
                }
            }

            return -1;
        }

        // SAVE the decal parameters ON THE FLY, without closing the menu
        void save_decal_slot()
        {
            // Reads the highlighted slot's picker and, if it exists, replaces that slot in
            // m_outfit_def with a new DecalPanelData built from the picker's selected element. It
            // then records the builder's panel-set index, refreshes the prompt and pushes the slot
            // to the builder.
            string my_control_title = m_menu_controller.GetCurrentSelectedID();
            PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[my_control_title];

            if (our_sprite_picker != null)
            {
                // The picker's selected element supplies both the row's display name, through
                // GetLabel, and the decal data.
                MachDecalListDataElement mdlde = m_decal_picker.GetSelectedPayload();

                our_sprite_picker.name = mdlde.GetLabel();

                int decal_idx = get_decal_idx(my_control_title);

                // A new DecalPanelData is built, so earlier references to the old slot object,
                // such as one copied in by set_from_outfit_def, keep their values.
                m_outfit_def.decals[decal_idx] = new TextureBuilder.TextureBuilder.DecalPanelData(mdlde.decal);
                m_outfit_def.decals[decal_idx].panel_set = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetPanelSetIdx();

                update_alt_1_decal_button(our_sprite_picker);
                BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.SetOneOutfitDecal(get_decal_idx(m_menu_controller.GetCurrentSelectedID()), m_outfit_def.decals[decal_idx]);
            }
        }

        /// <summary>
        /// Moves the slot to its next decal style, then refreshes the picker and saves. The order
        /// matters: switch_decal_sets reads the new style from the builder, and save_decal_slot
        /// reads the refreshed selection.
        /// </summary>
        private void switch_decal_style()
        {
            int decal_idx = get_decal_idx(m_menu_controller.GetCurrentSelectedID());
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.NextOutfitDecalStyle(decal_idx);
            switch_decal_sets();
            save_decal_slot();
        }

        /// <summary>
        /// Steps the builder to the next decal set, then refreshes the open picker and saves the
        /// slot so the preview follows what is being browsed.
        /// </summary>
        private void next_decal_set()
        {
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.NextDecalSet();
            switch_decal_sets();
            save_decal_slot();
        }

        /// <summary>
        /// Same as next_decal_set, but steps the builder to the previous set before the refresh and
        /// save.
        /// </summary>
        private void prev_decal_set()
        {
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.PrevDecalSet();
            switch_decal_sets();
            save_decal_slot();
        }

        /// <summary>
        /// True when the highlighted row is one of the nine decal IDs. Senders can use it to decide
        /// whether ModifyDecal applies.
        /// </summary>
        private bool get_payload_has_sprite_picker()
        {
            return m_sprite_picker_controls.ContainsKey(m_menu_controller.GetCurrentSelectedID());
        }

        /// <summary>
        /// True when the highlighted row is a color key, which is the precondition for
        /// modify_paint_color and update_color.
        /// </summary>
        private bool get_payload_has_color_swatch()
        {
            return m_color_picker_controls.ContainsKey(m_menu_controller.GetCurrentSelectedID());
        }

        private string change_color_text()
        {
            return "Change Color";
        }

        /// <summary>
        /// Copies color_idx, shading_idx and rainbow_color into the existing dictionary object
        /// instead of replacing it, so the object shared with the row's node keeps its identity. An
        /// unknown option ID makes the indexer throw.
        /// </summary>
        private void set_color_value(ColorValueSetter set_val)
        {
            DORNEMEXColorPickerColor our_color = m_color_picker_controls[set_val.m_menu_option];
            if (our_color != null)
            {
                our_color.color_idx = set_val.m_cur_value.color_idx;
                our_color.shading_idx = set_val.m_cur_value.shading_idx;
                our_color.rainbow_color = set_val.m_cur_value.rainbow_color;
            }
        }

        /// <summary>
        /// Rebuilds a decal row's picker data from panel data and stores that same panel data, not
        /// a copy, in m_outfit_def. The row keeps a name only when the data holds a set of 0 or
        /// more; otherwise the name is cleared.
        /// </summary>
        private void set_decal_sprite_data(string control_id, TextureBuilder.TextureBuilder.DecalPanelData decal_panel_data)
        {
            PaintKitSpriteChooserData our_sprite_picker = m_sprite_picker_controls[control_id];
            int decal_idx = get_decal_idx(control_id);

            if (our_sprite_picker != null)
            {
                // A new SpriteFinderData is built from the panel data on every call, including
                // when that data is null.
                our_sprite_picker.sfd = new TextureBuilder.TextureBuilder.SpriteFinderData(decal_panel_data);
                // A null slot falls back to panel set 0.
                our_sprite_picker.panel_set = decal_panel_data != null ? decal_panel_data.panel_set : 0;

                if (decal_panel_data != null && decal_panel_data.sfd_set >= 0)
                {
                    our_sprite_picker.name = m_decal_picker.GetDecalName(our_sprite_picker.sfd);
                }
                else
                {
                    our_sprite_picker.name = null; // no decal here!
                }

                // Stores the given reference, so the caller is responsible for copying the data
                // first when it must not be shared; set_from_outfit_def does this through
                // copy_dpd.
                m_outfit_def.decals[decal_idx] = decal_panel_data;
            }
        }

        /// <summary>
        /// Replaces a name row with a one-option element holding the entered name, labelled "First
        /// Name" or "Last Name". Any other fieldId gets an empty label but is still passed to
        /// UpdateDataElement.
        /// </summary>
        void set_name(NamePacket name_info)
        {
            string res = "";
            if (name_info.fieldId == "FirstName")
            {
                res = "First Name";
            }
            else if (name_info.fieldId == "LastName")
            {
                res = "Last Name";
            }

            string[] name_options = new string[] { name_info.nameEntry };
            m_menu_controller.UpdateDataElement(name_info.fieldId, MachDataElementUtil.MakeVListSubDataElement(name_info.fieldId, res, MachDataElementUtil.CreateControlNodes(name_options), name_options[0]));
        }

        /// <summary>
        /// Changes only visibility and selectability of the two name rows. Their enabled flag is
        /// left as it is, unlike the set_as helpers.
        /// </summary>
        private void show_name_entry(bool show)
        {
            m_menu_controller.SetIsVisibleById("FirstName", show);
            m_menu_controller.SetIsSelectableById("FirstName", show);

            m_menu_controller.SetIsVisibleById("LastName", show);
            m_menu_controller.SetIsSelectableById("LastName", show);
        }

        /// <summary>
        /// Null-preserving copy through the DecalPanelData copy constructor, so the definition
        /// keeps its own slot objects.
        /// </summary>
        private TextureBuilder.TextureBuilder.DecalPanelData copy_dpd(TextureBuilder.TextureBuilder.DecalPanelData dpd)
        {
            if(dpd != null)
                return new TextureBuilder.TextureBuilder.DecalPanelData(dpd);
            return null;
        }

        /// <summary>
        /// Wraps the arguments in a SwitchOptionsSetter and passes them to UpdateSwitchOptions,
        /// with -1 given as the third value.
        /// </summary>
        private void update_switch(string menu_option_id, string menu_option_label, int total_values, int cur_value, string[] labels)
        {
            m_menu_controller.UpdateSwitchOptions(new MachBasicVerticalListController.SwitchOptionsSetter(
                menu_option_id, 
                menu_option_label, 
                -1, 
                total_values, 
                cur_value, 
                labels));
        }

        /// <summary>
        /// Loads an outfit definition into the menu and into the decal state. It sets switch and
        /// intensity selections, copies colors into the shared color objects, rebuilds the pattern
        /// switches, fixes visibility and copies every decal slot. The outfit texture is not
        /// rebuilt here; that happens when set_outfit_override runs.
        /// </summary>
        private void set_from_outfit_def(TextureBuilder.TextureBuilder.OutfitDefinition od)
        {
            m_menu_controller.SetSubControlSelectedById("Outfit Style", od.outfit_pinstripe_idx.ToString());
            m_menu_controller.SetSubControlSelectedById("Hat Pinstripe", od.outfit_hat_pinstripe_idx.ToString());

            // Colors go through set_color_value, so the definition's color objects are copied
            // field by field and never shared with the menu.
            set_color_value(new ColorValueSetter("Outfit Base Color", od.base_color));
            set_color_value(new ColorValueSetter("Base Fill", od.base_pattern_color));
            m_menu_controller.SetSubControlSelectedById("Base Pattern Intensity", od.base_pattern_intensity.ToString());

            set_color_value(new ColorValueSetter("Outfit Color 1", od.pinstripe1_start));
            set_color_value(new ColorValueSetter("Outfit Color 2", od.pinstripe2_start));
            set_color_value(new ColorValueSetter("Outfit Color 3", od.pinstripe3_start));

            set_color_value(new ColorValueSetter("Outfit Fill 1", od.pinstripe_fill1));
            set_color_value(new ColorValueSetter("Outfit Fill 2", od.pinstripe_fill2));
            set_color_value(new ColorValueSetter("Outfit Fill 3", od.pinstripe_fill3));
            m_menu_controller.SetSubControlSelectedById("Outfit Pattern1 Intensity", od.pinstripe_pattern_intensity1.ToString());
            m_menu_controller.SetSubControlSelectedById("Outfit Pattern2 Intensity", od.pinstripe_pattern_intensity2.ToString());
            m_menu_controller.SetSubControlSelectedById("Outfit Pattern3 Intensity", od.pinstripe_pattern_intensity3.ToString());

            set_color_value(new ColorValueSetter("Helmet Base Color", od.hat_base_color));
            set_color_value(new ColorValueSetter("Helmet Base Fill", od.hat_base_pattern_color));
            m_menu_controller.SetSubControlSelectedById("Hat Base Pattern Intensity", od.hat_base_pattern_intensity.ToString());

            set_color_value(new ColorValueSetter("Hat Color 1", od.hat_pinstripe1_start));
            set_color_value(new ColorValueSetter("Hat Color 2", od.hat_pinstripe2_start));
            set_color_value(new ColorValueSetter("Hat Color 3", od.hat_pinstripe3_start));

            set_color_value(new ColorValueSetter("Hat Fill 1", od.hat_fill1));
            set_color_value(new ColorValueSetter("Hat Fill 2", od.hat_fill2));
            set_color_value(new ColorValueSetter("Hat Fill 3", od.hat_fill3));
            m_menu_controller.SetSubControlSelectedById("Hat Pattern1 Intensity", od.hat_pattern_intensity1.ToString());
            m_menu_controller.SetSubControlSelectedById("Hat Pattern2 Intensity", od.hat_pattern_intensity2.ToString());
            m_menu_controller.SetSubControlSelectedById("Hat Pattern3 Intensity", od.hat_pattern_intensity3.ToString());

            // Pattern names and counts come from the builder, so the paint kit must already be
            // enabled when SetFromOutfitDef arrives.
            string[] base_names = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitPatternNames();
            string[] hat_names = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatPatternNames();

            // With 6 outfit patterns, for example, each outfit pattern switch gets 7 choices.
            int outfit_total_pattern_options = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitPatternCount() + 1; // one for "none"
            int hat_total_pattern_options = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatPatternCount() + 1; // one for "none"

            // Each switch starts on the builder's index for the definition's stored pattern sprite
            // finder.
            update_switch("Base Pattern", "  Pattern", outfit_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindOutfitLayerDetailIdx(od.base_pattern), base_names);
            update_switch("Outfit Pattern 1", "  Pattern", outfit_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindOutfitLayerDetailIdx(od.pinstripe1_pattern), base_names);
            update_switch("Outfit Pattern 2", "  Pattern", outfit_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindOutfitLayerDetailIdx(od.pinstripe2_pattern), base_names);
            update_switch("Outfit Pattern 3", "  Pattern", outfit_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindOutfitLayerDetailIdx(od.pinstripe3_pattern), base_names);

            update_switch("Helmet Base Pattern", "  Pattern", hat_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindHatLayerDetailIdx(od.hat_base_pattern), hat_names);
            update_switch("Hat Pattern 1", "  Pattern", hat_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindHatLayerDetailIdx(od.hat_pinstripe1_pattern), hat_names);
            update_switch("Hat Pattern 2", "  Pattern", hat_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindHatLayerDetailIdx(od.hat_pinstripe2_pattern), hat_names);
            update_switch("Hat Pattern 3", "  Pattern", hat_total_pattern_options, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.FindHatLayerDetailIdx(od.hat_pinstripe3_pattern), hat_names);

            // All eight pattern rows are hidden first. update_gradient_options below may show the
            // pinstripe pattern rows again, but it never shows Base Pattern or Helmet Base
            // Pattern, so those two stay hidden.
            set_as_hidden("Base Pattern");
            set_as_hidden("Outfit Pattern 1");
            set_as_hidden("Outfit Pattern 2");
            set_as_hidden("Outfit Pattern 3");
            set_as_hidden("Helmet Base Pattern");
            set_as_hidden("Hat Pattern 1");
            set_as_hidden("Hat Pattern 2");
            set_as_hidden("Hat Pattern 3");

            // Recomputes fill and intensity visibility from the pattern and pinstripe selections
            // that were just loaded.
            update_gradient_options();

            // Iterates over m_outfit_def.decals.Length, so od.decals and CC_Constants.DECAL_IDS
            // must have at least that many entries.
            for(int i = 0; i < m_outfit_def.decals.Length; ++i)
            {
                // Each slot is copied, so later edits through save_decal_slot or cancel never
                // change the caller's definition.
                m_outfit_def.decals[i] = copy_dpd(od.decals[i]);
                set_decal_sprite_data(CC_Constants.DECAL_IDS[i], m_outfit_def.decals[i]);
                BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.SetOneOutfitDecal(i, m_outfit_def.decals[i]);
            }
        }

        /// <summary>
        /// Payload readers, one per option ID. The strings must match the IDs used in
        /// init_settings_controller, and set_outfit_override calls them to fill the definition.
        /// </summary>
        private DORNEMEXColorPickerColor get_outfit_base()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Base Color");
        }

        private DORNEMEXColorPickerColor get_outfit_fill()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Base Fill");
        }

        private DORNEMEXColorPickerColor get_outfit_color_1_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Color 1");
        }

        private DORNEMEXColorPickerColor get_outfit_color_2_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Color 2");
        }

        private DORNEMEXColorPickerColor get_outfit_color_3_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Color 3");
        }

        private DORNEMEXColorPickerColor get_outfit_fill_1_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Fill 1");
        }

        private DORNEMEXColorPickerColor get_outfit_fill_2_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Fill 2");
        }

        private DORNEMEXColorPickerColor get_outfit_fill_3_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Outfit Fill 3");
        }

        /// <summary>
        /// Returns the selected base pattern index. It is -1 when no pattern is chosen, and callers
        /// check for 0 or more before asking the builder for a sprite finder.
        /// </summary>
        private int get_base_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Base Pattern");
        }

        private int get_pinstripe_1_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Outfit Pattern 1");
        }

        private int get_pinstripe_2_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Outfit Pattern 2");
        }

        private int get_pinstripe_3_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Outfit Pattern 3");
        }

        /// <summary>
        /// Reads the "Outfit Style" row. Its value is stored as outfit_pinstripe_idx and is used to
        /// ask the builder how many color layers each pinstripe has.
        /// </summary>
        private int get_outfit_idx()
        {
            return m_menu_controller.GetPayloadById<int>("Outfit Style");
        }

        private DORNEMEXColorPickerColor get_hat_base()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Helmet Base Color");
        }

        private DORNEMEXColorPickerColor get_hat_fill()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Helmet Base Fill");
        }

        private int get_hat_base_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Helmet Base Pattern");
        }

        private int get_hat_pinstripe_1_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Hat Pattern 1");
        }

        private int get_hat_pinstripe_2_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Hat Pattern 2");
        }

        private int get_hat_pinstripe_3_pattern()
        {
            return m_menu_controller.GetPayloadById<int>("Hat Pattern 3");
        }

        /// <summary>
        /// Reads the "Hat Pinstripe" switch, which offers values 0 to 99. update_gradient_options
        /// checks it for 0 or more before asking about hat layers.
        /// </summary>
        private int get_hat_pinstripe_idx()
        {
            return m_menu_controller.GetPayloadById<int>("Hat Pinstripe");
        }

        private DORNEMEXColorPickerColor get_hat_color_1_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Hat Color 1");
        }

        private DORNEMEXColorPickerColor get_hat_color_2_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Hat Color 2");
        }

        private DORNEMEXColorPickerColor get_hat_color_3_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Hat Color 3");
        }

        private DORNEMEXColorPickerColor get_hat_fill_1_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Hat Fill 1");
        }

        private DORNEMEXColorPickerColor get_hat_fill_2_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Hat Fill 2");
        }

        private DORNEMEXColorPickerColor get_hat_fill_3_start()
        {
            return m_menu_controller.GetPayloadById<DORNEMEXColorPickerColor>("Hat Fill 3");
        }

        /// <summary>
        /// Serves the GetLiveOutfitDef request with the m_outfit_def field that set_outfit_override
        /// fills.
        /// </summary>
        private TextureBuilder.TextureBuilder.OutfitDefinition get_live_outfit_def()
        {
            return m_outfit_def;
        }

        const int MAX_PINSTRIPES = 50;
        const int MAX_PATTERNS = 50;
        /// <summary>
        /// Rebuilds the live definition from the menu and has the builder render it. It first syncs
        /// every decal row from m_outfit_def. If any outfit color list is empty or starts with
        /// null, or the builder is not ready, it only updates decals. Otherwise it reads every
        /// color, intensity and pattern, recomputes visibility, builds the texture, copies the
        /// render texture to the live texture and updates decals.
        /// </summary>
        private void set_outfit_override()
        {
            for (int i = 0; i < m_outfit_def.decals.Length; ++i)
            {
                set_decal_sprite_data(CC_Constants.DECAL_IDS[i], m_outfit_def.decals[i]);
            }

            // The guard checks only the outfit base list and the three outfit color lists, plus
            // the builder's ReadyToBuildOutfit; the hat lists are not checked.
            if ((m_outfit_base.Count < 1) || (m_outfit_base[0] == null) ||
                (m_outfit_color1.Count < 1) || (m_outfit_color1[0] == null) ||
                (m_outfit_color2.Count < 1) || (m_outfit_color2[0] == null) ||
                (m_outfit_color3.Count < 1) || (m_outfit_color3[0] == null) ||
                !BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.ReadyToBuildOutfit())
            {
                // Even when the outfit cannot be built yet, the decals are still sent, so the
                // decal preview stays current.
                BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.UpdateOutfitAllDecals(m_outfit_def);
                return;
            }

            m_outfit_def.base_color = get_outfit_base();
            m_outfit_def.base_pattern_color = get_outfit_fill();
            m_outfit_def.base_pattern_intensity = m_menu_controller.GetPayloadById<int>("Base Pattern Intensity");
            // Every pattern is cleared before it is read, so a selection of -1 leaves the pattern
            // empty instead of keeping a stale one.
            m_outfit_def.base_pattern.ClearData();

            m_outfit_def.pinstripe1_pattern.ClearData();
            m_outfit_def.pinstripe2_pattern.ClearData();
            m_outfit_def.pinstripe3_pattern.ClearData();

            m_outfit_def.hat_base_color = get_hat_base();
            m_outfit_def.hat_base_pattern_color = get_hat_fill();
            m_outfit_def.hat_base_pattern_intensity = m_menu_controller.GetPayloadById<int>("Hat Base Pattern Intensity");
            m_outfit_def.hat_base_pattern.ClearData();

            m_outfit_def.hat_pinstripe1_pattern.ClearData();
            m_outfit_def.hat_pinstripe2_pattern.ClearData();
            m_outfit_def.hat_pinstripe3_pattern.ClearData();

            // OUTFIT PINSTRIPES
            m_outfit_def.pinstripe1_start = get_outfit_color_1_start();
            m_outfit_def.pinstripe2_start = get_outfit_color_2_start();
            m_outfit_def.pinstripe3_start = get_outfit_color_3_start();

            m_outfit_def.pinstripe_fill1 = get_outfit_fill_1_start();
            m_outfit_def.pinstripe_fill2 = get_outfit_fill_2_start();
            m_outfit_def.pinstripe_fill3 = get_outfit_fill_3_start();
            m_outfit_def.pinstripe_pattern_intensity1 = m_menu_controller.GetPayloadById<int>("Outfit Pattern1 Intensity");
            m_outfit_def.pinstripe_pattern_intensity2 = m_menu_controller.GetPayloadById<int>("Outfit Pattern2 Intensity");
            m_outfit_def.pinstripe_pattern_intensity3 = m_menu_controller.GetPayloadById<int>("Outfit Pattern3 Intensity");

            m_outfit_def.outfit_pinstripe_idx = get_outfit_idx();

            // For example, Base Pattern 3 stores GetOutfitPatternSpriteFinder(3), while -1 skips
            // the assignment and keeps the cleared value.
            int pattern_idx = get_base_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.base_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitPatternSpriteFinder(pattern_idx);
            }
         
            pattern_idx = get_pinstripe_1_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.pinstripe1_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitPatternSpriteFinder(pattern_idx);
            }

            pattern_idx = get_pinstripe_2_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.pinstripe2_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitPatternSpriteFinder(pattern_idx);
            }

            pattern_idx = get_pinstripe_3_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.pinstripe3_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitPatternSpriteFinder(pattern_idx);
            }

            // HAT PINSTRIPES
            m_outfit_def.outfit_hat_pinstripe_idx = get_hat_pinstripe_idx();

            m_outfit_def.hat_pinstripe1_start = get_hat_color_1_start();
            m_outfit_def.hat_pinstripe2_start = get_hat_color_2_start();
            m_outfit_def.hat_pinstripe3_start = get_hat_color_3_start();

            m_outfit_def.hat_fill1 = get_hat_fill_1_start();
            m_outfit_def.hat_fill2 = get_hat_fill_2_start();
            m_outfit_def.hat_fill3 = get_hat_fill_3_start();
            m_outfit_def.hat_pattern_intensity1 = m_menu_controller.GetPayloadById<int>("Hat Pattern1 Intensity");
            m_outfit_def.hat_pattern_intensity2 = m_menu_controller.GetPayloadById<int>("Hat Pattern2 Intensity");
            m_outfit_def.hat_pattern_intensity3 = m_menu_controller.GetPayloadById<int>("Hat Pattern3 Intensity");

            // Hat patterns use the hat lookups, GetHatPatternSpriteFinder, in place of the outfit
            // ones, with the same check for 0 or more.
            pattern_idx = get_hat_base_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.hat_base_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatPatternSpriteFinder(pattern_idx);
            }

            pattern_idx = get_hat_pinstripe_1_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.hat_pinstripe1_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatPatternSpriteFinder(pattern_idx);
            }

            pattern_idx = get_hat_pinstripe_2_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.hat_pinstripe2_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatPatternSpriteFinder(pattern_idx);
            }

            pattern_idx = get_hat_pinstripe_3_pattern();
            if (pattern_idx >= 0)
            {
                m_outfit_def.hat_pinstripe3_pattern = BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatPatternSpriteFinder(pattern_idx);
            }

            // Runs before the build so that row visibility matches the pattern and pinstripe state
            // being rendered.
            update_gradient_options();

            // The texture is built first and then copied to the live texture, so the copy picks up
            // this definition's render.
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.BuildOutfitTexture(m_outfit_def);
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.CopyRenderTextureToLiveTexture();
            // Decals are applied last, on top of the texture just copied.
            BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.UpdateOutfitAllDecals(m_outfit_def);
        }

        /// <summary>
        /// Moves the list highlight to the row with the given ID.
        /// </summary>
        void set_selected_menu_option(string selected_item)
        {
            m_menu_controller.SetSelectedById(selected_item);
        }

        void show_cancel_button(bool show)
        {
            m_b_button_prompt.SetActive(show);
        }

        /// <summary>
        /// The button tag is looked up each time it is shown, so the text follows the current
        /// UI_ALT_1 binding.
        /// </summary>
        private void show_career_alt1_button(bool show)
        {
            m_career_alt_1_text_prompt.text = string.Format("Press {0} to Continue", MachStyleSupplier.GetButtonTag(GameDigitalControlType.UI_ALT_1));
            m_career_alt_1_text_prompt.gameObject.SetActive(show);
        }

        private void show_decal_alt1_button(bool show)
        {
            m_decal_alt_1_button_prompt.SetActive(show);
        }

        /// <summary>
        /// Created in mach_init from m_screen_animator. The transition methods depend on mach_init
        /// having run.
        /// </summary>
        DORNEMEXAnimator character_creator_transition_on;
        DORNEMEXAnimator character_creator_transition_off;

        /// <summary>
        /// Builds the menu and registers every message. RegisterImmediateAction takes methods that
        /// finish at once, RegisterAction takes coroutines the registry can wait on, and
        /// RegisterRequest takes methods that return a value. Method groups on m_menu_controller,
        /// m_title_bar, m_decal_picker and m_color_picker bind to the objects referenced at this
        /// point, so those serialized fields must be assigned before mach_init.
        /// </summary>
        protected override void mach_init()
        {
            // The B prompt component is fetched before any decal handler can set its text.
            m_b_mui_button_prompt = m_b_button_prompt.GetComponent<ButtonPrompt>();

            // The list must be initialised before any handler that reads payloads or dictionaries
            // can be called.
            init_settings_controller();
            m_msg_handler_registry.RegisterImmediateAction("SaveOutfitTextures", save_outfit_textures);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowCancelButton", show_cancel_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowCareerAlt1Button", show_career_alt1_button);
            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowDecalAlt1Button", show_decal_alt1_button);

            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);

            // Left and right are registered as coroutines because the controller's move returns an
            // IEnumerator.
            m_msg_handler_registry.RegisterAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterAction("SelectRight", select_right);

            m_msg_handler_registry.RegisterRequest<string, int>("GetPayloadById", get_payload_by_id);

            m_msg_handler_registry.RegisterRequest<string, DORNEMEXColorPickerColor>("GetColorById", get_color_by_id);
            m_msg_handler_registry.RegisterRequest<string, PaintKitSpriteChooserData>("GetSCDById", get_scd_by_id);
            m_msg_handler_registry.RegisterRequest<string, string>("GetNameById", get_string_by_id);

            // MarkListSavepoint and HaveMadeChanges work as a pair: the first records a snapshot
            // and the second compares against it.
            m_msg_handler_registry.RegisterImmediateAction("MarkListSavepoint", mark_list_savepoint);
            m_msg_handler_registry.RegisterRequest<bool>("HaveMadeChanges", have_made_changes);
            m_msg_handler_registry.RegisterRequest<string>("CurrentSelection", get_current_menu_selection);

            m_msg_handler_registry.RegisterImmediateAction("HidePresets", hide_preset_options);
            m_msg_handler_registry.RegisterImmediateAction("ShowPresets", show_preset_options);

            // SetCareerMode should be sent before GetScreenReady, because the page layout is fixed
            // when the pages are added.
            m_msg_handler_registry.RegisterAction("GetScreenReady", get_screen_ready);
            m_msg_handler_registry.RegisterImmediateAction<bool>("SetCareerMode", set_career_mode);

            // Switch option updates from other code go straight to the controller without passing
            // through update_switch.
            m_msg_handler_registry.RegisterImmediateAction<MachBasicVerticalListController.SwitchOptionsSetter>("UpdateSwitchOptions", m_menu_controller.UpdateSwitchOptions);

            m_msg_handler_registry.RegisterAction("CleanupScreen", cleanup_screen);

            m_msg_handler_registry.RegisterRequest<bool>("DoesCurrentSelectionHaveSpriteSelector", get_payload_has_sprite_picker);
            m_msg_handler_registry.RegisterRequest<bool>("DoesCurrentSelectionHaveColorSwatch", get_payload_has_color_swatch);

            // The bumpers page through the title bar, and GetPage reports its current page.
            m_msg_handler_registry.RegisterImmediateAction<Action>("RightBumper", m_title_bar.NextPage);
            m_msg_handler_registry.RegisterImmediateAction<Action>("LeftBumper", m_title_bar.PrevPage);
            m_msg_handler_registry.RegisterRequest<int>("GetPage", m_title_bar.GetPage);

            m_msg_handler_registry.RegisterImmediateAction<string>("SetAButtonPrompt", set_a_button_text);

            // The decal flow: ModifyDecal opens the picker, PickDecalUp and PickDecalDown and the
            // style and set messages browse, SaveDecalSlot writes the slot, and AcceptDecalSelect
            // or CancelDecalSelect closes it.
            m_msg_handler_registry.RegisterAction("ModifyDecal", modify_decal);
            m_msg_handler_registry.RegisterImmediateAction("PickDecalUp", m_decal_picker.SelectUp);
            m_msg_handler_registry.RegisterImmediateAction("PickDecalDown", m_decal_picker.SelectDown);
            m_msg_handler_registry.RegisterImmediateAction("SwitchDecalStyle", switch_decal_style);
            m_msg_handler_registry.RegisterImmediateAction("NextDecalSet", next_decal_set);
            m_msg_handler_registry.RegisterImmediateAction("PrevDecalSet", prev_decal_set);
            m_msg_handler_registry.RegisterAction("CancelDecalSelect", cancel_decal_select);
            m_msg_handler_registry.RegisterAction("AcceptDecalSelect", accept_decal_select);
            m_msg_handler_registry.RegisterImmediateAction("SaveDecalSlot", save_decal_slot);

            // The color flow: ModifyPaintColor opens the picker at the selected row, the up, down,
            // accept and back messages go to the picker, PickColorDone asks whether it has
            // finished, and PickColorUpdateColor copies its color into the option.
            m_msg_handler_registry.RegisterAction("ModifyPaintColor", modify_paint_color);
            m_msg_handler_registry.RegisterAction("PickColorAcceptButton", m_color_picker.AcceptButtonPressed);
            m_msg_handler_registry.RegisterAction("PickColorBackButton", m_color_picker.BackButtonPressed);
            m_msg_handler_registry.RegisterImmediateAction("PickColorUp", m_color_picker.UpPressed);
            m_msg_handler_registry.RegisterImmediateAction("PickColorDown", m_color_picker.DownPressed);
            m_msg_handler_registry.RegisterRequest<bool>("PickColorDone", m_color_picker.DonePicking);
            m_msg_handler_registry.RegisterImmediateAction("PickColorUpdateColor", update_color);

            m_msg_handler_registry.RegisterImmediateAction<bool>("ShowNameEntry", show_name_entry);

            m_msg_handler_registry.RegisterImmediateAction<NamePacket>("SetName", set_name);
            m_msg_handler_registry.RegisterImmediateAction<SliderValueSetter>("SetSliderMaxAndValue", set_slider_value);
            m_msg_handler_registry.RegisterImmediateAction<SwitchValueSetter>("SetValue", set_value);

            m_msg_handler_registry.RegisterImmediateAction<ColorValueSetter>("SetColorValue", set_color_value);
            // Colors and decals load immediately, while the texture waits for a separate
            // SetOutfitOverride message.
            m_msg_handler_registry.RegisterImmediateAction<TextureBuilder.TextureBuilder.OutfitDefinition>("SetFromOutfitDef", set_from_outfit_def);
            m_msg_handler_registry.RegisterImmediateAction("SetOutfitOverride", set_outfit_override);

            m_msg_handler_registry.RegisterRequest<TextureBuilder.TextureBuilder.OutfitDefinition>("GetLiveOutfitDef", get_live_outfit_def);

            m_msg_handler_registry.RegisterImmediateAction<string>("SetSelectedMenuOption", set_selected_menu_option);

            // The animator state names must match the states in m_screen_animator's controller.
            character_creator_transition_on  = new DORNEMEXAnimator(m_screen_animator, "CharacterCreator_TransitionOn",  false);
            character_creator_transition_off = new DORNEMEXAnimator(m_screen_animator, "CharacterCreator_TransitionOff", false);

            m_color_picker.Init(m_anim_system);
        }

        /// <summary>
        /// Moves the color picker to the selected row's screen height, keeping its x and z, then
        /// waits on ModifyPaintColor with that row's shared color object. The highlight must be a
        /// color key or the indexer throws.
        /// </summary>
        private IEnumerator modify_paint_color()
        {
            Vector3 da_pos = m_color_picker.transform.position;
            da_pos.y = m_menu_controller.GetSelectVisualPosition().y;
            m_color_picker.transform.position = da_pos;

            yield return m_color_picker.ModifyPaintColor(m_color_picker_controls[m_menu_controller.GetCurrentSelectedID()]);
        }

        /// <summary>
        /// Copies the picker's current color into the highlighted option's object through
        /// CopyColor, keeping the same object in the dictionary. A later set_outfit_override picks
        /// the new color up.
        /// </summary>
        private void update_color()
        {
            DORNEMEXColorPickerColor our_color = m_color_picker.GetColor();
            m_color_picker_controls[m_menu_controller.GetCurrentSelectedID()].CopyColor(our_color);
        }

        /// <summary>
        /// Sets fill and intensity visibility for the outfit base and hat base, then lets
        /// setup_pinstripe_options handle each of the three pinstripes for hat and outfit. A
        /// pattern of 0 or more that does not force color shows Fill and hides Intensity; one that
        /// forces color hides Fill and shows Intensity; -1 hides both.
        /// </summary>
        void update_gradient_options()
        {
            int base_pattern_idx = get_base_pattern();

            // OutfitPatternForcesColor is asked only for indexes of 0 or more, so a -1 selection
            // never reaches the builder.
            if (((base_pattern_idx >= 0) && (!BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.OutfitPatternForcesColor (base_pattern_idx))))
            {
                set_as_visible("Base Fill");
                set_as_hidden("Base Pattern Intensity");
            }
            else
            {
                set_as_hidden("Base Fill");
                if ((base_pattern_idx >= 0) && (BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.OutfitPatternForcesColor(base_pattern_idx)))
                    set_as_visible("Base Pattern Intensity");
                else 
                    set_as_hidden("Base Pattern Intensity");
            }


            // The hat base uses the same three-way rule, with HatPatternForcesColor.
            base_pattern_idx = get_hat_base_pattern();

            if (((base_pattern_idx >= 0) && (!BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.HatPatternForcesColor(base_pattern_idx))))
            {
                set_as_visible("Helmet Base Fill");
                set_as_hidden("Hat Base Pattern Intensity");
            }
            else
            {
                set_as_hidden("Helmet Base Fill");
                if ((base_pattern_idx >= 0) && (BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.HatPatternForcesColor(base_pattern_idx)))
                    set_as_visible("Hat Base Pattern Intensity");
                else
                    set_as_hidden("Hat Base Pattern Intensity");
            }

            // hat pinstripes
            int pinstripe_idx = get_hat_pinstripe_idx();

            // With a negative hat pinstripe index the loop is skipped, so the hat pinstripe rows
            // keep whatever visibility they had before.
            if (pinstripe_idx >= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    setup_pinstripe_options(i, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetHatColorLayersOfPinstripe(pinstripe_idx, i), true);
                }
            }

            // outfit pinstripes
            pinstripe_idx = get_outfit_idx();

            // Outfit pinstripes use the "Outfit Style" selection and the outfit layer counts in
            // the same way.
            if (pinstripe_idx >= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    setup_pinstripe_options(i, BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.GetOutfitColorLayersOfPinstripe(pinstripe_idx, i), false);
                }
            }
        }

        /// <summary>
        /// Sets visibility for one pinstripe's color, pattern, fill and intensity rows. With 0
        /// layers all four are hidden. With 1 or 2 layers, color and pattern are shown and fill and
        /// intensity follow the base rule. Other layer counts change nothing. For example, hat
        /// pinstripe 1 with 2 layers and a pattern that does not force color shows Hat Color 2, Hat
        /// Pattern 2 and Hat Fill 2 and hides Hat Pattern2 Intensity.
        /// </summary>
        private void setup_pinstripe_options(int pinstripe, int total_layers, bool hat_mode)
        {
            // Defaults to pinstripe slot 0's IDs and pattern. A pinstripe argument other than 1 or
            // 2 keeps these names.
            string str0 = (hat_mode ? "Hat Color 1" : "Outfit Color 1");
            string str1 = (hat_mode ? "Hat Pattern 1" : "Outfit Pattern 1");
            string str2 = (hat_mode ? "Hat Fill 1" : "Outfit Fill 1");
            string str3 = (hat_mode ? ("Hat Pattern1 Intensity") : ("Outfit Pattern1 Intensity"));
            int pattern_idx = (hat_mode ? (get_hat_pinstripe_1_pattern()) : (get_pinstripe_1_pattern()));

            if (pinstripe == 1)
            {
                str0 = (hat_mode ? "Hat Color 2" : "Outfit Color 2");
                str1 = (hat_mode ? "Hat Pattern 2" : "Outfit Pattern 2");
                str2 = (hat_mode ? "Hat Fill 2" : "Outfit Fill 2");
                str3 = (hat_mode ? ("Hat Pattern2 Intensity") : ("Outfit Pattern2 Intensity"));
                pattern_idx = (hat_mode ? (get_hat_pinstripe_2_pattern()) : (get_pinstripe_2_pattern()));
            }
            else if (pinstripe == 2)
            {
                str0 = (hat_mode ? "Hat Color 3" : "Outfit Color 3");
                str1 = (hat_mode ? "Hat Pattern 3" : "Outfit Pattern 3");
                str2 = (hat_mode ? "Hat Fill 3" : "Outfit Fill 3");
                str3 = (hat_mode ? ("Hat Pattern3 Intensity") : ("Outfit Pattern3 Intensity"));
                pattern_idx = (hat_mode ? (get_hat_pinstripe_3_pattern()) : (get_pinstripe_3_pattern()));
            }

            // No color layers means nothing here can be edited, so all four rows are hidden
            // regardless of the pattern.
            if (total_layers == 0)
            {
                {
                    set_as_hidden(str0);
                }
                {
                    set_as_hidden(str1);
                }
                {
                    set_as_hidden(str2);
                }
                {
                    set_as_hidden(str3);
                }

                return;
            }

            else if (total_layers == 1)
            {
                {
                    // set_as_visible only acts for rows on the current page, so outfit rows stay
                    // hidden while the helmet page is shown.
                    set_as_visible(str0);
                }
                {
                    set_as_visible(str1);
                }

                // A pattern that does not force color shows its fill row and hides intensity, then
                // returns early.
                if (pattern_idx >= 0)
                {
                    if ((!hat_mode && !BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.OutfitPatternForcesColor(pattern_idx)) ||
                        (hat_mode && !BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.HatPatternForcesColor(pattern_idx)))
                    {
                        set_as_visible(str2);
                        set_as_hidden(str3);
                        return;
                    }
                }

                {
                    // Reached when there is no pattern or the pattern forces color, so the fill
                    // row is hidden.
                    set_as_hidden(str2);
                }

                // A pattern that forces color shows its intensity row. With no pattern, intensity
                // is hidden below.
                if (pattern_idx >= 0)
                {
                    if ((!hat_mode && BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.OutfitPatternForcesColor(pattern_idx)) ||
                        (hat_mode && BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.HatPatternForcesColor(pattern_idx)))
                    {
                        set_as_visible(str3);
                        return;
                    }
                }

                {
                    set_as_hidden(str3);
                }

                return;
            }

            else if (total_layers == 2)
            {
                {
                    // The two-layer case repeats the one-layer rules, so a change to the
                    // visibility rule has to be made in both blocks.
                    set_as_visible(str0);
                }
                {
                    set_as_visible(str1);
                }

                // A pattern of 0 or more that does not force color shows the fill row and hides
                // the intensity row, as in the one-layer case.
                if (pattern_idx >= 0)
                {
                    if ((!hat_mode && !BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.OutfitPatternForcesColor(pattern_idx)) ||
                        (hat_mode && !BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.HatPatternForcesColor(pattern_idx)))
                    {
                        set_as_visible(str2);
                        set_as_hidden(str3);
                        return;
                    }
                }

                {
                    set_as_hidden(str2);
                }

                if (pattern_idx >= 0)
                {
                    if ((!hat_mode && BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.OutfitPatternForcesColor(pattern_idx)) ||
                        (hat_mode && BaseMonoSingleton<TextureBuilder.TextureBuilder, TextureBuilder.TextureBuilder>.Instance.HatPatternForcesColor(pattern_idx)))
                    {
                        set_as_visible(str3);
                        return;
                    }
                }

                {
                    set_as_hidden(str3);
                }

                // Layer counts above 2 or below 0 skip every branch, leaving the four rows as they
                // were.
                return;
            }
        }
    }
}
