/*
 * Builds car paint job, car number, outfit and hat textures. It arranges meshes, materials and
 * decal prefabs under a root node, renders them with dedicated cameras into render textures, and
 * reads the pixels back into Texture2D objects. The nested data classes describe a design: paint
 * kit and outfit definitions, decal slot choices, and references to sprites by set and index.
 * EnablePaintKit loads asset bundles and fills the layer, pattern and decal tables. The Build and
 * Update methods then push a definition into shader property blocks and texture swappers, and the
 * capture and Save methods read the result back. Captured textures are compressed and written to a
 * local cache named from a hash of the definition, so later loads can skip rendering, and
 * DisablePaintKit tears down what EnablePaintKit created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using DORNEMEX.CharacterManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using DORNEMEX.UI.Screens.Common_PaintKit;
using TMPro;
using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.AssetBundles;

namespace DORNEMEX.UI.TextureBuilder
{
    /// <summary>
    /// Singleton component that owns the render setup and the loaded tables. The nested definition
    /// classes reach its private static helpers and constants, and through Instance its private
    /// decal set lookup.
    /// </summary>
    public class TextureBuilder : MonoSingleton<TextureBuilder>
    {
        #region Public class definitions
        /// <summary>
        /// Serializable description of one car's paint job. Colors are palette picks, patterns and
        /// the pinstripe are SpriteFinderData references into the loaded layer tables, and decals
        /// hold one DecalPanelData per decal slot of the chassis. It is stored as JSON through
        /// SerializeToJSON and DeserializeFromJSON, and TexCacheHelper hashes it to name cache
        /// files.
        /// </summary>
        [Serializable]
        public class PaintKitDefinition
        {
            #region Basement or not, this is where the data lives
            /// <summary>
            /// Must name a chassis that ChassisManager knows, since IsValid rejects unknown ones.
            /// The decal defaults, panel set limits and render resolutions are all looked up
            /// through this value.
            /// </summary>
            public ChassisId chassis;
            public ManufacturerId manufacturer;
            /// <summary>
            /// May contain letters as well as digits: set_car_numbers wraps each letter in sub
            /// tags, and GetTextSafeCarNumberString strips rich text formatting from it.
            /// </summary>
            public string car_number;
            public DORNEMEXColorPickerColor base_color;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData base_pattern;
            public DORNEMEXColorPickerColor base_pattern_color;
            /// <summary>
            /// Read by set_pinstriping as intensity * 0.1 inside the alpha factor 0.15 + 0.85 *
            /// (intensity * 0.1), so the default 3 gives 0.405 and 10 gives 1.0. It only changes
            /// patterns for which pattern_forces_color is true.
            /// </summary>
            public int base_pattern_intensity;
            public DORNEMEXColorPickerColor pinstripe1_start;
            public DORNEMEXColorPickerColor pinstripe1_end;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe1_pattern;
            public DORNEMEXColorPickerColor pinstripe1_pattern_color;
            public int pinstripe1_pattern_intensity;
            public DORNEMEXColorPickerColor pinstripe2_start;
            public DORNEMEXColorPickerColor pinstripe2_end;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe2_pattern;
            public DORNEMEXColorPickerColor pinstripe2_pattern_color;
            public int pinstripe2_pattern_intensity;
            public DORNEMEXColorPickerColor pinstripe3_start;
            public DORNEMEXColorPickerColor pinstripe3_end;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe3_pattern;
            public DORNEMEXColorPickerColor pinstripe3_pattern_color;
            public int pinstripe3_pattern_intensity;
            /// <summary>
            /// The three car number colors go to the outline, face and underlay shader values in
            /// set_car_numbers. The black text lists ignore them.
            /// </summary>
            public DORNEMEXColorPickerColor car_number_fill_color;
            public DORNEMEXColorPickerColor car_number_outline_color;
            public DORNEMEXColorPickerColor car_number_accent_color;
            /// <summary>
            /// Index into the font choices' m_font_sets, which are the font asset and material for
            /// the number text. It must be within that array when a car is built.
            /// </summary>
            public int car_number_font_style_idx;
            /// <summary>
            /// Index into m_font_shears; its h_shift and v_shift become the italic and vertical
            /// shear of the forward text, and are negated for the backward text.
            /// </summary>
            public int car_number_shear;
            /// <summary>
            /// Index into m_font_patterns; that pattern's texture becomes the face texture of every
            /// car number text.
            /// </summary>
            public int car_number_pattern;
            /// <summary>
            /// Index into the selected decal set's m_number_panel_sets, which chooses the group of
            /// text objects that shows the number; ValidateAfterCopy resets it to 0 when it is too
            /// large.
            /// </summary>
            public int car_number_panel_set;
            /// <summary>
            /// Selects the pinstripe layer from m_pinstripes by set and idx_in_set. IsValid
            /// requires it to be non-null, and its per-channel color counts decide whether each
            /// stripe's end color is used.
            /// </summary>
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe;
            /// <summary>
            /// One entry per decal slot, in slot order. set_car_decals applies entry i to slot i of
            /// the selected decal set.
            /// </summary>
            public List<DORNEMEX.UI.TextureBuilder.TextureBuilder.DecalPanelData> decals = new List<DORNEMEX.UI.TextureBuilder.TextureBuilder.DecalPanelData>();

            //Defaults for all new paintjobs, keeps them pretty similar to the previous vanilla style
            private const int BASE_COLOR_IDX = 23;
            private const int BASE_SHADE_IDX = 7;
            private const int PINSTRIPE_1_COLOR_IDX = 17;
            private const int PINSTRIPE_1_SHADE_IDX = 7;
            private const int PINSTRIPE_2_COLOR_IDX = 24;
            private const int PINSTRIPE_2_SHADE_IDX = 7;
            private const int PINSTRIPE_3_COLOR_IDX = 12;
            private const int PINSTRIPE_3_SHADE_IDX = 2;
            /// <summary>
            /// Color and shade index pairs for the default car number fill, outline and accent
            /// colors that the chassis constructor assigns.
            /// </summary>
            private const int CAR_NUMBER_FILL_COLOR_IDX = 24;
            private const int CAR_NUMBER_FILL_SHADE_IDX = 7;
            private const int CAR_NUMBER_OUTLINE_COLOR_IDX = 16;
            private const int CAR_NUMBER_OUTLINE_SHADE_IDX = 7;
            private const int CAR_NUMBER_ACCENT_COLOR_IDX = 22;
            private const int CAR_NUMBER_ACCENT_SHADE_IDX = 7;
            #endregion
            #region Creation
            /// <summary>
            /// Leaves every field at null or zero except the empty decal list, and Json.NET then
            /// fills the fields from the JSON.
            /// </summary>
            public PaintKitDefinition() { } //This needs to exist for newtonsoft to deserialize it
            /// <summary>
            /// Builds the chassis default paint job from the chassis misc data. Each layer takes
            /// its color spec, pattern index and intensity from that data, the number colors come
            /// from the constants above, and the decal list follows the chassis's starting decal
            /// tables.
            /// </summary>
            public PaintKitDefinition( ManufacturerId _manufacturer, ChassisId _chassis)
            {
                this.manufacturer = _manufacturer;
                this.chassis = _chassis;

                // Every default below is read from this object, so the chassis must be registered
                // with ChassisManager before a definition is constructed for it.
                MiscChassisData misc_data = ChassisManager.GetChassisInfo(chassis).GetMiscData();

                // Every new definition starts with the number string "99".
                car_number = "99";

                PaletteType misc_chassis_data_color_type = PaletteType.Car;

                MiscChassisData.PaintKitColorSpecification base_spec = misc_data.GetBaseColor();
                MiscChassisData.PaintKitColorSpecification stripe1_spec = misc_data.GetStripe1Color();
                MiscChassisData.PaintKitColorSpecification stripe2_spec = misc_data.GetStripe2Color();
                MiscChassisData.PaintKitColorSpecification stripe3_spec = misc_data.GetStripe3Color();

                // Default patterns are set 0, style 0, with the pattern index the chassis data
                // gives for the layer.
                base_pattern = new SpriteFinderData(0, misc_data.GetBasePatternIdx(), 0);
                base_pattern_intensity = misc_data.GetBasePatternIntensity();
                // A single color object is built from the spec and handed to all three outputs.
                // For the base layer the first two outputs are both base_color, so base_color and
                // base_pattern_color end up as the same instance.
                this.set_colors_from_spec(base_spec, misc_chassis_data_color_type, out base_color, out base_color, out base_pattern_color);

                pinstripe1_pattern = new SpriteFinderData(0, misc_data.GetStripe1PatternIdx(), 0);
                pinstripe1_pattern_intensity = misc_data.GetStripe1PatternIntensity();
                // As for the base layer, start, end and pattern color of the stripe share one
                // instance built from the stripe's spec.
                this.set_colors_from_spec(stripe1_spec, misc_chassis_data_color_type, out pinstripe1_start, out pinstripe1_end, out pinstripe1_pattern_color);

                pinstripe2_pattern = new SpriteFinderData(0, misc_data.GetStripe2PatternIdx(), 0);
                pinstripe2_pattern_intensity = misc_data.GetStripe2PatternIntensity();
                this.set_colors_from_spec(stripe2_spec, misc_chassis_data_color_type, out pinstripe2_start, out pinstripe2_end, out pinstripe2_pattern_color);

                pinstripe3_pattern = new SpriteFinderData(0, misc_data.GetStripe3PatternIdx(), 0);
                pinstripe3_pattern_intensity = misc_data.GetStripe3PatternIntensity();
                this.set_colors_from_spec(stripe3_spec, misc_chassis_data_color_type, out pinstripe3_start, out pinstripe3_end, out pinstripe3_pattern_color);

                // Number colors don't depend on the chassis data; every chassis gets the same
                // three constant pairs in the car palette.
                car_number_fill_color = new DORNEMEXColorPickerColor(CAR_NUMBER_FILL_COLOR_IDX, CAR_NUMBER_FILL_SHADE_IDX, misc_chassis_data_color_type, false);
                car_number_outline_color = new DORNEMEXColorPickerColor(CAR_NUMBER_OUTLINE_COLOR_IDX, CAR_NUMBER_OUTLINE_SHADE_IDX, misc_chassis_data_color_type, false);
                car_number_accent_color = new DORNEMEXColorPickerColor(CAR_NUMBER_ACCENT_COLOR_IDX, CAR_NUMBER_ACCENT_SHADE_IDX, misc_chassis_data_color_type, false);

                car_number_pattern = misc_data.GetCarNumberPattern();
                car_number_font_style_idx = misc_data.GetCarNumberFontStyle();
                car_number_shear = misc_data.GetCarNumberShear();
                car_number_panel_set = misc_data.GetCarNumberPanelSet();

                // The two chassis arrays run in parallel. Entry i of the index list becomes the
                // decal's index within set 0, and entry i of the styles list becomes that slot's
                // panel_set, so the styles array must be at least as long as the index array.
                int[] starting_decal_styles = misc_data.GetStartingPaintkitDecalStyles();
                int[] starting_decal_panel_idxs = misc_data.GetStartingPaintkitDecalIndexes();

                int decal_set_idx = 0;

                // Ensures the list ends with exactly one entry per starting index, whatever it
                // held before.
                this.decals.Clear();

                for (int i = 0; i < starting_decal_panel_idxs.Length; i++)
                {
                    int decal_idx = starting_decal_panel_idxs[i];
                    this.decals.Add(new DecalPanelData(decal_set_idx, decal_idx, starting_decal_styles[i]));
                }

                // The default pinstripe is the chassis's default pinstripe index in set 0, style
                // 0.
                pinstripe = new SpriteFinderData(0, misc_data.GetDefaultPinstripeIdx(), 0);
            }
            #endregion
            #region Copying
            /// <summary>
            /// A null input stays null; otherwise the result is a new object from the copy
            /// constructor, not the same reference, so edits to the copy don't reach the source
            /// definition.
            /// </summary>
            private static DORNEMEXColorPickerColor copy_colorpicker(DORNEMEXColorPickerColor color_picker)
            {
                if (color_picker == null) { return null; }

                return new DORNEMEXColorPickerColor(color_picker);
            }
            #endregion
            #region Carnumbers
            /// <summary>
            /// Delegates to StringUtil with the mode that removes both the string character set and
            /// rich text formatting.
            /// </summary>
            private static string sanitize_car_number_string(string s)
            {
                //Can't use rich text + this utility function will remove the rich text too
                return StringUtil.RemoveCharacterSetFromString(s, StringUtil.RemoveCharacterSetType.StringAndRichTextFormatting);
            }
            /// <summary>
            /// Returns a display version of the number, while car_number itself keeps the stored
            /// text.
            /// </summary>
            public string GetTextSafeCarNumberString()
            {
                return sanitize_car_number_string(this.car_number);
            }
            #endregion
            #region Copy data out and copy data in methods
            /// <summary>
            /// Overwrites every field of this definition from input_pkd, using new color and sprite
            /// objects so that later edits to one definition don't affect the other. The decal list
            /// length is taken from this chassis's starting decal table rather than from the input.
            /// </summary>
            public void CopyPaintKitDefinition(DORNEMEX.UI.TextureBuilder.TextureBuilder.PaintKitDefinition input_pkd)
            {
                this.manufacturer = input_pkd.manufacturer;
                this.chassis = input_pkd.chassis;
                this.car_number = input_pkd.car_number;
                this.base_color = PaintKitDefinition.copy_colorpicker(input_pkd.base_color);
                this.base_pattern = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_spritefinderdata(input_pkd.base_pattern);
                this.base_pattern_color = PaintKitDefinition.copy_colorpicker(input_pkd.base_pattern_color);
                this.base_pattern_intensity = input_pkd.base_pattern_intensity;
                this.pinstripe1_start = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe1_start);
                this.pinstripe1_end = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe1_end);
                this.pinstripe1_pattern = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe1_pattern);
                this.pinstripe1_pattern_color = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe1_pattern_color);
                this.pinstripe1_pattern_intensity = input_pkd.pinstripe1_pattern_intensity;
                this.pinstripe2_start = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe2_start);
                this.pinstripe2_end = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe2_end);
                this.pinstripe2_pattern = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe2_pattern);
                this.pinstripe2_pattern_color = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe2_pattern_color);
                this.pinstripe2_pattern_intensity = input_pkd.pinstripe2_pattern_intensity;
                this.pinstripe3_start = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe3_start);
                this.pinstripe3_end = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe3_end);
                this.pinstripe3_pattern = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe3_pattern);
                this.pinstripe3_pattern_color = PaintKitDefinition.copy_colorpicker(input_pkd.pinstripe3_pattern_color);
                this.pinstripe3_pattern_intensity = input_pkd.pinstripe3_pattern_intensity;
                this.car_number_fill_color = PaintKitDefinition.copy_colorpicker(input_pkd.car_number_fill_color);
                this.car_number_outline_color = PaintKitDefinition.copy_colorpicker(input_pkd.car_number_outline_color);
                this.car_number_accent_color = PaintKitDefinition.copy_colorpicker(input_pkd.car_number_accent_color);
                this.car_number_font_style_idx = input_pkd.car_number_font_style_idx;
                this.car_number_shear = input_pkd.car_number_shear;
                this.car_number_pattern = input_pkd.car_number_pattern;
                this.car_number_panel_set = input_pkd.car_number_panel_set;

                // The chassis was already copied from the input, so the decal list is sized to
                // what that chassis supports.
                IChassisInfo chassis_info = ChassisManager.GetChassisInfo(this.chassis);

                int[] starting_decal_styles = chassis_info.GetMiscData().GetStartingPaintkitDecalStyles();
                int[] starting_decal_set_idxs = chassis_info.GetMiscData().GetStartingPaintkitDecalIndexes();

                int decal_set_idx = 0; 

                this.decals.Clear();
                // Example: for a chassis listing 6 starting decals and an input holding 4, entries
                // 0-3 are copied and 4-5 get chassis defaults. An input with 8 keeps only its
                // first 6.
                for (int i = 0; i < starting_decal_set_idxs.Length; i++)
                {
                    // if they have this stored, use it, if they don't use the default and set the default into the decal pkd
                    if (i < input_pkd.decals.Count)
                    {
                        this.decals.Add(DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_decalpaneldata(input_pkd.decals[i]));
                    }
                    else
                    {
                        int panel_idx = starting_decal_set_idxs[i];
                        this.decals.Add(new DecalPanelData(decal_set_idx, panel_idx, starting_decal_styles[i]));
                    }
                }

                // The pinstripe reference is copied last, with the same null handling as the other
                // sprite references.
                this.pinstripe = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe);
            }
            #endregion
            #region Validation
            /// <summary>
            /// Builds the default for the chassis with its default manufacturer.
            /// DeserializeFromJSON uses it as the fallback when loaded JSON is rejected.
            /// </summary>
            public static PaintKitDefinition MakeDefault(ChassisId chassis)
            {
                PaintKitDefinition default_def = new PaintKitDefinition(ChassisManager.GetChassisInfo(chassis).GetDefaultManufacturer().id, chassis);
                
                return default_def;
            }

            /// <summary>
            /// A chassis counts as valid when ChassisManager returns info for it.
            /// </summary>
            private static bool is_valid_chassis(ChassisId chassis)
            {
                return ChassisManager.GetChassisInfo(chassis) != null;
            }

            /// <summary>
            /// Returns false at the first failed check: an unknown chassis, any of the ten listed
            /// color pickers reporting invalid, or a null pinstripe reference. Pattern references,
            /// pattern colors and decals are not examined.
            /// </summary>
            public bool IsValid()
            {
                if (!is_valid_chassis(this.chassis)) { return false; }

                if (!this.base_color.IsValid()) { return false; }
                if (!this.pinstripe1_start.IsValid()) { return false; }
                if (!this.pinstripe1_end.IsValid()) { return false; }
                if (!this.pinstripe2_start.IsValid()) { return false; }
                if (!this.pinstripe2_end.IsValid()) { return false; }
                if (!this.pinstripe3_start.IsValid()) { return false; }
                if (!this.pinstripe3_end.IsValid()) { return false; }
                if (!this.car_number_fill_color.IsValid()) { return false; }
                if (!this.car_number_outline_color.IsValid()) { return false; }
                if (!this.car_number_accent_color.IsValid()) { return false; }
                if (this.pinstripe == null) { return false; }
                return true;
            }
            #endregion
            #region Serialization
            /// <summary>
            /// Json.NET writes the public fields, including the nested color, sprite and decal
            /// objects. The private const defaults are not instance data and don't appear in the
            /// output.
            /// </summary>
            public string SerializeToJSON()
            {
                return JsonConvert.SerializeObject(this);
            }

            /// <summary>
            /// Falls back to MakeDefault(expected_chassis) when parsing yields null, IsValid fails,
            /// or the stored chassis differs. For example, JSON saved for one chassis but loaded
            /// for another returns the defaults of the expected chassis instead of the saved
            /// design.
            /// </summary>
            public static PaintKitDefinition DeserializeFromJSON(string json, ChassisId expected_chassis)
            {
                PaintKitDefinition new_def = JsonConvert.DeserializeObject<PaintKitDefinition>(json);
                if (new_def == null || !new_def.IsValid() || (new_def.chassis != expected_chassis))
                {
                    new_def = PaintKitDefinition.MakeDefault(expected_chassis);
                }
                return new_def;
            }
            #endregion
            #region Decal Helpers
            /// <summary>
            /// Rebuilds the list to length_of_new_decal_list entries by cycling through src: with
            /// length 5 and 3 sources the copies come from src 0, 1, 2, 0, 1. Every copy gets
            /// panel_set 0. src needs at least one entry because the index is taken modulo its
            /// count.
            /// </summary>
            public void CopyDecals(int length_of_new_decal_list, List<DecalPanelData> src)
            {
                decals.Clear();
                for (int i = 0; i < length_of_new_decal_list; i++)
                {
                    DecalPanelData new_dpd = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_decalpaneldata(src[i % src.Count]);
                    new_dpd.panel_set = 0;
                    decals.Add(new_dpd);
                }
            }
            #endregion
            #region Data Copy Helpers
            /// <summary>
            /// Creates a new picker from the spec's color and shade indices, with the given palette
            /// type and the last constructor argument false.
            /// </summary>
            private DORNEMEXColorPickerColor get_color_from_spec(MiscChassisData.PaintKitColorSpecification spec, PaletteType palette_type)
            {
                return new DORNEMEXColorPickerColor(spec.color_idx, spec.shade_idx, palette_type, false);
            }

            /// <summary>
            /// Hands one object to all three outputs, so start, end and pattern color share an
            /// instance.
            /// </summary>
            private void set_colors_from_spec(MiscChassisData.PaintKitColorSpecification spec, PaletteType pal, out DORNEMEXColorPickerColor color_start, out DORNEMEXColorPickerColor color_end, out DORNEMEXColorPickerColor  pattern_color)
            {
                DORNEMEXColorPickerColor col = get_color_from_spec(spec, pal);

                color_start = col;
                color_end = col;
                pattern_color = col;
            }
            #endregion
            #region Career Mode
            /// <summary>
            /// Returns the first slot after start_idx whose decal isn't hidden for career, then
            /// searches again from slot 0. Example: with flags hidden, shown, hidden, shown, start
            /// -1 gives 1, start 1 gives 3, and start 3 wraps to 1.
            /// </summary>
            private int find_next_decal_available(int start_idx, PaintKitDecalSet pkds)
            {
                for (int i = start_idx + 1; i < pkds.m_decals.Length; i++)
                {
                    if (!pkds.m_decals[i].hide_for_career) { return i; }
                }
                for (int i = 0; i < pkds.m_decals.Length; i++)
                {
                    if (!pkds.m_decals[i].hide_for_career) { return i; }
                }
                return 0;   //All decals are hide for career, still need to give them something, but will have to be hidden already in UpdateCarAllDecals() call
            }
            /// <summary>
            /// Builds this definition's decals slot by slot, following orig's decal set. Slots
            /// hidden for career keep orig's own decal. Every other slot takes the next decal of
            /// src_to_copy from its non-hidden slots, in order, with panel_set reset to 0. Both
            /// decal set lookups use the prefab arrays for the current game year and must find a
            /// match.
            /// </summary>
            public void CopyCareerDecals(PaintKitDefinition orig, PaintKitDefinition src_to_copy)
            {
                this.decals.Clear();

                //Find first decal set that's not hidden for career
                PaintKitDecalSet orig_pkds = TextureBuilder.Instance.GetPaintKitDecalSet(orig.manufacturer, orig.chassis);
                PaintKitDecalSet pkds = TextureBuilder.Instance.GetPaintKitDecalSet(src_to_copy.manufacturer, src_to_copy.chassis);

                //This is so that we don't start in some random decal set, trying to find one that's not hide for career
                int start_idx = find_next_decal_available(-1, pkds);

                // orig's decal count indexes orig_pkds.m_decals, so orig must not hold more decals
                // than its decal set has slots.
                for (int i = 0; i < orig.decals.Count; i++)
                {
                    if (orig_pkds.m_decals[i].hide_for_career)
                    {
                        this.decals.Add(DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_decalpaneldata(orig.decals[i]));
                    }
                    else
                    {
                        // start_idx is a slot position in src_to_copy's decal set and is also used
                        // as an index into src_to_copy.decals, so that list must cover every
                        // non-hidden slot of the set.
                        DecalPanelData new_dpd = DORNEMEX.UI.TextureBuilder.TextureBuilder.copy_decalpaneldata(src_to_copy.decals[start_idx]);
                        new_dpd.panel_set = 0;
                        this.decals.Add(new_dpd);

                        // The next source slot is found after the one just used, so consecutive
                        // visible slots of orig take consecutive visible decals of the source.
                        start_idx = find_next_decal_available(start_idx, pkds);
                    }
                }
            }

            /// <summary>
            /// Resets car_number_panel_set to 0 when it is at or past the number of panel sets for
            /// this manufacturer and chassis. With 3 panel sets, a stored 3 becomes 0 and a stored
            /// 2 stays.
            /// </summary>
            public void ValidateAfterCopy()
            {
                //If user managed to switch their chassis, they might not have these decals anymore
                if (this.car_number_panel_set >= TextureBuilder.Instance.GetPaintKit_NumPanelMax(this.manufacturer, this.chassis))
                {
                    this.car_number_panel_set = 0;
                }
            }
            #endregion
        }

        /// <summary>
        /// Serializable design for a driver's outfit and hat. Each has a base color and pattern,
        /// three stripe colors with separate fill colors, patterns and intensities, and an index
        /// into its own pinstripe sprite list. There is one decal array with OUTFIT_DECAL_SPOTS
        /// entries.
        /// </summary>
        [Serializable]
        public class OutfitDefinition
        {
            /// <summary>
            /// Color and shade indices for the constructor's defaults. The base pair also seeds
            /// every stripe and fill color.
            /// </summary>
            private const int BASE_COLOR_IDX = 22;
            private const int BASE_SHADE_IDX = 7;

            private const int PATTERN_COLOR_IDX = 22;
            private const int PATTERN_SHADE_IDX = 7;

            #region Basement or not, this is where the data lives
            /// <summary>
            /// Base color of the outfit mesh; for a pattern that forces color, set_pinstriping also
            /// uses it as the pattern color.
            /// </summary>
            public DORNEMEXColorPickerColor base_color;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData base_pattern;
            public DORNEMEXColorPickerColor base_pattern_color;
            public int base_pattern_intensity;
            /// <summary>
            /// Stripe colors are the gradient start colors of the three pinstripe channels;
            /// gradient ends are always black for outfits and hats.
            /// </summary>
            public DORNEMEXColorPickerColor pinstripe1_start;
            public DORNEMEXColorPickerColor pinstripe2_start;
            public DORNEMEXColorPickerColor pinstripe3_start;
            /// <summary>
            /// Pattern references are looked up in the outfit pattern list by idx_in_set only. -1
            /// matches nothing, and the layer then gets the invisible texture.
            /// </summary>
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe1_pattern;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe2_pattern;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData pinstripe3_pattern;
            /// <summary>
            /// Fill colors are used as stripe pattern colors when the stripe's pattern does not
            /// force color; otherwise the stripe color is used with scaled alpha.
            /// </summary>
            public DORNEMEXColorPickerColor pinstripe_fill1;
            public DORNEMEXColorPickerColor pinstripe_fill2;
            public DORNEMEXColorPickerColor pinstripe_fill3;
            /// <summary>
            /// Intensities use the same alpha formula as the car: 0.15 + 0.85 * intensity * 0.1.
            /// </summary>
            public int pinstripe_pattern_intensity1;
            public int pinstripe_pattern_intensity2;
            public int pinstripe_pattern_intensity3;
            /// <summary>
            /// Index into the outfit textures script's outfit_pinstripe_sprite array. It must be
            /// below GetOutfitStyleCount() when the outfit is built.
            /// </summary>
            public int outfit_pinstripe_idx;
            /// <summary>
            /// Index into hat_pinstripe_sprite; it must be below GetHatStyleCount() when the outfit
            /// is built.
            /// </summary>
            public int outfit_hat_pinstripe_idx;

            // hats 
            public DORNEMEXColorPickerColor hat_base_color;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData hat_base_pattern;
            public DORNEMEXColorPickerColor hat_base_pattern_color;
            public int hat_base_pattern_intensity;
            public DORNEMEXColorPickerColor hat_pinstripe1_start;
            public DORNEMEXColorPickerColor hat_pinstripe2_start;
            public DORNEMEXColorPickerColor hat_pinstripe3_start;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData hat_pinstripe1_pattern;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData hat_pinstripe2_pattern;
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData hat_pinstripe3_pattern;
            public DORNEMEXColorPickerColor hat_fill1;
            public DORNEMEXColorPickerColor hat_fill2;
            public DORNEMEXColorPickerColor hat_fill3;
            public int hat_pattern_intensity1;
            public int hat_pattern_intensity2;
            public int hat_pattern_intensity3;

            /// <summary>
            /// Fixed at OUTFIT_DECAL_SPOTS (9) entries. The copy methods and set_pinstriping index
            /// it by slot, so it must be at least as long as the outfit decal set's slot list.
            /// </summary>
            public DORNEMEX.UI.TextureBuilder.TextureBuilder.DecalPanelData[] decals = new DORNEMEX.UI.TextureBuilder.TextureBuilder.DecalPanelData[OUTFIT_DECAL_SPOTS];
            #endregion
            #region Creation, Copying, Defaults

            /// <summary>
            /// Every stripe, fill and base color starts at the base pair, and pattern colors start
            /// at the pattern pair. Every pattern starts at index -1, so no pattern sprite is
            /// found, and intensities start at PATTERN_DEFAULT_ITENSITY (3). Json.NET also runs
            /// this constructor before filling fields from JSON.
            /// </summary>
            public OutfitDefinition()
            {
                PaletteType color_type = PaletteType.Outfit;

                this.base_color = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                // Index -1 matches no pattern sprite, so the base layer renders with the invisible
                // texture until a pattern is chosen.
                this.base_pattern = new SpriteFinderData(0, -1, 0);
                this.base_pattern_color = new  DORNEMEXColorPickerColor(PATTERN_COLOR_IDX, PATTERN_SHADE_IDX , color_type, false);
                this.base_pattern_intensity = PATTERN_DEFAULT_ITENSITY;

                this.pinstripe1_start = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.pinstripe2_start = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.pinstripe3_start = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);

                this.pinstripe1_pattern = new SpriteFinderData(0, -1, 0);
                this.pinstripe2_pattern = new SpriteFinderData(0, -1, 0);
                this.pinstripe3_pattern = new SpriteFinderData(0, -1, 0);

                this.pinstripe_fill1 = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.pinstripe_fill2 = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.pinstripe_fill3 = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);

                this.pinstripe_pattern_intensity1 = PATTERN_DEFAULT_ITENSITY;
                this.pinstripe_pattern_intensity2 = PATTERN_DEFAULT_ITENSITY;
                this.pinstripe_pattern_intensity3 = PATTERN_DEFAULT_ITENSITY;

                int decal_set_to_use = DECAL_SET_IDX;

                for (int i = 0; i < OUTFIT_DECAL_SPOTS; i++)
                {
                    // Every decal slot starts as set DECAL_SET_IDX, decal 0, panel set 0.
                    this.decals[i] = new DecalPanelData(decal_set_to_use, 0, 0);
                }

                this.outfit_pinstripe_idx = 0;
                this.outfit_hat_pinstripe_idx = 0;

                this.hat_base_color = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.hat_base_pattern = new SpriteFinderData(0, -1, 0);
                this.hat_base_pattern_color = new DORNEMEXColorPickerColor(PATTERN_COLOR_IDX, PATTERN_SHADE_IDX, color_type, false);
                this.hat_base_pattern_intensity = PATTERN_DEFAULT_ITENSITY;

                this.hat_pinstripe1_start = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.hat_pinstripe2_start = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.hat_pinstripe3_start = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);

                this.hat_pinstripe1_pattern = new SpriteFinderData(0, -1, 0);
                this.hat_pinstripe2_pattern = new SpriteFinderData(0, -1, 0);
                this.hat_pinstripe3_pattern = new SpriteFinderData(0, -1, 0);

                this.hat_fill1 = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.hat_fill2 = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);
                this.hat_fill3 = new DORNEMEXColorPickerColor(BASE_COLOR_IDX, BASE_SHADE_IDX, color_type, false);

                this.hat_pattern_intensity1 = PATTERN_DEFAULT_ITENSITY;
                this.hat_pattern_intensity2 = PATTERN_DEFAULT_ITENSITY;
                this.hat_pattern_intensity3 = PATTERN_DEFAULT_ITENSITY;
            }

            /// <summary>
            /// Copies every field, building new color and sprite objects. Decals are copied
            /// position by position for this.decals.Length (9) entries, so input_pkd.decals must
            /// hold at least that many.
            /// </summary>
            public void CopyOutfitDefinition(DORNEMEX.UI.TextureBuilder.TextureBuilder.OutfitDefinition input_pkd)
            {
                this.base_color = this.copy_colorpicker(input_pkd.base_color);
                this.base_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.base_pattern);
                this.base_pattern_color = this.copy_colorpicker(input_pkd.base_pattern_color);
                this.base_pattern_intensity = input_pkd.base_pattern_intensity;
                this.pinstripe1_start = this.copy_colorpicker(input_pkd.pinstripe1_start);
                this.pinstripe2_start = this.copy_colorpicker(input_pkd.pinstripe2_start);
                this.pinstripe3_start = this.copy_colorpicker(input_pkd.pinstripe3_start);
                this.pinstripe_fill1 = this.copy_colorpicker(input_pkd.pinstripe_fill1);
                this.pinstripe_fill2 = this.copy_colorpicker(input_pkd.pinstripe_fill2);
                this.pinstripe_fill3 = this.copy_colorpicker(input_pkd.pinstripe_fill3);
                this.pinstripe1_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe1_pattern);
                this.pinstripe2_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe2_pattern);
                this.pinstripe3_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.pinstripe3_pattern);
                this.pinstripe_pattern_intensity1 = input_pkd.pinstripe_pattern_intensity1;
                this.pinstripe_pattern_intensity2 = input_pkd.pinstripe_pattern_intensity2;
                this.pinstripe_pattern_intensity3 = input_pkd.pinstripe_pattern_intensity3;
                this.outfit_pinstripe_idx = input_pkd.outfit_pinstripe_idx;
                this.outfit_hat_pinstripe_idx = input_pkd.outfit_hat_pinstripe_idx;

                this.hat_base_color = this.copy_colorpicker(input_pkd.hat_base_color);
                this.hat_base_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.hat_base_pattern);
                this.hat_base_pattern_color = this.copy_colorpicker(input_pkd.hat_base_pattern_color);
                this.hat_base_pattern_intensity = input_pkd.hat_base_pattern_intensity;
                this.hat_pinstripe1_start = this.copy_colorpicker(input_pkd.hat_pinstripe1_start);
                this.hat_pinstripe2_start = this.copy_colorpicker(input_pkd.hat_pinstripe2_start);
                this.hat_pinstripe3_start = this.copy_colorpicker(input_pkd.hat_pinstripe3_start);
                this.hat_fill1 = this.copy_colorpicker(input_pkd.hat_fill1);
                this.hat_fill2 = this.copy_colorpicker(input_pkd.hat_fill2);
                this.hat_fill3 = this.copy_colorpicker(input_pkd.hat_fill3);
                this.hat_pinstripe1_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.hat_pinstripe1_pattern);
                this.hat_pinstripe2_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.hat_pinstripe2_pattern);
                this.hat_pinstripe3_pattern = TextureBuilder.copy_spritefinderdata(input_pkd.hat_pinstripe3_pattern);
                this.hat_pattern_intensity1 = input_pkd.hat_pattern_intensity1;
                this.hat_pattern_intensity2 = input_pkd.hat_pattern_intensity2;
                this.hat_pattern_intensity3 = input_pkd.hat_pattern_intensity3;

                for (int i = 0; i < this.decals.Length; i++)
                {
                    this.decals[i] = TextureBuilder.copy_decalpaneldata(input_pkd.decals[i]);
                }
            }

            /// <summary>
            /// Seeds an outfit from a car paint job. The car's base and stripe start colors go to
            /// both outfit and hat; fills, patterns and pinstripe indices are left as they were.
            /// Car decals are repeated to fill the outfit slots, each with panel_set reset to 0.
            /// </summary>
            public void CopyPaintKitColorsAndDecals(DORNEMEX.UI.TextureBuilder.TextureBuilder.PaintKitDefinition input_pkd)
            {
                this.base_color = this.copy_colorpicker(input_pkd.base_color);
                this.pinstripe1_start = this.copy_colorpicker(input_pkd.pinstripe1_start);
                this.pinstripe2_start = this.copy_colorpicker(input_pkd.pinstripe2_start);
                this.pinstripe3_start = this.copy_colorpicker(input_pkd.pinstripe3_start);

                this.hat_base_color = this.copy_colorpicker(input_pkd.base_color);
                this.hat_pinstripe1_start = this.copy_colorpicker(input_pkd.pinstripe1_start);
                this.hat_pinstripe2_start = this.copy_colorpicker(input_pkd.pinstripe2_start);
                this.hat_pinstripe3_start = this.copy_colorpicker(input_pkd.pinstripe3_start);

                int i = 0;
                // Example: with 4 car decals, outfit slots 0-8 take car decals 0, 1, 2, 3, 0, 1,
                // 2, 3, 0. At least one car decal is needed, because slot 0 reads decals[0] before
                // any wrap.
                for (int j = 0; j < this.decals.Length; j++)
                {
                    this.decals[j] = TextureBuilder.copy_decalpaneldata(input_pkd.decals[i]);
                    this.decals[j].panel_set = 0;
                    i++;
                    if (i >= input_pkd.decals.Count)
                    {
                        i = 0;
                    }
                }
            }

            /// <summary>
            /// Same rule as the paint kit helper: null stays null, otherwise a new object built by
            /// the copy constructor.
            /// </summary>
            private DORNEMEXColorPickerColor copy_colorpicker(DORNEMEXColorPickerColor color_picker)
            {
                if (color_picker == null) { return null; }

                return new DORNEMEXColorPickerColor(color_picker);
            }

            /// <summary>
            /// A new outfit with the constructor defaults. DeserializeFromJSON uses it as its
            /// fallback.
            /// </summary>
            public static OutfitDefinition MakeDefault()
            {
                OutfitDefinition default_def = new OutfitDefinition();

                return default_def;
            }
            #endregion
            #region Validation
            /// <summary>
            /// Checks the fourteen base, stripe and fill colors of outfit and hat and stops at the
            /// first invalid one. Patterns, pattern colors, pinstripe indices and decals are not
            /// checked.
            /// </summary>
            public bool IsValid()
            {
                if ((!this.base_color.IsValid()) ||
                    (!this.pinstripe1_start.IsValid()) ||
                    (!this.pinstripe2_start.IsValid()) ||
                    (!this.pinstripe3_start.IsValid()) ||
                    (!this.pinstripe_fill1.IsValid()) ||
                    (!this.pinstripe_fill2.IsValid()) ||
                    (!this.pinstripe_fill3.IsValid()) ||
                    (!this.hat_base_color.IsValid()) ||
                    (!this.hat_pinstripe1_start.IsValid()) ||
                    (!this.hat_pinstripe2_start.IsValid()) ||
                    (!this.hat_pinstripe3_start.IsValid()) ||
                    (!this.hat_fill1.IsValid()) ||
                    (!this.hat_fill2.IsValid()) ||
                    (!this.hat_fill3.IsValid()))
                {
                    return false;
                }
                return true;
            }
            #endregion
            #region Serialization
            // make a serialized version of all the data that will be saved/loaded
            public string SerializeToJSON()
            {
                // Json.NET writes the public fields, including the decal array with its nine
                // entries.
                return JsonConvert.SerializeObject(this);
            }

            // make the data from the serialized JSON
            public static DORNEMEX.UI.TextureBuilder.TextureBuilder.OutfitDefinition DeserializeFromJSON(string json)
            {
                // Falls back to defaults when parsing gives null or any checked color is invalid.
                // Unlike the paint kit version there is no chassis to compare.
                DORNEMEX.UI.TextureBuilder.TextureBuilder.OutfitDefinition new_def = JsonConvert.DeserializeObject<DORNEMEX.UI.TextureBuilder.TextureBuilder.OutfitDefinition>(json);
                if (new_def == null || !new_def.IsValid())
                {
                    new_def = OutfitDefinition.MakeDefault();
                }
                return new_def;
            }
            #endregion
        }

        /// <summary>
        /// One decal slot's choice. sfd_set and sfd_idx_in_set pick the decal image from the loaded
        /// decal icon list, and panel_set picks which panel arrangement of the slot is switched on.
        /// A set of -1 means no decal.
        /// </summary>
        [Serializable]
        public class DecalPanelData
        {
            #region Basement or not, this is where the data lives
            public int sfd_set;
            public int sfd_idx_in_set;
            public int panel_set;
            #endregion
            #region Creation, Copying, Defaults
            public DecalPanelData()
            {
                this.sfd_set = 0;
                this.sfd_idx_in_set = 0;
                this.panel_set = 0;
            }

            public DecalPanelData(int sprite_set, int sprite_idx_in_set, int panel_set_idx)
            {
                this.sfd_set = sprite_set;
                this.sfd_idx_in_set = sprite_idx_in_set;
                this.panel_set = panel_set_idx;
            }

            public DecalPanelData(DORNEMEX.UI.TextureBuilder.TextureBuilder.DecalPanelData dpd_to_copy)
            {
                this.sfd_set = dpd_to_copy.sfd_set;
                this.sfd_idx_in_set = dpd_to_copy.sfd_idx_in_set;
                this.panel_set = dpd_to_copy.panel_set;
            }

            /// <summary>
            /// A null picker entry or a null sprite reference gives set and index -1 with panel set
            /// 0, which set_sprites_in_decal shows as the invisible texture.
            /// </summary>
            public DecalPanelData(PaintKitSpriteChooserData scd)
            {
                if (scd == null || scd.sfd == null)
                {
                    this.sfd_set = -1;
                    this.sfd_idx_in_set = -1;
                    this.panel_set = 0;
                }
                else
                {
                    this.sfd_set = scd.sfd.set;
                    this.sfd_idx_in_set = scd.sfd.idx_in_set;
                    this.panel_set = scd.panel_set;
                }
            }
            #endregion
        }

        /// <summary>
        /// Refers to a sprite in a loaded table by set, index within the set, and style. For
        /// decals, style 0 is the square image and 1 the wide image (see build_decal_tables). A set
        /// of -1 means no sprite, and the lookup methods return null or -1 for it.
        /// </summary>
        [Serializable]
        public class SpriteFinderData
        {
            #region Basement or not, this is where the data lives
            public int set;
            public int idx_in_set;
            public int style;
            #endregion
            #region Creation, Copying, Defaults
            /// <summary>
            /// Starts fully cleared to -1, the no-sprite value.
            /// </summary>
            public SpriteFinderData()
            {
                ClearData();
            }

            /// <summary>
            /// The attribute makes Json.NET build instances through this constructor.
            /// </summary>
            [JsonConstructor]
            public SpriteFinderData(int start_set, int start_idx_in_set, int start_style)
            {
                this.set = start_set;
                this.idx_in_set = start_idx_in_set;
                this.style = start_style;
            }

            /// <summary>
            /// Takes the decal's set and index and fixes the style to 0 (square), since
            /// DecalPanelData carries no style. A null input gives set and index -1.
            /// </summary>
            public SpriteFinderData(DORNEMEX.UI.TextureBuilder.TextureBuilder.DecalPanelData dpd)
            {
                if (dpd == null)
                {
                    this.set = -1;
                    this.idx_in_set = -1;
                    this.style = 0;
                }
                else
                {
                    this.set = dpd.sfd_set;
                    this.idx_in_set = dpd.sfd_idx_in_set;
                    this.style = 0;
                }
            }

            public SpriteFinderData(DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData sfd_to_copy)
            {
                this.set = sfd_to_copy.set;
                this.idx_in_set = sfd_to_copy.idx_in_set;
                this.style = sfd_to_copy.style;
            }

            public void ClearData()
            {
                this.set = -1;
                this.idx_in_set = -1;
                this.style = -1;
            }

            // set from CAR_LAYER_DETAILS
            public void Set(DORNEMEX.UI.TextureBuilder.TextureBuilder.CAR_LAYER_DETAILS detail)
            {
                // Style is reset to 0 whatever it was. The set comes from the layer, and
                // CAR_LAYER_DETAILS always constructs layers with set 0.
                this.set = detail.Set;
                this.idx_in_set = detail.IdxInSet; //Pattern index inside the chassis data file
                this.style = 0;
            }

            /// <summary>
            /// Used for outfit and hat patterns, which are identified by their idx_in_set in set 0.
            /// </summary>
            public void Set(int IdxInSet)
            {
                this.set = 0;
                this.idx_in_set = IdxInSet; //Pattern index inside the chassis data file
                this.style = 0;
            }

            /// <summary>
            /// Equal only if set, index and style all match; sfd must not be null.
            /// </summary>
            public bool IsEqual(DORNEMEX.UI.TextureBuilder.TextureBuilder.SpriteFinderData sfd)
            {
                return this.set == sfd.set && this.idx_in_set == sfd.idx_in_set && this.style == sfd.style;
            }
            #endregion
        }

        /// <summary>
        /// One base layer, pinstripe or pattern entry built from a series asset. It records the
        /// chassis and manufacturer it belongs to and its sprite; for pinstripes it also records
        /// how many colors each of the three channel layers carries and whether patterns may go on
        /// it.
        /// </summary>
        public class CAR_LAYER_DETAILS
        {
            #region Basement or not, this is where the data lives
            public int Set;
            public int IdxInSet;
            public ChassisId Chassis;
            public ManufacturerId Manufacturer;
            public Sprite Graphic;
            public int ColorsInLayer1;
            public int ColorsInLayer2;
            public int ColorsInLayer3;
            public bool PatternsAllowedInLayer1;
            public bool PatternsAllowedInLayer2;
            public bool PatternsAllowedInLayer3;
            public string Name;
            public bool ForceColor;
            #endregion

            /// <summary>
            /// Set is always 0. Color counts are the pinstripe info's red, green and blue values
            /// cast to int, and a layer allows patterns only when its style equals
            /// PATTERNS_STYLE.ALLOWED. Without pinstripe info, all counts are 0 and no patterns are
            /// allowed.
            /// </summary>
            public CAR_LAYER_DETAILS(int idx_in_set, string name, ChassisId c, ManufacturerId m, bool force_color, Sprite graphic, PinstripeInfo pi)
            {
                this.Set = 0;
                this.IdxInSet = idx_in_set;
                this.Chassis = c;
                this.Manufacturer = m;
                this.Name = name;
                this.ForceColor = force_color;
                this.Graphic = graphic;

                if (pi != null)
                {
                    this.ColorsInLayer1 = (int)pi.red;
                    this.ColorsInLayer2 = (int)pi.green;
                    this.ColorsInLayer3 = (int)pi.blue;

                    this.PatternsAllowedInLayer1 = (pi.red_pattern == PATTERNS_STYLE.ALLOWED);
                    this.PatternsAllowedInLayer2 = (pi.green_pattern == PATTERNS_STYLE.ALLOWED);
                    this.PatternsAllowedInLayer3 = (pi.blue_pattern == PATTERNS_STYLE.ALLOWED);
                }
                else
                {
                    this.ColorsInLayer1 = 0;
                    this.ColorsInLayer2 = 0;
                    this.ColorsInLayer3 = 0;
                    this.PatternsAllowedInLayer1 = false;
                    this.PatternsAllowedInLayer2 = false;
                    this.PatternsAllowedInLayer3 = false;
                }
            }
        }

        public class ManufacturerDecalPanelLists
        {
            public ManufacturerId manufacturer;
            public int[] panel_styles;
            public int number_panel_sets;
        }
        #endregion

        #region Public enums
        /// <summary>
        /// Chooses what EnablePaintKit sets up. DecalsOnly loads only the decal tables,
        /// OutfitBuilder loads the outfit scene and cameras, and the other modes build car tables.
        /// Multiplayer also changes resolutions, cache storage and decal unlock rules.
        /// </summary>
        public enum PaintkitMode
        {
            Multiplayer,
            Singleplayer,
            CareerSinglePlayer,
            DecalsOnly,
            OutfitBuilder
        }
        #endregion

        #region Singleton constants
        /// <summary>
        /// DLC unlock key under which each decal set number, as a string, is checked in
        /// build_decal_tables.
        /// </summary>
        private const string UNLOCK_DECAL_SETS = "PaintKitDecalSets";
        /// <summary>
        /// Folder that GetPersonaPaintKitDefPath and GetPersonaOutfitDefPath combine with persona
        /// file names.
        /// </summary>
        private const string DRIVER_ASSET_DEFINITIONS_PATH = "Assets/Game/DriverAssetTextureDefinitions";
        private const string PAINT_KIT_PALETTE_VERSION_SUFFIX = "_V9_";
        /// <summary>
        /// Number of decal slots in every OutfitDefinition's decal array.
        /// </summary>
        public const int OUTFIT_DECAL_SPOTS = 9;
        public const int DECAL_SET_IDX = 0;
        /// <summary>
        /// Marks the absence of a decal mask; the mask applies only while m_limited_to_set is 0 or
        /// more.
        /// </summary>
        public const int NO_DECAL_SET_MASK = -1;
        /// <summary>
        /// Default pattern intensity for new outfits and randomized paint jobs; it gives an alpha
        /// factor of 0.405.
        /// </summary>
        private const int PATTERN_DEFAULT_ITENSITY = 3;
        /// <summary>
        /// A pattern's alpha factor is PATTERN_BASE_INTENSITY + PATTERN_VARIABLE_INTENSITY *
        /// intensity * 0.1, which is 0.15 at intensity 0 and 1.0 at intensity 10.
        /// </summary>
        private const float PATTERN_BASE_INTENSITY = 0.15f;
        private const float PATTERN_VARIABLE_INTENSITY = 0.85f;
        private const int DEFAULT_CAR_NUMBER = 3;
        /// <summary>
        /// The live outfit and hat targets are 4096x2048, and captures use 1024x512. Both keep a
        /// 2:1 aspect ratio.
        /// </summary>
        private const int LIVE_OUTFIT_DIM_X = 4096;
        private const int LIVE_OUTFIT_DIM_Y = 2048;
        private const int CAPTURE_OUTFIT_DIM_X = 1024;
        private const int CAPTURE_OUTFIT_DIM_Y = 512;
        /// <summary>
        /// Bundle file names are built from these: "paintkit_decal.rab" for decals, and "paintkit_"
        /// plus the chassis resourceId plus ".rab" for a chassis.
        /// </summary>
        private const string DECALS_ASSET_BUNDLE_BASE = "paintkit_decal";
        private const string SERIES_ASSET_BUNDLE_BASE = "paintkit_";
        private const string ASSET_BUNDLE_EXTENSION = ".rab";
        #endregion

        #region Inspector settings
        //The root node that holds all the models, so we can flip them all as one when necessary
        [SerializeField] private GameObject m_root_node = null;
        /// <summary>
        /// Cached in EnablePaintKit. Its y scale is flipped during captures on graphics APIs whose
        /// UVs start at the top.
        /// </summary>
        private Transform m_root_node_xform = null;

        //Materials
        [SerializeField] private Material m_logos_and_detail_lines_mat = null;
        [SerializeField] private Material m_pinstriping = null;
        [SerializeField] private MeshRenderer m_car_base_pattern_mesh = null;
        [SerializeField] private MeshRenderer m_car_base_color = null;
        [SerializeField] private MeshRenderer m_outfit_base_pattern_mesh = null;
        [SerializeField] private MeshRenderer m_outfit_base_color = null;
        [SerializeField] private MeshRenderer m_hat_base_pattern_mesh = null;
        [SerializeField] private MeshRenderer m_hat_base_color = null;
        [SerializeField] private MeshRenderer m_square_pinstriping_mesh = null;
        [SerializeField] private MeshRenderer m_square_logo_and_detail_mesh = null;
        /// <summary>
        /// These blocks are created anew in EnablePaintKit for every session outside DecalsOnly
        /// mode. The build methods write shader values through them, so builds must come after that
        /// call.
        /// </summary>
        private MaterialPropertyBlock m_car_base_color_block = null;
        private MaterialPropertyBlock m_outfit_base_color_block = null;
        private MaterialPropertyBlock m_hat_base_color_block = null;
        private MaterialPropertyBlock m_car_number_color_block = null;
        private MaterialPropertyBlock m_pinstriping_color_block = null;
        private MaterialPropertyBlock m_car_base_pattern_color_block = null;
        private MaterialPropertyBlock m_outfit_base_pattern_color_block = null;
        private MaterialPropertyBlock m_hat_base_pattern_color_block = null;
        private MaterialPropertyBlock m_car_number_property_block = null;
        [SerializeField] private Material m_hat_pinstriping = null;
        [SerializeField] private Material m_hat_overlay = null;

        //Big game objects that needs to be instantiated from prefabs at runtime
        [SerializeField] private PaintKitFontChoices m_font_choices_prefab = null;
        /// <summary>
        /// get_decal_sets chooses between the present and future arrays by the current game year.
        /// </summary>
        [SerializeField] private PaintKitDecalSet[] m_decal_sets = null;
        [SerializeField] private PaintKitDecalSet[] m_decal_sets_future = null;
        /// <summary>
        /// Only element 0 is instantiated, in OutfitBuilder mode.
        /// </summary>
        [SerializeField] private OutfitDecalSet[] m_outfit_sets = null;
        [SerializeField] private MeshRenderer m_outfit_pinstriping_mesh = null;
        [SerializeField] private MeshRenderer m_outfit_logo_and_detail_mesh = null;
        [SerializeField] private MeshRenderer m_hat_pinstriping_mesh = null;
        [SerializeField] private MeshRenderer m_hat_logo_and_detail_mesh = null;

        //Cameras for the different paintjobs
        [SerializeField] private Camera m_car_cam = null;
        [SerializeField] private Camera m_car_number_cam = null;
        [SerializeField] private Camera m_outfit_cam = null;
        [SerializeField] private Camera m_hat_cam = null;

        /// <summary>
        /// Used wherever a decal, pattern or pinstripe sprite is missing, so the material shows
        /// nothing instead of a stale texture.
        /// </summary>
        [SerializeField] private Sprite m_invisible_texture = null;
        /// <summary>
        /// Set as _MainTex on the car, outfit and hat base pattern meshes, with the base color as
        /// its first gradient color.
        /// </summary>
        [SerializeField] private Sprite m_base_pattern_pinstriping = null;

        /// <summary>
        /// Set by EnablePaintKit and read afterwards by camera setup, rendering, cache hashing and
        /// file names, and DisablePaintKit.
        /// </summary>
        private TextureBuilder.PaintkitMode m_mode;
        /// <summary>
        /// True between get_camera_ready and DisablePaintKit; ReadyToBuildOutfit needs it.
        /// </summary>
        private bool m_camera_initialized = false;

        /// <summary>
        /// The car decal set and swapper are set by SelectDesiredDecalSet. BuildOutfitTexture
        /// replaces the swapper with the outfit set's, and set_sprites_in_decal writes decal
        /// textures through whichever is current.
        /// </summary>
        private PaintKitDecalSet m_desired_car_decal_set = null;
        private TextureSwapper m_desired_car_texture_swapper = null;

        private OutfitDecalSet m_desired_outfit_decal_set = null;
        /// <summary>
        /// Number text outside the model's panel sets; it always gets the forward shear and is
        /// reset to the first font set in DisablePaintKit.
        /// </summary>
        [SerializeField] public TextMeshPro[] m_non_model_specific_number = new TextMeshPro[0];
        [SerializeField] public MeshRenderer[] m_non_model_car_number_color_meshes = new MeshRenderer[0];

        //Persistent stuff through all paintjob / outfit gens
        [SerializeField] private TextureSwapper m_texture_swapper_prelayer = null;
        [SerializeField] private TextureSwapper m_texture_swapper_postlayer = null;
        /// <summary>
        /// Parent for instantiated car and outfit decal sets.
        /// </summary>
        [SerializeField] private GameObject m_series_specific_attach_point = null;
        private GameObject m_instantiated_font_choices_object = null;
        private PaintKitFontChoices m_font_choices = null;
        /// <summary>
        /// One past the highest decal idx_in_set loaded, computed by find_largest_decal_list.
        /// </summary>
        private int m_largest_decal_list;
        /// <summary>
        /// Chooses career or local custom appearance ids and the capture resolution mode when
        /// saving car textures.
        /// </summary>
        private bool m_career_mode_on;

        /// <summary>
        /// A position in m_available_decal_sets, not a set number; GetCurrentDecalSet turns it into
        /// one.
        /// </summary>
        private int m_current_decal_set_idx;
        /// <summary>
        /// Current panel set of the slot being edited. It is -1 after SetCurrentDecalSetAndPanelSet
        /// receives an out-of-range panel set.
        /// </summary>
        private int m_current_decal_panelset_idx;

        //Instantiated by us and doesn't need to be accessed outside of an update call sometimes
        private List<PaintKitDecalSet> m_instantiated_decal_sets = new List<PaintKitDecalSet>();
        private List<OutfitDecalSet> m_instantiated_outfit_decal_sets = new List<OutfitDecalSet>();
        /// <summary>
        /// Filled by build_car_tables; their Graphic sprites are destroyed and the lists emptied by
        /// clean_up_car_tables.
        /// </summary>
        private List<CAR_LAYER_DETAILS> m_base_layers = new List<CAR_LAYER_DETAILS>();
        private List<CAR_LAYER_DETAILS> m_pinstripes = new List<CAR_LAYER_DETAILS>();
        private List<CAR_LAYER_DETAILS> m_patterns = new List<CAR_LAYER_DETAILS>();
        /// <summary>
        /// Two entries per available decal, square and wide style, filled by build_decal_tables.
        /// </summary>
        private List<PaintKitSpriteChooserData> m_decal_icon_list = new List<PaintKitSpriteChooserData>();
        /// <summary>
        /// Decal set numbers in the order they were first seen while building the decal table.
        /// </summary>
        private List<int> m_available_decal_sets = new List<int>();
        /// <summary>
        /// Filled by open_needed_assetbundles, scanned by build_car_tables, and unloaded and
        /// cleared by close_needed_assetbundles.
        /// </summary>
        private List<string> m_opened_assetbundle_names = new List<string>();
        /// <summary>
        /// The decal mask. With a set of 0 or more, decal counts and lookups are limited to that
        /// set and to the listed indices.
        /// </summary>
        private int m_limited_to_set = NO_DECAL_SET_MASK;
        private int[] m_limited_to_indexs = new int[] { NO_DECAL_SET_MASK };

        //Outfit screen (target textures) Loaded at runtime and scenes unloaded after texture gens
        private const string OUTFIT_SCREEN_NAME = "PaintKitOutfitTextures";
        /// <summary>
        /// Valid only while the outfit scene is loaded, from EnablePaintKit in OutfitBuilder mode
        /// until DisablePaintKit.
        /// </summary>
        private PaintKitOutfitTextures m_outfit_textures_script = null;
        #endregion

        #region In memory cache for the car numbers and paint jobs
        /// <summary>
        /// Record which chassis the held car and number textures were made for, since only one of
        /// each is kept.
        /// </summary>
        private ChassisId m_chassis_in_car_texture;
        private ChassisId m_chassis_in_carnumber_texture;
        /// <summary>
        /// The current car paint job texture and car number sprite, replaced on each cache load or
        /// save, with the previous object destroyed.
        /// </summary>
        private Texture2D m_car_texture = null;
        private Sprite m_carnumber_texture = null;

        // These are the filenames for where the textures are saved locally (if they are)
        private string m_car_texture_filename = null;
        private string m_carnumber_texture_filename = null;

        //Outfit and Hat textures also created in memory and stored here
        private Texture2D m_outfit_texture = null;
        private Texture2D m_hat_texture = null;
        #endregion

        //Pretty standard starting color palettes for all cars, and 
        //approved car number colors for that uses these same colors
        #region Palettes
        private static DORNEMEXColorPickerColor[][] g_approved_color_palettes = new DORNEMEXColorPickerColor[][]
        {
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(6, 7,PaletteType.Car, false),  new DORNEMEXColorPickerColor(9, 7, PaletteType.Car, false),  new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false),  new DORNEMEXColorPickerColor(24, 7, PaletteType.Car, false),
            },
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(19, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(21, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(23, 7, PaletteType.Car, false),
            },
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(0, 7,PaletteType.Car, false),  new DORNEMEXColorPickerColor(1, 7,  PaletteType.Car, false),  new DORNEMEXColorPickerColor(9, 7, PaletteType.Car, false),  new DORNEMEXColorPickerColor(24, 7, PaletteType.Car, false),
            },
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(2, 7,PaletteType.Car, false),  new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(24, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(34, 7, PaletteType.Car, true),
            },
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(10, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(12, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(14, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false),
            },
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(2, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(17, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(24, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(23, 7, PaletteType.Car, false),
            },
            new DORNEMEXColorPickerColor[]
            {   //base           //stripe 1          //stripe 2          //stripe 3
                new DORNEMEXColorPickerColor(8, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(11, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(17, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false),
            }
        };

        /// <summary>
        /// Six rows of fill, outline and accent colors; randomize_pkdef assigns the three objects
        /// of a random row directly.
        /// </summary>
        private static DORNEMEXColorPickerColor[][] g_approved_car_number_colors = new DORNEMEXColorPickerColor[][] 
        {
            //fill / outline in colorpicker color idx
            //These are just the opposite approved colors
            new DORNEMEXColorPickerColor[] //fill
            { //  fill                           outline                            accent
                new DORNEMEXColorPickerColor(24, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(11, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(10, 7,PaletteType.Car, false) //index 19 palette pinstripe color for inspiration
            },
            new DORNEMEXColorPickerColor[] //fill
            {
                new DORNEMEXColorPickerColor(17, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(14, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(3, 7,PaletteType.Car, false) //index 1 palette pinstripe color for inspiration
            },
            new DORNEMEXColorPickerColor[] //fill
            {
                new DORNEMEXColorPickerColor(3, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(10, 7,PaletteType.Car, false) //index 21 palette pinstripe color for inspiration
            },
            new DORNEMEXColorPickerColor[] //fill
            {
                new DORNEMEXColorPickerColor(6, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(24, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(2, 7,PaletteType.Car, false) //index 0 palette base color color for inspiration
            },
            new DORNEMEXColorPickerColor[] //fill
            {
                new DORNEMEXColorPickerColor(20, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(21, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(24, 7, PaletteType.Car, false) //index 23 palette base color color for inspiration
            },
            new DORNEMEXColorPickerColor[] //fill
            {
                new DORNEMEXColorPickerColor(24, 7,PaletteType.Car, false), new DORNEMEXColorPickerColor(15, 7, PaletteType.Car, false), new DORNEMEXColorPickerColor(22, 7, PaletteType.Car, false) //index 8 palette base color for inspiration
            }
        };
        #endregion
        #region Getters for PaintKitDefinition and OutfitDefinition, Decal Panel Helpers
        /// <summary>
        /// A null reference stays null; otherwise the result is a new object copied field by field,
        /// so definitions never share sprite references.
        /// </summary>
        private static SpriteFinderData copy_spritefinderdata(TextureBuilder.SpriteFinderData sfd)
        {
            if (sfd == null) { return null; }
            return new TextureBuilder.SpriteFinderData(sfd);
        }

        /// <summary>
        /// Same null-preserving copy for decal slot data.
        /// </summary>
        private static DecalPanelData copy_decalpaneldata(DecalPanelData dpd)
        {
            if (dpd == null) { return null; }
            return new DecalPanelData(dpd);
        }
        #endregion

        #region Boring stuff
        /// <summary>
        /// Deactivates every instantiated car and outfit decal set without changing which one is
        /// selected.
        /// </summary>
        private void disable_all_decal_sets()
        {
            for (int i = 0; i < this.m_instantiated_decal_sets.Count; i++)
            {
                this.m_instantiated_decal_sets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < this.m_instantiated_outfit_decal_sets.Count; i++)
            {
                this.m_instantiated_outfit_decal_sets[i].gameObject.SetActive(false);
            }
        }
		/// <summary>
		/// Detaches the camera's target before releasing and destroying it, so the camera is never
		/// left pointing at a destroyed texture. A camera without a target is left as it is.
		/// </summary>
		private static void release_cam_rt(Camera cam)
		{
			var rt = cam.targetTexture;

			cam.targetTexture = null;
		
			if (rt != null)
			{
				rt.Release();
				Destroy(rt);
			}

		}
		#endregion
		#region Car Chassis Invalidation stuff for the game's cache
		/// <summary>
		/// Career mode uses the single career appearance id, otherwise the local custom id for this
		/// chassis; the appearance manager then drops that cached look.
		/// </summary>
		private static void invalidate_car_appearance(ChassisId chassis, bool is_career)
        {
            CarAppearanceId id = is_career ? CarAppearanceId.CAREER_ID : CarAppearanceId.GetLocalCustomAppearanceId(ChassisManager.GetChassisInfo(chassis));
            CarAppearanceManager.InvalidateCarAppearance(id);
        }

        /// <summary>
        /// Used after outfit changes because the outfit can appear with any chassis, so every
        /// chassis's custom id and the career id are invalidated.
        /// </summary>
        private static void invalidate_all_custom_car_appearance()
        {
            // invalidate all custom versions of car appearance - player may be driving in their car, so that is invalid too
            ChassisManager.ForAllChassis((IChassisInfo chassis_info) => { CarAppearanceManager.InvalidateCarAppearance(CarAppearanceId.GetLocalCustomAppearanceId(chassis_info)); });
            CarAppearanceManager.InvalidateCarAppearance(CarAppearanceId.CAREER_ID);
        }
        #endregion
        #region Updates
        //Getter for the decal sets appropriate by the game year!
        private PaintKitDecalSet[] get_decal_sets()
        {
            // Years other than PRESENT and FUTURE fall through to the present decal sets.
            switch (LazySingleton<GameYearManager>.Instance.GetCurrentYear())
            {
                case GameYearManager.GameYear.PRESENT:  return this.m_decal_sets;
                case GameYearManager.GameYear.FUTURE:   return this.m_decal_sets_future;
            }
            return this.m_decal_sets;
        }
        #endregion
        #region Render texture setup stuff
        /// <summary>
        /// Shared by the outfit and hat cameras while the outfit builder is live.
        /// </summary>
        private static Vector2Int get_live_helmet_res()
        {
            //Big as helmets/outfits can get without giving up aspect ratio
            return new Vector2Int(LIVE_OUTFIT_DIM_X, LIVE_OUTFIT_DIM_Y);
        }

        public static Vector2Int GetCaptureHelmetRes()
        {
            //Standard resolution to gen with, decent looking on their own characters and multiplayer
            return new Vector2Int(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y);
        }

        public static Vector2Int GetCaptureOutfitRes()
        {
            //Standard resolution to gen with, decent looking on their own characters and multiplayer
            return new Vector2Int(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y);
        }

        /// <summary>
        /// In outfit mode, both the outfit and hat cameras get a 4096x2048 render texture. Other
        /// modes give the car camera the chassis's live resolution and the car number camera
        /// 256x128.
        /// </summary>
        private void get_camera_ready(ChassisId chassis)
        {
            if(m_mode == PaintkitMode.OutfitBuilder)
            {
                Vector2Int hat_res = get_live_helmet_res();
                this.m_outfit_cam.targetTexture = create_paintkit_rt(hat_res);
                this.m_hat_cam.targetTexture = create_paintkit_rt(hat_res);
            }
            else
            {
                Vector2Int res = get_paintjob_live_resolution(chassis, m_mode);
                this.m_car_cam.targetTexture = create_paintkit_rt(res);
                res = get_car_number_res();
                this.m_car_number_cam.targetTexture = create_paintkit_rt(res);
            }
            this.m_camera_initialized = true;
        }
        #endregion

        #region Start delegating tasks

        /// <summary>
        /// Call at Boot to load the cached car textures
        /// </summary>
        /// <param name="chassis_id">Which chassis to cache</param>
        /// <returns></returns>
        public System.Collections.IEnumerator UpdateCachedPaintKitTexture(ChassisId chassis_id)
        {
            // The mode follows whether career mode is active. On a cache hit nothing is rendered.
            // On a miss the builder is enabled for the chassis, the saved design is rendered and
            // cached, and the builder is torn down; LoadSavedPaintKits checks the cache once more
            // before rendering.
            PaintkitMode pkm = GSProxy.IsCareerMode() ? PaintkitMode.CareerSinglePlayer : PaintkitMode.Singleplayer;
            if (!this.LoadCachedPaintKitTexture(chassis_id, pkm))
            {
                yield return this.EnablePaintKit(chassis_id, null, pkm);
                yield return this.LoadSavedPaintKits(chassis_id, pkm);
                yield return this.DisablePaintKit();
            }
        }

        public IEnumerator EnablePaintKitDecalsOnly()
        {
            // Runs EnablePaintKit with no chassis and no manufacturer, so only the decal bundle
            // and decal tables are loaded.
            return this.EnablePaintKit(null, null, PaintkitMode.DecalsOnly);
        }

        /// <summary>
        /// Sets up one builder session for the mode: decal set prefabs, font choices, cameras and
        /// property blocks, and the layer and decal tables loaded from asset bundles.
        /// DisablePaintKit undoes what this creates and is meant to follow it.
        /// </summary>
        public IEnumerator EnablePaintKit(ChassisId chassis, ManufacturerId specific_manufacturer_only, PaintkitMode mode)
        {
            this.m_mode = mode;

            this.m_root_node_xform = this.m_root_node.transform;

            PaintKitDecalSet prefab = null;
            PaintKitDecalSet[] decal_sets = get_decal_sets();
            // Only the first prefab whose chassis matches, and whose manufacturer matches when one
            // is given, is instantiated.
            for (int i = 0; i < decal_sets.Length; i++)
            {
                prefab = decal_sets[i];
                
                if (chassis == prefab.chassis)
                {
                    if ((specific_manufacturer_only == null) || (prefab.manufacturer == specific_manufacturer_only))
                    {
                        GameObject instantiated_object = GameObject.Instantiate(prefab.gameObject);
                        instantiated_object.transform.SetParent(this.m_series_specific_attach_point.transform, false);
                        this.m_instantiated_decal_sets.Add(instantiated_object.GetComponent<PaintKitDecalSet>());
                        break;
                    }
                }
            }
            // A fresh font choices object is made for every session and destroyed in
            // DisablePaintKit.
            this.m_instantiated_font_choices_object = GameObject.Instantiate(this.m_font_choices_prefab.gameObject);
            this.m_instantiated_font_choices_object.transform.SetParent(this.gameObject.transform, false);
            this.m_font_choices = this.m_instantiated_font_choices_object.GetComponent<PaintKitFontChoices>();

            // Without a specific manufacturer no decal set is selected here; BuildCarTexture
            // selects one from each definition.
            if (specific_manufacturer_only != null)
            {
                this.SelectDesiredDecalSet(specific_manufacturer_only, chassis);
            }

            if (m_mode == PaintkitMode.OutfitBuilder)
            {
                // The outfit textures scene loads additively, and its first root object must carry
                // PaintKitOutfitTextures. It stays loaded until DisablePaintKit unloads it.
                yield return SceneManager.LoadSceneAsync(OUTFIT_SCREEN_NAME, LoadSceneMode.Additive);

                //Get scene handle for outfit textures and destory it after we are done
                Scene outfit_scene = SceneManager.GetSceneByName(OUTFIT_SCREEN_NAME);
                this.m_outfit_textures_script = outfit_scene.GetRootGameObjects()[0].GetComponent<PaintKitOutfitTextures>();

                //Instantiate the outfit decal set
                GameObject instantiated_object = GameObject.Instantiate(this.m_outfit_sets[0].gameObject);
                instantiated_object.transform.SetParent(this.m_series_specific_attach_point.transform, false);
                this.m_instantiated_outfit_decal_sets.Add(instantiated_object.GetComponent<OutfitDecalSet>());
                this.m_desired_outfit_decal_set = this.m_instantiated_outfit_decal_sets[0];
                this.m_desired_outfit_decal_set.gameObject.SetActive(true);
            }

            // DecalsOnly skips the cameras and property blocks and builds only the decal tables,
            // so car and outfit builds are not possible in that mode.
            if (this.m_mode == PaintkitMode.DecalsOnly)
            {
                yield return this.open_needed_assetbundles(chassis, mode); 
                yield return this.clean_up_car_tables();

                yield return this.build_decal_tables(mode);
            }
            else
            {
                this.m_root_node.SetActive(true); //to make cams render

                this.m_car_base_color_block = new MaterialPropertyBlock();
                this.m_outfit_base_color_block = new MaterialPropertyBlock();
                this.m_hat_base_color_block = new MaterialPropertyBlock();
                this.m_car_number_color_block = new MaterialPropertyBlock();
                this.m_pinstriping_color_block = new MaterialPropertyBlock();
                this.m_car_base_pattern_color_block = new MaterialPropertyBlock();
                this.m_outfit_base_pattern_color_block = new MaterialPropertyBlock();
                this.m_hat_base_pattern_color_block = new MaterialPropertyBlock();
                this.m_car_number_property_block = new MaterialPropertyBlock();
                // Cameras get their render textures before any table is built; in OutfitBuilder
                // mode these are the outfit and hat targets.
                this.get_camera_ready(chassis);
                yield return this.open_needed_assetbundles(chassis, mode); //get the decals loaded + car

                // Tables and sprites from an earlier session are destroyed before new ones load.
                yield return this.clean_up_car_tables();

                //get the panels loaded
                yield return this.build_car_tables(chassis, specific_manufacturer_only, mode);

                //get the decals loaded
                yield return this.build_decal_tables(mode);
            }

            // Once the tables are built, the bundles opened above are unloaded and unused assets
            // released. The decal browsing position then resets to the first set and panel set.
            yield return this.close_needed_assetbundles(); 
            this.m_current_decal_set_idx = DECAL_SET_IDX;
            this.m_current_decal_panelset_idx = 0;
        }

        public void UpdateCarAllDecals(PaintKitDefinition pkd)
        {
            // Applies each decal to the selected decal set, so it must follow BuildCarTexture or
            // SelectDesiredDecalSet for the same definition.
            this.set_car_decals(pkd);
        }

        public void UpdateOutfitAllDecals(OutfitDefinition od)
        {
            this.set_outfit_decals(od);
        }

        public void SelectDesiredDecalSet(PaintKitDefinition pkd)
        {
            this.SelectDesiredDecalSet(pkd.manufacturer, pkd.chassis);
        }

        /// <summary>
        /// Deactivates every instantiated car decal set, then activates the first one that matches
        /// both manufacturer and chassis and makes it and its texture swapper current. With no
        /// match, all stay inactive and the previous selection fields are kept.
        /// </summary>
        public void SelectDesiredDecalSet(ManufacturerId manufacturer, ChassisId chassis)
        {
            for (int i = 0; i < this.m_instantiated_decal_sets.Count; i++)
            {
                this.m_instantiated_decal_sets[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < this.m_instantiated_decal_sets.Count; i++)
            {
                PaintKitDecalSet pkds = this.m_instantiated_decal_sets[i];
                if (manufacturer == pkds.manufacturer)
                {
                    if (chassis == pkds.chassis)
                    {
                        pkds.gameObject.SetActive(true);
                        this.m_desired_car_decal_set = pkds;
                        this.m_desired_car_texture_swapper = this.m_desired_car_decal_set.m_decal_texture_swapper;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the prefab arrays for the current year rather than the instantiated copies, so
        /// it works outside a session, but it needs a matching prefab.
        /// </summary>
        public int GetPaintKit_NumPanelMax(ManufacturerId manufacturer, ChassisId chassis)
        {
            return this.GetPaintKitDecalSet(manufacturer, chassis).m_number_panel_sets.Length;
        }

        private PaintKitDecalSet GetPaintKitDecalSet(ManufacturerId manufacturer, ChassisId chassis)
        {
            PaintKitDecalSet prefab = null;
            PaintKitDecalSet[] decal_sets = get_decal_sets();
            for (int i = 0; i < decal_sets.Length; i++)
            {
                prefab = decal_sets[i];

                if ((manufacturer == prefab.manufacturer) && (chassis == prefab.chassis))
                {
                    return prefab;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets up the scene for a car paint job: car meshes on, outfit and hat meshes off, the
        /// definition's decal set selected, and base color, pinstriping and number text applied.
        /// Nothing happens unless build_car_tables loaded a base layer for the chassis. Decals are
        /// applied separately by UpdateCarAllDecals, and the cameras pick up the result on their
        /// next render.
        /// </summary>
        public void BuildCarTexture(PaintKitDefinition pkd)
        {
            if (!chassis_is_loaded(pkd.chassis)) return;

            this.disable_all_decal_sets();

            this.m_outfit_pinstriping_mesh.gameObject.SetActive(false);
            this.m_hat_pinstriping_mesh.gameObject.SetActive(false);
            this.m_outfit_logo_and_detail_mesh.gameObject.SetActive(false);
            this.m_hat_logo_and_detail_mesh.gameObject.SetActive(false);

            this.m_square_pinstriping_mesh.gameObject.SetActive(true);
            this.m_square_logo_and_detail_mesh.gameObject.SetActive(true);

            this.SelectDesiredDecalSet(pkd);
            // The postlayer gets the base layer overlay of this chassis and manufacturer, which
            // holds the logos and detail lines.
            this.m_texture_swapper_postlayer.SetTexture(this.m_logos_and_detail_lines_mat.name,
                this.GetPrimarySprite(pkd).texture);

            this.m_car_base_color_block.SetColor("_Color", pkd.base_color.GetColorBasement());
            this.m_car_base_color.SetPropertyBlock(this.m_car_base_color_block);

            this.set_pinstriping(pkd);

            // All number text objects of every panel set are hidden first, so afterwards only the
            // chosen panel set shows numbers.
            for (int i = 0; i < this.m_desired_car_decal_set.m_number_panel_sets.Length; i++)
            {
                NumberPanelSet nps = this.m_desired_car_decal_set.m_number_panel_sets[i];

                for (int a = 0; a < nps.tmpros.Length; a++)
                {
                    nps.tmpros[a].gameObject.SetActive(false);
                }
                for (int a = 0; a < nps.forward_tmpros.Length; a++)
                {
                    nps.forward_tmpros[a].gameObject.SetActive(false);
                }
                for (int a = 0; a < nps.backward_tmpros.Length; a++)
                {
                    nps.backward_tmpros[a].gameObject.SetActive(false);
                }
                for (int a = 0; a < nps.black_tmpros.Length; a++)
                {
                    nps.black_tmpros[a].gameObject.SetActive(false);
                }
            }

            // The panel set index must be within the selected set's number panel sets;
            // ValidateAfterCopy enforces the upper bound.
            NumberPanelSet nps_to_use = this.m_desired_car_decal_set.m_number_panel_sets[pkd.car_number_panel_set];

            int numbers_font_pattern_idx = pkd.car_number_pattern;

            Texture2D numbers_texture_to_use = this.m_font_choices.m_font_patterns[numbers_font_pattern_idx].texture;

            // Colors and shear are only looked up when at least one colored text list exists.
            if ((nps_to_use.tmpros.Length != 0) || (nps_to_use.forward_tmpros.Length != 0) ||
                (nps_to_use.backward_tmpros.Length != 0) || (this.m_non_model_specific_number.Length != 0))
            {
                int font_shear_style_to_use_idx = pkd.car_number_shear;
                FontShearStyle font_shear_style_to_use = this.m_font_choices.m_font_shears[font_shear_style_to_use_idx];

                int car_number_pattern_idx_to_use = pkd.car_number_pattern;

                Color outline_color_to_use = pkd.car_number_outline_color.GetColorBasement();
                Color fill_color_to_use = pkd.car_number_fill_color.GetColorBasement();
                Color accent_color_to_use = pkd.car_number_accent_color.GetColorBasement();

                if (nps_to_use.tmpros.Length != 0)
                {
                    this.set_car_numbers(pkd, 0, 0, 
                                         outline_color_to_use, fill_color_to_use, accent_color_to_use,
                                         numbers_texture_to_use, nps_to_use.tmpros);
                }
                // Forward text leans by the shear style's shifts and backward text by the negated
                // shifts. With an h_shift of 10, forward text is sheared 10 degrees and backward
                // text -10.
                if (nps_to_use.forward_tmpros.Length != 0)
                {
                    this.set_car_numbers(pkd, font_shear_style_to_use.h_shift, font_shear_style_to_use.v_shift, 
                                         outline_color_to_use, fill_color_to_use, accent_color_to_use,
                                         numbers_texture_to_use, nps_to_use.forward_tmpros);
                }
                if (nps_to_use.backward_tmpros.Length != 0)
                {
                    this.set_car_numbers(pkd, -font_shear_style_to_use.h_shift,
                                         -font_shear_style_to_use.v_shift,
                                         outline_color_to_use, fill_color_to_use, accent_color_to_use,
                                         numbers_texture_to_use, nps_to_use.backward_tmpros);
                }
                // Number text outside the model always takes the forward shear.
                if (this.m_non_model_specific_number.Length != 0)
                {
                    this.set_car_numbers(pkd, font_shear_style_to_use.h_shift, font_shear_style_to_use.v_shift,
                                         outline_color_to_use, fill_color_to_use, accent_color_to_use,
                                         numbers_texture_to_use, this.m_non_model_specific_number);
                }
            }

            // Black text lists are drawn whatever colors were chosen: black outline and accent,
            // white fill, no shear.
            if (nps_to_use.black_tmpros.Length != 0)
            {
                this.set_car_numbers(pkd, 0, 0,
                                     Color.black, Color.white, Color.black,
                                     numbers_texture_to_use, nps_to_use.black_tmpros);
            }
        }

        /// <summary>
        /// Fills the number property block with colors, fill texture and shear for one list of text
        /// objects, then sets font and text on each of them.
        /// </summary>
        private void set_car_numbers(PaintKitDefinition pkd, float h_slant, float v_slant, 
                                     Color outline_color, Color fill_color, Color accent_color,
                                     Texture2D fill_texture, TextMeshPro[] tmpro_meshes)
        {
            // Cleared first so no value from a previous list survives in the shared block.
            this.m_car_number_property_block.Clear();

            int font_style_idx_to_use = pkd.car_number_font_style_idx;
            FontSet font_choice = this.m_font_choices.m_font_sets[font_style_idx_to_use];

            this.m_car_number_property_block.SetColor("_Color", Color.white);
            this.m_car_number_property_block.SetColor("_OutlineColor", outline_color);
            this.m_car_number_property_block.SetColor("_GlowColor", fill_color);
            this.m_car_number_property_block.SetColor("_FaceColor", fill_color);
            this.m_car_number_property_block.SetTexture("_FaceTex", fill_texture);
            this.m_car_number_property_block.SetColor("_UnderlayColor", accent_color);
            // Shear angles are in degrees and are turned into tangent shear factors: 10 degrees
            // gives tan(0.1745), about 0.176, and 0 gives 0.
            this.m_car_number_property_block.SetFloat("_DORNEMEXItalicShear", Mathf.Tan(Mathf.PI / 180f * h_slant));
            this.m_car_number_property_block.SetFloat("_DORNEMEXVerticalShear", Mathf.Tan(Mathf.PI / 180f * v_slant));

            string numbers_to_show = "";

            //Wrap alpha in <sub> </sub> smart
            for (int i = 0; i < pkd.car_number.Length; i++)
            {
                // char.IsLetter is true for any Unicode letter, not only ASCII. Example: "12A"
                // becomes "12<sub>A</sub>", which TextMesh Pro draws as a subscript.
                bool is_ascii_letter = char.IsLetter(pkd.car_number[i]);

                if (is_ascii_letter) { numbers_to_show += "<sub>"; }

                numbers_to_show += pkd.car_number[i].ToString();

                if (is_ascii_letter) { numbers_to_show += "</sub>"; }   
            }
            // The chosen font set supplies both the font asset and its material for every text
            // object in the list.
            this.set_text_numbers(numbers_to_show, font_choice.font_asset, font_choice.font_material, tmpro_meshes);
        }

        public void BuildOutfitTexture(OutfitDefinition od)
        {
            // Mirrors BuildCarTexture's mesh toggles for outfits: the outfit and hat pinstriping
            // and overlay meshes on, the square car meshes off.
            this.disable_all_decal_sets();
            this.m_outfit_pinstriping_mesh.gameObject.SetActive(true);
            this.m_hat_pinstriping_mesh.gameObject.SetActive(true);
            this.m_square_pinstriping_mesh.gameObject.SetActive(false);

            this.m_outfit_logo_and_detail_mesh.gameObject.SetActive(true);
            this.m_hat_logo_and_detail_mesh.gameObject.SetActive(true);
            this.m_square_logo_and_detail_mesh.gameObject.SetActive(false);

            this.m_desired_outfit_decal_set = this.m_instantiated_outfit_decal_sets[0];
            this.m_desired_outfit_decal_set.gameObject.SetActive(true);
            // The outfit decal set's own TextureSwapper replaces the car swapper.
            // set_sprites_in_decal then writes into the outfit decal materials until
            // SelectDesiredDecalSet or DisablePaintKit changes it.
            this.m_desired_car_texture_swapper = this.m_desired_outfit_decal_set.gameObject.GetComponent<TextureSwapper>();

            this.set_pinstriping(od);
        }

		/// <summary>
		/// Returns the single held car texture whatever chassis is passed; m_chassis_in_car_texture
		/// records which chassis it was made for. It is null before any load or save.
		/// </summary>
		public Texture2D GetRenderedCarTexture(ChassisId chassis)
		{
			return this.m_car_texture;
		}

		public Texture2D GetRenderedCarNumberTexture(ChassisId chassis)
		{
			// m_carnumber_texture must have been set by a cache load or save before this is
			// called.
			return m_carnumber_texture.texture;
		}

		public Sprite GetRenderedCarNumberSprite(ChassisId chassis)
		{
			return m_carnumber_texture;
		}

        public Texture2D GetRenderedOutfitTexture()
        {
            return this.m_outfit_texture;
        }

        public Texture2D GetRenderedHatTexture()
        {
            return this.m_hat_texture;
        }

        /// <summary>
        /// Undoes EnablePaintKit over several frames. It destroys the tables, unloads the outfit
        /// scene in OutfitBuilder mode, and releases all four camera targets one per frame. It then
        /// destroys the instantiated decal sets and the font choices object and hides the root
        /// node.
        /// </summary>
        public IEnumerator DisablePaintKit()
        {
            // Dropped first so no decal texture is written through a swapper that is about to be
            // destroyed.
            this.m_desired_car_texture_swapper = null;

            yield return this.clean_up_car_tables();

            if (this.m_mode == PaintkitMode.OutfitBuilder)
            {
                //Reset the swapper textures to default
                this.m_texture_swapper_prelayer.SetTexture(this.m_pinstriping.name, null);
                this.m_texture_swapper_postlayer.SetTexture(this.m_logos_and_detail_lines_mat.name, null); 
                this.m_texture_swapper_prelayer.SetTexture(this.m_hat_pinstriping.name, null);
                this.m_texture_swapper_postlayer.SetTexture(this.m_hat_overlay.name, null); 

                this.m_outfit_textures_script = null;

                yield return SceneManager.UnloadSceneAsync(OUTFIT_SCREEN_NAME);
			}

			// Cleared before the targets are released, so ReadyToBuildOutfit reports false during
			// teardown.
			this.m_camera_initialized = false;

			// One release per frame, with a frame before the first.
			yield return null;
			TextureBuilder.release_cam_rt(this.m_car_cam);
			yield return null;
			release_cam_rt(this.m_car_number_cam);
			yield return null;
			release_cam_rt(this.m_outfit_cam);
			yield return null;
			release_cam_rt(this.m_hat_cam);
			yield return null;

			// Destroyed from the end of the list, skipping entries already destroyed, and the list
			// is cleared afterwards.
			for (int i = (this.m_instantiated_decal_sets.Count - 1); i >= 0; i--)
            {
                if (this.m_instantiated_decal_sets[i] != null)
                {
                    GameObject.Destroy(this.m_instantiated_decal_sets[i].gameObject);
                }
            }
            this.m_instantiated_decal_sets.Clear();

            // The first non-null font set is found so the non-model number text can point at it
            // before the font choices object is destroyed. With any non-model numbers present, at
            // least one non-null font set is needed, since -1 would be out of range.
            int found_font_set = -1;
            for (int i = 0; i < this.m_font_choices.m_font_sets.Length; i++)
            {
                if (this.m_font_choices.m_font_sets[i] != null)
                {
                    found_font_set = i;
                    break;
                }
            }

            for (int i = 0; i < this.m_non_model_specific_number.Length; i++)
            {
                if (this.m_non_model_specific_number[i] != null)
                {
                    this.m_non_model_specific_number[i].font = this.m_font_choices.m_font_sets[found_font_set].font_asset;
                    this.m_non_model_specific_number[i].fontSharedMaterial = this.m_font_choices.m_font_sets[found_font_set].font_material;
                }
            }

            if (this.m_instantiated_font_choices_object != null)
            {
                GameObject.Destroy(this.m_instantiated_font_choices_object);
            }
            this.m_instantiated_font_choices_object = null;
            this.m_font_choices = null;

            for (int i = (this.m_instantiated_outfit_decal_sets.Count - 1); i >= 0; i--)
            {
                if (this.m_instantiated_outfit_decal_sets[i] != null)
                {
                    GameObject.Destroy(this.m_instantiated_outfit_decal_sets[i].gameObject);
                }
            }
            this.m_instantiated_outfit_decal_sets.Clear();

            this.m_root_node.SetActive(false);
        }

        /// <summary>
        /// True only in OutfitBuilder mode with cameras initialized, meaning between EnablePaintKit
        /// and DisablePaintKit for an outfit session.
        /// </summary>
        public bool ReadyToBuildOutfit()
        {
            if (this.m_mode == PaintkitMode.OutfitBuilder)
            {
                if (this.m_camera_initialized)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetTotalDecalSets()
        {
            return this.m_available_decal_sets.Count;
        }

        public int GetOutfitTotalDecalStyles(int decal_slot_idx)
        {
            return this.GetOutfitDecalSlotInfo(decal_slot_idx).panel_infos.Length;
        }

        public int GetCarTotalDecalStyles(int decal_slot_idx)
        {
            return this.GetCarDecalSlotInfo(decal_slot_idx).panel_infos.Length;
        }

        public int GetPanelSetIdx()
        {
            return this.m_current_decal_panelset_idx;
        }

        /// <summary>
        /// Sets the panel set index to panel_set if it is below the slot's panel count, otherwise
        /// to -1. The set index becomes the position of set in m_available_decal_sets, or 0 when
        /// the set isn't available; with available [0, 2, 5], set 5 gives position 2.
        /// </summary>
        public void SetCurrentDecalSetAndPanelSet(int decal_slot_idx, int set, int panel_set, bool car_mode)
        {
            this.m_current_decal_panelset_idx = -1;

            DecalPanelsInfo[] panel_infos = car_mode ? this.GetCarDecalSlotInfo(decal_slot_idx).panel_infos : this.GetOutfitDecalSlotInfo(decal_slot_idx).panel_infos;


            if (panel_set < panel_infos.Length)
            {
                this.m_current_decal_panelset_idx = panel_set;
            }

            for (int i = 0; i < this.m_available_decal_sets.Count; i++)
            {
                if (this.m_available_decal_sets[i] == set)
                {
                    this.m_current_decal_set_idx = i;
                    return;
                }
            }
            this.m_current_decal_set_idx = 0;
        }

        public string GetDecalSetString()
        {
            // Shows a one-based position: position 0 of 3 available sets reads "Set 1 of 3".
            return "Set " + (this.m_current_decal_set_idx + 1).ToString() + " of " + this.GetTotalDecalSets().ToString();
        }

        public int GetCurrentDecalSet()
        {
            // Turns the current position into the decal set number it refers to.
            return this.m_available_decal_sets[this.m_current_decal_set_idx];
        }

        public void NextCarDecalStyle(int decal_slot_idx)
        {
            // Advances the panel set and wraps to 0 at the slot's style count; from -1 it moves to
            // 0.
            this.m_current_decal_panelset_idx++;

            if (this.m_current_decal_panelset_idx >= this.GetCarTotalDecalStyles(decal_slot_idx))
            {
                this.m_current_decal_panelset_idx = 0;
            }
        }

        public void NextOutfitDecalStyle(int decal_slot_idx)
        {
            this.m_current_decal_panelset_idx++;

            if (this.m_current_decal_panelset_idx >= this.GetOutfitTotalDecalStyles(decal_slot_idx))
            {
                this.m_current_decal_panelset_idx = 0;
            }
        }

        public int GetCarDecalStyleFromPanel(int decal_slot_idx)
        {
            // Gives the style of the first panel in the current panel set, so the panel set index
            // must be valid, not -1.
            return ((int)(this.GetCarDecalSlotInfo(decal_slot_idx).panel_infos[this.m_current_decal_panelset_idx].panel_styles[0].style));
        }

        public int GetOutfitDecalStyleFromPanel(int decal_slot_idx)
        {
            return ((int)(this.GetOutfitDecalSlotInfo(decal_slot_idx).panel_infos[this.m_current_decal_panelset_idx].panel_styles[0].style));
        }

        public void NextDecalSet()
        {
            // Wraps around. With 3 available sets, position 2 moves to 0, and PrevDecalSet from 0
            // moves to 2.
            this.m_current_decal_set_idx++;

            if (this.m_current_decal_set_idx >= this.m_available_decal_sets.Count)
            {
                this.m_current_decal_set_idx = 0;
            }
        }

        public void PrevDecalSet()
        {
            this.m_current_decal_set_idx--;

            if (this.m_current_decal_set_idx < 0)
            {
                this.m_current_decal_set_idx = this.m_available_decal_sets.Count - 1;
            }
        }

        public int GetTotalPatterns()
        {
            return this.m_patterns.Count;
        }

        public Texture GetLiveCarTexture()
        {
            // The live render targets created in get_camera_ready; they are null after
            // DisablePaintKit releases them.
            return this.m_car_cam.targetTexture;
        }

        public Texture GetLiveCarNumberTexture()
        {
            return this.m_car_number_cam.targetTexture;
        }
        public Texture GetLiveOutfitTexture()
        {
            return this.m_outfit_cam.targetTexture;
        }
        public Texture GetLiveHatTexture()
        {
            return this.m_hat_cam.targetTexture;
        }

        //Useful for the shop
        public void CopyRenderTextureToLiveTexture()
        {
            // Forces the active cameras to render now. It returns early on headless builds, where
            // nothing is drawn.
            if (Policy.IsHeadless()) { return; }
                
            if (this.m_mode == PaintkitMode.OutfitBuilder)
            {
                this.m_outfit_cam.Render();
                this.m_hat_cam.Render();
            }
            else
            {
                this.m_car_cam.Render();
                this.m_car_number_cam.Render();
            }
        }

        public int GetOutfitStyleCount()
        {
            // Counts come from the loaded outfit textures scene, so they are only valid in
            // OutfitBuilder sessions.
            return this.m_outfit_textures_script.outfit_pinstripe_sprite.Length;
        }

        public int GetOutfitPatternCount()
        {
            return this.m_outfit_textures_script.outfit_pattern_sprite.Length;
        }

        /// <summary>
        /// Position 0 is "None", so picker entry n names pattern n - 1.
        /// </summary>
        public string[] GetOutfitPatternNames()
        {
            List<string> names = new List<string>();

            names.Add("None");
            for (int i = 0; i < this.m_outfit_textures_script.outfit_pattern_sprite.Length; i++)
            {
                names.Add(this.m_outfit_textures_script.outfit_pattern_sprite[i].name);
            }
            return names.ToArray();
        }

        /// <summary>
        /// index is a position in outfit_pattern_sprite without the None offset; the result has set
        /// 0 and that entry's idx_in_set.
        /// </summary>
        public SpriteFinderData GetOutfitPatternSpriteFinder(int index)
        {
            SpriteFinderData sfd = new SpriteFinderData();
            sfd.Set(this.m_outfit_textures_script.outfit_pattern_sprite[index].idx_in_set);
            return sfd;
        }

        public SpriteFinderData GetHatPatternSpriteFinder(int index)
        {
            SpriteFinderData sfd = new SpriteFinderData();
            sfd.Set(this.m_outfit_textures_script.hat_pattern_sprite[index].idx_in_set);
            return sfd;
        }

        /// <summary>
        /// Matches on idx_in_set only; set and style are ignored. It returns -1 for null or no
        /// match, which the outfit and hat force-color checks treat as not forcing.
        /// </summary>
        private int FindLayerIdx(PatternInfo[] list_to_search, SpriteFinderData data_we_want)
        {
            if (data_we_want == null) { return -1; }

            for (int i = 0; i < list_to_search.Length; i++)
            {
                if (list_to_search[i].idx_in_set == data_we_want.idx_in_set)
                {
                    return i;
                }
            }
            return -1;
        }

        public int FindOutfitLayerDetailIdx(SpriteFinderData finder_data)
        {
            return this.FindLayerIdx(this.m_outfit_textures_script.outfit_pattern_sprite, finder_data);
        }

        /// <summary>
        /// Gives the pattern image for an outfit reference, or null, which set_pinstriping replaces
        /// with the invisible texture.
        /// </summary>
        private Sprite find_outfit_layer_detail_texture(SpriteFinderData finder_data)
        {
            int idx = this.FindOutfitLayerDetailIdx(finder_data);
            if (idx >= 0)
            {
                return this.m_outfit_textures_script.outfit_pattern_sprite[idx].image;
            }
            return null;
        }

        /// <summary>
        /// One entry per outfit decal slot, giving how many panel sets that slot offers.
        /// </summary>
        public int[] GetOutfitPanelSetCounts()
        {
            List<int> retval = new List<int>();
            for (int i = 0; i < this.GetTotalOutfitDecalSlots(); i++)
            {
                retval.Add(this.GetOutfitTotalDecalStyles(i));
            }

            return retval.ToArray();
        }

        public int GetHatStyleCount()
        {
            return this.m_outfit_textures_script.hat_pinstripe_sprite.Length;
        }

        public int GetHatPatternCount()
        {
            return this.m_outfit_textures_script.hat_pattern_sprite.Length;
        }

        public string[] GetHatPatternNames()
        {
            List<string> names = new List<string>();

            names.Add("None");
            for (int i = 0; i < this.m_outfit_textures_script.hat_pattern_sprite.Length; i++)
            {
                names.Add(this.m_outfit_textures_script.hat_pattern_sprite[i].name);
            }
            return names.ToArray();
        }

        public int FindHatLayerDetailIdx(SpriteFinderData finder_data)
        {
            return this.FindLayerIdx(this.m_outfit_textures_script.hat_pattern_sprite, finder_data);
        }

        private Sprite find_hat_layer_detail_texture(SpriteFinderData finder_data)
        {
            int idx = this.FindHatLayerDetailIdx(finder_data);
            if (idx >= 0)
            {
                return this.m_outfit_textures_script.hat_pattern_sprite[idx].image;
            }
            return null;
        }

        /// <summary>
        /// Clears the swapper textures, then destroys the sprites held by the decal icon list and
        /// the three layer tables, one group per frame. Destroying with allowDestroyingAssets true
        /// lets sprite assets loaded from bundles be destroyed. The tables, including the available
        /// set list, are emptied at the end.
        /// </summary>
        private IEnumerator clean_up_car_tables()
        {
            this.m_texture_swapper_prelayer.SetTexture(this.m_pinstriping.name, null);
            this.m_texture_swapper_postlayer.SetTexture(this.m_logos_and_detail_lines_mat.name, null);

            for (int i = 0; i < this.m_decal_icon_list.Count; i++)
            {
                GameObject.DestroyImmediate(this.m_decal_icon_list[i].sprite, true);
            }

            yield return null;

            for (int i = 0; i < this.m_base_layers.Count; i++)
            {
                GameObject.DestroyImmediate(this.m_base_layers[i].Graphic, true);
            }

            yield return null;

            for (int i = 0; i < this.m_pinstripes.Count; i++)
            {
                GameObject.DestroyImmediate(this.m_pinstripes[i].Graphic, true);
            }

            yield return null;

            for (int i = 0; i < this.m_patterns.Count; i++)
            {
                GameObject.DestroyImmediate(this.m_patterns[i].Graphic, true);
            }

            yield return null;

            // The lists are emptied only after their sprites are destroyed, so no entry keeps
            // pointing at a destroyed sprite afterwards.
            this.m_decal_icon_list.Clear();
            this.m_available_decal_sets.Clear();
            this.m_base_layers.Clear();
            this.m_pinstripes.Clear();
            this.m_patterns.Clear();
        }

        private string get_decal_asset_bundle()
        {
            string decal_assetbundle_filename = DECALS_ASSET_BUNDLE_BASE + ASSET_BUNDLE_EXTENSION;
            return decal_assetbundle_filename;
        }

        private string get_chassis_asset_bundle(ChassisId chassis)
        {
            IChassisInfo chassis_info = ChassisManager.GetChassisInfo(chassis);

            return SERIES_ASSET_BUNDLE_BASE + chassis_info.resourceId + ASSET_BUNDLE_EXTENSION;
        }

        /// <summary>
        /// Only bundles that exist are opened. The decal bundle is opened in every mode, the
        /// chassis bundle only for car modes. Their names are recorded so build_car_tables can scan
        /// them and close_needed_assetbundles can unload them, and they load one after another.
        /// </summary>
        private IEnumerator open_needed_assetbundles(ChassisId chassis, PaintkitMode mode)
        {
            this.m_opened_assetbundle_names.Clear();

            string decal_assetbundle_filename = this.get_decal_asset_bundle();
            if (AssetBundleManager.AssetBundleExists(decal_assetbundle_filename))
            {
                this.m_opened_assetbundle_names.Add(decal_assetbundle_filename);
            }

            if ((mode != PaintkitMode.DecalsOnly) && (mode != PaintkitMode.OutfitBuilder))
            {
                string carbundle_filename = this.get_chassis_asset_bundle(chassis);
                if (AssetBundleManager.AssetBundleExists(carbundle_filename))
                {
                    this.m_opened_assetbundle_names.Add(carbundle_filename);
                }
            }

            for (int i = 0; i < this.m_opened_assetbundle_names.Count; i++)
            {
                string assetbundle_filename = this.m_opened_assetbundle_names[i];
                yield return AssetBundleManager.LoadBundleAsync(assetbundle_filename);
            }
        }

        private IEnumerator close_needed_assetbundles()
        {
            for (int i = 0; i < this.m_opened_assetbundle_names.Count; i++)
            {
                // Every bundle this session opened is unloaded, then unused assets are released
                // before the name list is cleared.
                AssetBundleManager.UnloadBundle(this.m_opened_assetbundle_names[i]);
            }
            yield return Resources.UnloadUnusedAssets();

            this.m_opened_assetbundle_names.Clear();
        }

        /// <summary>
        /// Scans every opened bundle, including the decal bundle, for PKSeriesMakeDef assets and
        /// keeps those for the chassis, and for the manufacturer when one is given. Each series
        /// adds one base layer from its overlay, all its pinstripes with their channel info, and
        /// all its patterns with their force-color flag.
        /// </summary>
        private IEnumerator build_car_tables(ChassisId chassis, ManufacturerId specific_manufacturer_only, PaintkitMode mode)
        {
            if (mode == PaintkitMode.DecalsOnly) { yield break; }

            for (int ab_idx_in_list = 0; ab_idx_in_list < this.m_opened_assetbundle_names.Count; ab_idx_in_list++)
            {
                string bundle_name = this.m_opened_assetbundle_names[ab_idx_in_list];
                AssetBundleRequest req = AssetBundleManager.GetAssetsFromBundleAsync<PKSeriesMakeDef>(bundle_name);
                yield return req;

                foreach (UnityEngine.Object a in req.allAssets)
                {
                    PKSeriesMakeDef series = a as PKSeriesMakeDef;
                    if (series.chassis.id != chassis) { continue; }

                    if ((specific_manufacturer_only != null) && (series.manufacturer.id != specific_manufacturer_only)) { continue; }

                    this.m_base_layers.Add(new CAR_LAYER_DETAILS(0, "Base", chassis, series.manufacturer.id, false, series.overlay_layer, null));

                    for (int i = 0; i < series.pinstripes.Length; i++)
                    {
                        PinstripeInfo pi = series.pinstripes[i];
                        this.m_pinstripes.Add(new CAR_LAYER_DETAILS(pi.idx_in_set, pi.name, chassis, series.manufacturer.id, false, pi.image, pi));
                    }
                    for (int i = 0; i < series.patterns.Length; i++)
                    {
                        PatternInfo pi = series.patterns[i];
                        this.m_patterns.Add(new CAR_LAYER_DETAILS(pi.idx_in_set, pi.name, chassis, series.manufacturer.id, pi.force_color, pi.image, null));
                    }
                }
            }
        }

        /// <summary>
        /// Loads every PKDecalList from the decal bundle and, for each decal in an available set,
        /// adds square and wide entries to the icon list. It records each new set number once, then
        /// updates the largest decal index.
        /// </summary>
        private IEnumerator build_decal_tables(PaintkitMode mode)
        {
            this.m_decal_icon_list.Clear();

            AssetBundleRequest req = AssetBundleManager.GetAssetsFromBundleAsync<PKDecalList>(this.get_decal_asset_bundle());
            yield return req;

            int set = 0;
            foreach (UnityEngine.Object a in req.allAssets)
            {
                PKDecalList pk_decal_list = a as PKDecalList;
                set = pk_decal_list.decal_sets.set;

                for (int decal_idx = 0; decal_idx < pk_decal_list.decal_sets.decals.Length; decal_idx++)
                {
                    DecalInfo decal_info = pk_decal_list.decal_sets.decals[decal_idx];
                    // Set DECAL_SET_IDX is always available. Every set is available in DecalsOnly
                    // and Multiplayer, and other sets need the DLC unlock for their set number.
                    bool is_default_decal_set = (mode == PaintkitMode.DecalsOnly) || (set == DECAL_SET_IDX);
                    if ((mode == PaintkitMode.Multiplayer) || is_default_decal_set || DLCUnlockManager.Instance.IsUnlocked(UNLOCK_DECAL_SETS, set.ToString()))
                    {
                        if (!this.m_available_decal_sets.Contains(set))
                        {
                            this.m_available_decal_sets.Add(set);
                        }

                        // Each decal gives two entries that share set and index: style 0 with the
                        // square image and style 1 with the wide image.
                        PaintKitSpriteChooserData square_scd = new PaintKitSpriteChooserData();
                        square_scd.sfd = new TextureBuilder.SpriteFinderData(set, decal_info.idx_in_set, 0);
                        square_scd.sprite = decal_info.Square_image;
                        square_scd.name = decal_info.name;

                        this.m_decal_icon_list.Add(square_scd);

                        PaintKitSpriteChooserData rect_scd = new PaintKitSpriteChooserData();
                        rect_scd.sfd = new TextureBuilder.SpriteFinderData(set, decal_info.idx_in_set, 1);
                        rect_scd.sprite = decal_info.Rect_image;
                        rect_scd.name = decal_info.name;

                        this.m_decal_icon_list.Add(rect_scd);
                    }
                }
            }

            this.find_largest_decal_list();
        }

        /// <summary>
        /// Example: a highest idx_in_set of 7 gives 8, the count of indices 0 to 7. A highest index
        /// of 0 stays 0, and an empty list stays -1.
        /// </summary>
        private void find_largest_decal_list()
        {
            TextureBuilder t = BaseMonoSingleton<TextureBuilder, TextureBuilder>.Instance;

            this.m_largest_decal_list = -1;
            for (int i = 0; i < this.m_decal_icon_list.Count; i++)
            {
                if (this.m_decal_icon_list[i].sfd.idx_in_set > this.m_largest_decal_list)
                {
                    this.m_largest_decal_list = this.m_decal_icon_list[i].sfd.idx_in_set;
                }
            }

            if (this.m_largest_decal_list > 0)
            {
                this.m_largest_decal_list += 1;
            }
        }

        public int GetLargestDecalList()
        {
            return this.m_largest_decal_list;
        }

        /// <summary>
        /// With a mask, another set gives 0 and only indices listed in the mask count. Example:
        /// mask set 2 with indices {0, 3} and set 2 style 0 entries at 0 to 5 gives 2.
        /// </summary>
        private int get_total_decals_in_set(int set_to_match, int style)
        {
            int number_to_return = 0;

            if ((this.m_limited_to_set >= 0) && (this.m_limited_to_set != set_to_match))
            {
                return 0;
            }

            for (int i = 0; i < this.m_decal_icon_list.Count; i++)
            {
                if ((this.m_decal_icon_list[i].sfd.set == set_to_match) && (this.m_decal_icon_list[i].sfd.style == style))
                {
                    if (this.m_limited_to_set >= 0)
                    {
                        if (System.Array.FindIndex<int>(this.m_limited_to_indexs, x => x == this.m_decal_icon_list[i].sfd.idx_in_set) != -1)
                        {
                            number_to_return++;
                        }
                    }
                    else
                    {
                        number_to_return++;
                    }
                }
            }

            return number_to_return;
        }

        public bool HasMaskInPlace()
        {
            return this.m_limited_to_set >= 0;
        }

        public int GetTotalDecalsInSet()
        {
            // Counts style 0 only, so every decal is counted once rather than once per style.
            return this.get_total_decals_in_set(this.m_available_decal_sets[this.m_current_decal_set_idx], 0);
        }

        /// <summary>
        /// Looks up the decal in the current set by style. With a mask, decal_idx is a position in
        /// the mask's index list, so mask {4, 7} with decal_idx 1 finds decal 7. A position outside
        /// the list, or no match, returns null.
        /// </summary>
        public PaintKitSpriteChooserData GetDecalFromCurrentSet(int decal_idx, int decal_style)
        {
            int set_to_search = this.m_available_decal_sets[this.m_current_decal_set_idx];
            if (this.m_limited_to_set >= 0)
            {
                int idx_to_find = -1;
                if ((decal_idx >= 0) && (decal_idx < this.m_limited_to_indexs.Length))
                {
                    idx_to_find = this.m_limited_to_indexs[decal_idx];
                }

                for (int i = 0; i < this.m_decal_icon_list.Count; i++)
                {
                    if ((this.m_decal_icon_list[i].sfd.set == set_to_search) &&
                        (this.m_decal_icon_list[i].sfd.idx_in_set == idx_to_find) &&
                        (this.m_decal_icon_list[i].sfd.style == decal_style))
                    {
                        return this.m_decal_icon_list[i];
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.m_decal_icon_list.Count; i++)
                {
                    if ((this.m_decal_icon_list[i].sfd.set == set_to_search) &&
                        (this.m_decal_icon_list[i].sfd.idx_in_set == decal_idx) &&
                        (this.m_decal_icon_list[i].sfd.style == decal_style))
                    {
                        return this.m_decal_icon_list[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// limited_to_indexs is stored by reference, and its order defines the positions that
        /// GetDecalFromCurrentSet maps from.
        /// </summary>
        public void SetDecalMask(int limited_to_set, int[] limited_to_indexs)
        {
            this.m_limited_to_set = limited_to_set;
            this.m_limited_to_indexs = limited_to_indexs;
        }

        public void ClearDecalMask()
        {
            // Restores the no-mask state with the same sentinel values the fields start with.
            this.m_limited_to_set = NO_DECAL_SET_MASK;
            this.m_limited_to_indexs = new int[] { NO_DECAL_SET_MASK };
        }

        public int GetTotalPinstripes()
        {
            return this.m_pinstripes.Count;
        }

        /// <summary>
        /// One entry per car decal slot of the selected decal set, giving how many panel sets that
        /// slot offers.
        /// </summary>
        public int[] GetCurrentCarPanelSetCounts()
        {
            List<int> retval = new List<int>();
            for (int i = 0; i < this.GetTotalCarDecalSlots(); i++)
            {
                retval.Add(this.GetCarTotalDecalStyles(i));
            }

            return retval.ToArray();
        }

        public int GetFontStyleSets()
        {
            // The font getters read the session's font choices, so they need an active session.
            return this.m_font_choices.m_font_sets.Length;
        }

        public string[] GetFontStyleSetNames()
        {
            List<string> retval = new List<string>();

            for (int i = 0; i < this.m_font_choices.m_font_sets.Length; i++)
            {
                retval.Add(this.m_font_choices.m_font_sets[i].name);
            }

            return retval.ToArray();
        }

        public int GetFontShearStyles()
        {
            return this.m_font_choices.m_font_shears.Length;
        }

        public string[] GetFontShearStyleNames()
        {
            List<string> retval = new List<string>();

            for (int i = 0; i < this.m_font_choices.m_font_shears.Length; i++)
            {
                retval.Add(this.m_font_choices.m_font_shears[i].name);
            }

            return retval.ToArray();
        }

        public int GetFontTotalPatterns()
        {
            return this.m_font_choices.m_font_patterns.Length;
        }

        public string[] GetFontPatternNames()
        {
            List<string> retval = new List<string>();

            for (int i = 0; i < this.m_font_choices.m_font_patterns.Length; i++)
            {
                retval.Add(this.m_font_choices.m_font_patterns[i].name);
            }

            return retval.ToArray();
        }

        /// <summary>
        /// Counts and names come from the currently selected car decal set.
        /// </summary>
        public int GetCurrentCarNumberPanelSets()
        {
            return this.m_desired_car_decal_set.m_number_panel_sets.Length;
        }

        public string[] GetNumberPanelSetNames()
        {
            List<string> retval = new List<string>();

            for (int i = 0; i < this.m_desired_car_decal_set.m_number_panel_sets.Length; i++)
            {
                retval.Add(this.m_desired_car_decal_set.m_number_panel_sets[i].name);
            }

            return retval.ToArray();
        }

        /// <summary>
        /// index is a position in m_pinstripes, not an idx_in_set.
        /// </summary>
        public SpriteFinderData GetPinstripeSpriteFinder(int index)
        {
            SpriteFinderData sfd = new SpriteFinderData();
            sfd.Set(this.m_pinstripes[index]);
            return sfd;
        }

        public SpriteFinderData GetPatternSpriteFinder(int index)
        {
            SpriteFinderData sfd = new SpriteFinderData();
            sfd.Set(this.m_patterns[index]);
            return sfd;
        }

        /// <summary>
        /// Position 0 is "None", so picker entry n names m_patterns[n - 1].
        /// </summary>
        public string[] GetPatternNames()
        {
            List<string> names = new List<string>();
            names.Add("None");
            for (int i = 0; i < this.m_patterns.Count; i++)
            {
                names.Add(this.m_patterns[i].Name);
            }
            return names.ToArray();
        }

        public bool PatternForcesColor(int index)
        {
            // index is a position in m_patterns, as returned by FindPatternSpriteIdx.
            return this.m_patterns[index].ForceColor;
        }

        public List<PaintKitSpriteChooserData> GetDecalIconList()
        {
            // Returns the live list, which clean_up_car_tables empties and whose sprites it
            // destroys.
            return this.m_decal_icon_list;
        }

        public PaintKitSpriteChooserData GetDecalFromLoadedList(SpriteFinderData data_we_want)
        {
            // Returns null for no reference or the set -1 marker, otherwise the icon entry
            // matching set, index and style, or null.
            if ((data_we_want == null) || (data_we_want.set == -1))
            {
                return null;
            }

            for (int i = 0; i < this.m_decal_icon_list.Count; i++)
            {
                if ((this.m_decal_icon_list[i].sfd.set == data_we_want.set) &&
                    (this.m_decal_icon_list[i].sfd.idx_in_set == data_we_want.idx_in_set) &&
                    (this.m_decal_icon_list[i].sfd.style == data_we_want.style))
                {
                    return this.m_decal_icon_list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// An entry matches only when manufacturer and chassis come from the definition and set and
        /// idx_in_set come from the reference. Style is not compared.
        /// </summary>
        private int FindLayerIdx(PaintKitDefinition pkd, List<CAR_LAYER_DETAILS> list_to_search, SpriteFinderData data_we_want)
        {
            if (data_we_want == null) { return -1; }

            for (int i = 0; i < list_to_search.Count; i++)
            {
                if ((list_to_search[i].Manufacturer == pkd.manufacturer) &&
                    (list_to_search[i].Chassis == pkd.chassis) &&
                    (list_to_search[i].IdxInSet == data_we_want.idx_in_set) &&
                    (list_to_search[i].Set == data_we_want.set))
                {
                    return i;
                }
            }
            return -1;
        }

        public int FindPinstripeSpriteIdx(PaintKitDefinition pkd, SpriteFinderData sprite_finder)
        {
            if (sprite_finder == null) { return -1; }
            // The set -1 marker means no pinstripe and gives -1 without searching.
            if (sprite_finder.set == -1) { return -1; }

            return this.FindLayerIdx(pkd, this.m_pinstripes, sprite_finder);
        }

        public int FindPatternSpriteIdx(PaintKitDefinition pkd, SpriteFinderData sprite_finder)
        {
            if (sprite_finder == null) { return -1; }
            if (sprite_finder.set == -1) { return -1; }

            return this.FindLayerIdx(pkd, this.m_patterns, sprite_finder);
        }

        /// <summary>
        /// Layers 0, 1 and 2 map to the red, green and blue channel counts. An unknown pinstripe
        /// position or layer gives 0.
        /// </summary>
        public int GetCarColorLayersOfPinstripe(int pinstripe_we_want, int layer)
        {
            if ((pinstripe_we_want < 0) || (pinstripe_we_want >= this.m_pinstripes.Count))
            {
                return 0;
            }

            if (layer == 0)
            {
                return this.m_pinstripes[pinstripe_we_want].ColorsInLayer1;
            }
            else if (layer == 1)
            {
                return this.m_pinstripes[pinstripe_we_want].ColorsInLayer2;
            }
            else if (layer == 2)
            {
                return this.m_pinstripes[pinstripe_we_want].ColorsInLayer3;
            }
            return 0;
        }

        /// <summary>
        /// Same channel mapping as GetCarColorLayersOfPinstripe; out-of-range input gives false.
        /// </summary>
        public bool GetCarAllowPatternLayersOfPinstripe(int pinstripe_we_want, int layer)
        {
            if ((pinstripe_we_want < 0) || (pinstripe_we_want >= this.m_pinstripes.Count))
            {
                return false;
            }

            if (layer == 0)
            {
                return this.m_pinstripes[pinstripe_we_want].PatternsAllowedInLayer1;
            }
            else if (layer == 1)
            {
                return this.m_pinstripes[pinstripe_we_want].PatternsAllowedInLayer2;
            }
            else if (layer == 2)
            {
                return this.m_pinstripes[pinstripe_we_want].PatternsAllowedInLayer3;
            }
            return false;
        }

        private T get_abr_value<T>(AssetBundleRequest abr) where T : class
        {
            return abr.asset as T;
        }

        private bool chassis_is_loaded(ChassisId c)
        {
            // A chassis counts as loaded when any base layer was built for it, whatever the
            // manufacturer.
            for (int i = 0; i < this.m_base_layers.Count; i++)
            {
                if (this.m_base_layers[i].Chassis == c)
                {
                    return true;
                }
            }

            return false;
        }

        public Sprite GetPrimarySprite(PaintKitDefinition pkd)
        {
            // Returns the base layer overlay for the definition's chassis and manufacturer, or
            // null when none was loaded.
            for (int i = 0; i < this.m_base_layers.Count; i++)
            {
                if ((this.m_base_layers[i].Chassis == pkd.chassis) &&
                    (this.m_base_layers[i].Manufacturer == pkd.manufacturer))
                {
                    return this.m_base_layers[i].Graphic;
                }
            }

            this.chassis_is_loaded(pkd.chassis);
            return null;
        }

        /// <summary>
        /// Builds the car and its decals, then waits one frame and then to the end of a frame so
        /// the scene has updated. It captures the car camera into an RGB24 texture at capture
        /// resolution and yields that texture last, for a wrapper such as ProductiveCoroutine to
        /// read. The caller owns the texture.
        /// </summary>
        public IEnumerator CreateCapturedPaintKitCar(PaintKitDefinition paint_kit_def, PaintkitMode mode)
        {
            this.BuildCarTexture(paint_kit_def);
            this.UpdateCarAllDecals(paint_kit_def);

            Vector2Int res = get_paintjob_capture_resolution(paint_kit_def.chassis, mode);
            Texture2D car_tex = new Texture2D(res.x, res.y, TextureFormat.RGB24, true, false);
            yield return null;
            yield return new WaitForEndOfFrame();
            this.capture_target_into_texture(this.m_car_cam, car_tex);

            yield return car_tex;
        }

        /// <summary>
        /// Same sequence for the number camera. The RGBA32 texture takes the camera's current
        /// target size and keeps alpha for the transparent background around the digits.
        /// </summary>
        public IEnumerator CreateMultiplayerCarNumberTexture(PaintKitDefinition paint_kit_def)
        {
            this.BuildCarTexture(paint_kit_def);
            this.UpdateCarAllDecals(paint_kit_def);

            int width = this.m_car_number_cam.targetTexture.width;
            int height = this.m_car_number_cam.targetTexture.height;
            Texture2D car_number_tex = new Texture2D(width, height, TextureFormat.RGBA32, true, false);
            yield return null;
            yield return new WaitForEndOfFrame();
            this.capture_target_into_texture(this.m_car_number_cam, car_number_tex);
            yield return car_number_tex;
        }

        /// <summary>
        /// Builds outfit and decals, then captures the outfit camera at 1024x512 and yields the
        /// texture last.
        /// </summary>
        private IEnumerator create_outfit_texture(OutfitDefinition outfit_def)
        {
            this.BuildOutfitTexture(outfit_def);
            this.UpdateOutfitAllDecals(outfit_def);

            Texture2D outfit_texture = new Texture2D(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y, TextureFormat.RGB24, true, false);
            yield return null;
            yield return new WaitForEndOfFrame();
            this.capture_target_into_texture(this.m_outfit_cam, outfit_texture);

			yield return outfit_texture;
		}

        /// <summary>
        /// Same as create_outfit_texture but captures the hat camera; both cameras see the scene
        /// that BuildOutfitTexture set up.
        /// </summary>
        private IEnumerator create_hat_texture(OutfitDefinition outfit_def)
        {
            this.BuildOutfitTexture(outfit_def);
            this.UpdateOutfitAllDecals(outfit_def);

            Texture2D hat_texture = new Texture2D(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y, TextureFormat.RGB24, true, false);
            yield return null;
            yield return new WaitForEndOfFrame();
            this.capture_target_into_texture(this.m_hat_cam, hat_texture);

			yield return hat_texture;
		}
        #endregion

        #region Driver Asset Generation
        /// <summary>
        /// Each j is drawn from i + 1 upward (Sattolo's algorithm), so the result is one cycle and
        /// no entry stays in place. With four palette colors, the entry currently first always
        /// moves to a stripe slot.
        /// </summary>
        private static void shuffle_array<T>(T[] array, System.Random rand)
        {
            if (array.Length <= 1) { return; }

            for (int i = 0; i < array.Length - 1; i++)
            {
                int j = rand.Next(i + 1, array.Length);
                T array_slot_i = array[i];
                array[i] = array[j];
                array[j] = array_slot_i;
            }
        }

        private static T random_from_array<T>(T[] arr, System.Random rand)
        {
            // Next's upper bound is exclusive, so the index is anything from 0 to Length - 1.
            return arr[rand.Next(0, arr.Length)];
        }

        private static SpriteFinderData pattern_for_random_paint_jobs(bool selected, int chose_pattern)
        {
            // An unselected slot gets index -1, which matches no pattern layer.
            int pattern_to_use = (selected) ? (chose_pattern) : (-1);

            return new SpriteFinderData(0, pattern_to_use, 0);
        }

        /// <summary>
        /// location_to_use starts as 0 or 1, because Next(0, 2) excludes 2, and becomes -1 in 50 of
        /// 100 rolls. That puts the pattern on the first slot 25% of the time, on the second 25%,
        /// and nowhere 50%. The other slots get -1.
        /// </summary>
        private static void place_pattern(out SpriteFinderData pattern0, out SpriteFinderData pattern1,
                                          out SpriteFinderData pattern2, out SpriteFinderData pattern3,
                                          int chosen_pattern, System.Random rand)
        {
            int location_to_use = rand.Next(0, 2);

            if (rand.Next(0, 100) < 50)
            {
                location_to_use = -1;
            }
            pattern0 = pattern_for_random_paint_jobs(location_to_use == 0, chosen_pattern);
            pattern1 = pattern_for_random_paint_jobs(location_to_use == 1, chosen_pattern);
            pattern2 = pattern_for_random_paint_jobs(location_to_use == 2, chosen_pattern);
            pattern3 = pattern_for_random_paint_jobs(location_to_use == 3, chosen_pattern);
        }

        private static void clear_pattern(out SpriteFinderData pattern0, out SpriteFinderData pattern1,
                                          out SpriteFinderData pattern2, out SpriteFinderData pattern3)
        {
            // All four slots get index -1, so no pattern is applied on any layer.
            pattern0 = pattern_for_random_paint_jobs(false, -1);
            pattern1 = pattern_for_random_paint_jobs(false, -1);
            pattern2 = pattern_for_random_paint_jobs(false, -1);
            pattern3 = pattern_for_random_paint_jobs(false, -1);
        }

        /// <summary>
        /// Fills a car paint job with random but coordinated choices. It picks a pinstripe, clears
        /// every pattern, and takes number colors and a base-and-stripe palette from the approved
        /// tables. It also picks random font, shear and panel sets and random decals. Decal slots
        /// come from pkdef.decals, so that list must already have its entries.
        /// </summary>
        private static void randomize_pkdef(PaintKitDefinition pkdef, System.Random rand,
                                            int pinstripe_count, int pattern_count,
                                            int decal_set_size, int[] decal_panel_sets, int total_number_panel_sets, int total_number_font_sets,
                                            int total_number_shear_sets, int total_number_patterns,
                                            DORNEMEXColorPickerColor[] palette = null, SpriteFinderData[] decals = null)
        {
            // Next's exclusive upper bound makes this 1 to pinstripe_count inclusive.
            pkdef.pinstripe = new SpriteFinderData(0, rand.Next(1, pinstripe_count + 1), 0);

            // Car paint jobs from here never get patterns on any layer.
            clear_pattern(out pkdef.base_pattern, out pkdef.pinstripe1_pattern, out pkdef.pinstripe2_pattern, out pkdef.pinstripe3_pattern);

            DORNEMEXColorPickerColor[] fill_outline = random_from_array(TextureBuilder.g_approved_car_number_colors, rand);
            pkdef.car_number_fill_color = fill_outline[0];
            pkdef.car_number_outline_color = fill_outline[1];
            pkdef.car_number_accent_color = fill_outline[2];
            pkdef.car_number_font_style_idx = rand.Next(0, total_number_font_sets);
            pkdef.car_number_shear = rand.Next(0, total_number_shear_sets);
            // The number pattern is always index 1 of the font patterns.
            pkdef.car_number_pattern = 1;   
            // Picks panel set 0 or 1 when at least two exist. Rolls above 25 (74 of 100) then
            // reset it to 0, so panel set 1 survives about 13% of the time.
            pkdef.car_number_panel_set = rand.Next(0,Mathf.Min(total_number_panel_sets,2));

            //Most of the time fall back to panel set 0
            if(rand.Next(0, 100) > 25)
            {
                pkdef.car_number_panel_set = 0;
            }
            
            if (palette == null)
            {
                palette = random_from_array(TextureBuilder.g_approved_color_palettes, rand);
            }
            
            // Shuffles in place, so a table row or a caller's palette array is reordered for later
            // callers too.
            TextureBuilder.shuffle_array(palette, rand);

            // The colors are the palette's own objects. Start, end and pattern color of each layer
            // share the same instance, and the base pattern color is the base color.
            pkdef.base_color            = palette[0];
            pkdef.base_pattern_color    = pkdef.base_color;
            pkdef.base_pattern_intensity = PATTERN_DEFAULT_ITENSITY;
            pkdef.pinstripe1_start      = palette[1];
            pkdef.pinstripe2_start      = palette[2];
            pkdef.pinstripe3_start      = palette[3];
            pkdef.pinstripe1_pattern_color = pkdef.pinstripe1_start;
            pkdef.pinstripe1_pattern_intensity = PATTERN_DEFAULT_ITENSITY;
            pkdef.pinstripe1_end = pkdef.pinstripe1_start;
            pkdef.pinstripe2_pattern_color = pkdef.pinstripe2_start;
            pkdef.pinstripe2_pattern_intensity = PATTERN_DEFAULT_ITENSITY;
            pkdef.pinstripe2_end = pkdef.pinstripe2_start;
            pkdef.pinstripe3_pattern_color = pkdef.pinstripe3_start;
            pkdef.pinstripe3_pattern_intensity = PATTERN_DEFAULT_ITENSITY;
            pkdef.pinstripe3_end = pkdef.pinstripe3_start;

            for (int i = 0; i < pkdef.decals.Count; i++)
            {
                // Taking a decal from the given list also forces that list entry's style to 0,
                // since the same object is changed.
                SpriteFinderData decal = null;
                if (decals != null)
                {
                    decal = random_from_array(decals, rand);
                }
                else
                {
                    int decal_idx = rand.Next(0, decal_set_size);
                    decal = new SpriteFinderData(0, decal_idx, 0);
                }
                decal.style = 0; // CRIT kinda a stupid limitation pickers (legacy version) can't handle this yet
                int decal_panel_set = 0;
                // Slots with a panel set count get a random panel set below it; the rest stay at
                // panel set 0.
                if (i < decal_panel_sets.Length)
                {
                    decal_panel_set = rand.Next(0, decal_panel_sets[i]);
                }
                pkdef.decals[i].sfd_idx_in_set = decal.idx_in_set;
                pkdef.decals[i].sfd_set = decal.set;
                pkdef.decals[i].panel_set = decal_panel_set;
            }

            IChassisInfo ci = ChassisManager.GetChassisInfo(pkdef.chassis);
            // For chassis that lock the back decals together, slot 3 copies slot 4's panel set
            // when there are at least five slots.
            if (ci.GetMiscData().GetLockBackDecalsToTheSameShape())
            {
                if (pkdef.decals.Count >= 5)
                {
                    pkdef.decals[3].panel_set = pkdef.decals[4].panel_set;
                }
            }
        }

        /// <summary>
        /// Fills an outfit with random but coordinated choices: pinstripe indices for outfit and
        /// hat, random decals for all nine slots, one pattern placed independently on outfit and
        /// hat, and one palette shuffled separately for outfit and hat colors.
        /// </summary>
        private static void randomize_outfitdef(OutfitDefinition outfitdef, System.Random rand,
                                                int outfit_pinstripes, int hat_pinstripes, int pattern_count,
                                                int decal_set_size, int[] decal_panel_sets, 
                                                DORNEMEXColorPickerColor[] palette = null, SpriteFinderData[] decals = null)
        {
            outfitdef.outfit_pinstripe_idx = rand.Next(0, outfit_pinstripes);
            outfitdef.outfit_hat_pinstripe_idx = rand.Next(0, hat_pinstripes);

            for (int i = 0; i < outfitdef.decals.Length; i++)
            {
                SpriteFinderData decal = null;
                if(decals != null)
                {
                    decal = random_from_array(decals, rand);
                }
                else
                {
                    int decal_idx = rand.Next(0, decal_set_size);
                    decal = new SpriteFinderData(0, decal_idx, 0);
                }
                decal.style = 0; // CRIT kinda a stupid limitation pickers (legacy version) can't handle this yet

                int decal_panel_set = 0;
                if (i < decal_panel_sets.Length)
                {
                    decal_panel_set = rand.Next(0, decal_panel_sets[i]);
                }
                outfitdef.decals[i] = new DecalPanelData(decal.set, decal.idx_in_set, decal_panel_set);
            }

            // One pattern index serves both outfit and hat, but place_pattern rolls the placement
            // separately for each.
            int pattern_idx = rand.Next(0, pattern_count);

            place_pattern(out outfitdef.base_pattern, out outfitdef.pinstripe1_pattern, out outfitdef.pinstripe2_pattern, out outfitdef.pinstripe3_pattern, pattern_idx, rand);
            place_pattern(out outfitdef.hat_base_pattern, out outfitdef.hat_pinstripe1_pattern, out outfitdef.hat_pinstripe2_pattern, out outfitdef.hat_pinstripe3_pattern, pattern_idx, rand);

            if (palette == null)
            {
                palette = random_from_array(TextureBuilder.g_approved_color_palettes, rand);
            }

            shuffle_array(palette, rand);

            outfitdef.base_color            = palette[0];
            outfitdef.base_pattern_color    = outfitdef.base_color;
            outfitdef.pinstripe1_start      = palette[1];
            outfitdef.pinstripe_fill1       = outfitdef.pinstripe1_start;
            outfitdef.pinstripe2_start      = palette[2];
            outfitdef.pinstripe_fill2       = outfitdef.pinstripe2_start;
            outfitdef.pinstripe3_start      = palette[3];
            outfitdef.pinstripe_fill3       = outfitdef.pinstripe3_start;

            // A second shuffle gives the hat a different arrangement of the same four colors.
            shuffle_array(palette, rand);

            outfitdef.hat_base_color        = palette[0];
            outfitdef.hat_base_pattern_color = outfitdef.hat_base_color;
            outfitdef.hat_pinstripe1_start  = palette[1];
            outfitdef.hat_fill1             = outfitdef.hat_pinstripe1_start;
            outfitdef.hat_pinstripe2_start  = palette[2];
            outfitdef.hat_fill2             = outfitdef.hat_pinstripe2_start;
            outfitdef.hat_pinstripe3_start  = palette[3];
            outfitdef.hat_fill3             = outfitdef.hat_pinstripe3_start;
        }

        /// <summary>
        /// Path is the definitions folder joined with the persona's ToString() followed by
        /// "_Paintjob.json".
        /// </summary>
        public string GetPersonaPaintKitDefPath(PersonaId personaId)
        {
            string rel_filename = personaId.ToString() + "_Paintjob.json";
            return Path.Combine(TextureBuilder.DRIVER_ASSET_DEFINITIONS_PATH, rel_filename);
        }

        public string GetPersonaOutfitDefPath(PersonaId personaId)
        {
            string rel_filename = personaId.ToString() + "_Outfit.json";
            return Path.Combine(TextureBuilder.DRIVER_ASSET_DEFINITIONS_PATH, rel_filename);
        }

        public IEnumerator GenerateDriverAssetTextureDefinitions(ChassisId chassis, IPersonaList personas)
        {
            yield break;
		}

        /// <summary>
        /// Runs the generator to completion and takes its last yielded texture. It encodes the
        /// texture as PNG, writes it to file, overwriting any file there, and destroys the texture.
        /// </summary>
        private static IEnumerator generate_and_save_texture(IEnumerator generator, string file)
        {
            ProductiveCoroutine<Texture2D> productive_op = new ProductiveCoroutine<Texture2D>(generator);
            yield return productive_op;

            Texture2D tex = productive_op.Value();

            var b = tex.EncodeToPNG();
            File.WriteAllBytes(file, b);
            GameObject.Destroy(tex);
        }

        public IEnumerator GenerateDriverAssetTextures(string out_path, ChassisId chassis, IPersonaList personas)
        {
			yield break;
		}
        #endregion 

        #region Career Mode stuff

        public void SwitchToCareerMode(bool career_mode_on)
        {
            // Read when invalidating appearances and when choosing the capture resolution for
            // saved car textures.
            this.m_career_mode_on = career_mode_on;
        }

        public bool IsInCareerMode()
        {
            return this.m_career_mode_on;
        }
        #endregion
        #region Caching to the generic caching system
        /// <summary>
        /// Returns null for a null filename, a missing file, or unreadable bytes. It creates a
        /// mipmapped texture of res in DXT5 when transparency is needed, DXT1 otherwise, and loads
        /// the raw bytes, which must match that size, format and mip chain. On an exception any
        /// partly built texture is destroyed and null returned.
        /// </summary>
        public Texture2D load_file_from_cache(string filename,Vector2Int res, bool uses_transparency)
        {
            if (filename == null) { return null; }
            if (!does_file_exist_in_cache(filename, m_mode)) { return null; }

            byte[] file_contents = load_file_from_cache(filename, m_mode);
            if (file_contents == null) { return null; }

            Texture2D t = null;
            // Texture2D.Compress turns RGB24 captures into DXT1 and RGBA32 captures into DXT5 on
            // DXT platforms, so these formats match the bytes the Save methods write.
            TextureFormat tf = uses_transparency ? TextureFormat.DXT5 : TextureFormat.DXT1;

            try
            {
                t = new Texture2D(res.x, res.y, tf, true, false);
                t.LoadRawTextureData(file_contents);
                t.Apply();
            }
            catch (Exception)
            {
                if (t != null)
                {
                    GameObject.Destroy(t);
                    t = null;
                }
            }

            return t;
        }

        /// <summary>
        /// Hashes the player's saved definition for the chassis together with the mode. That hash
        /// names both the paint job and the number cache files.
        /// </summary>
        private static byte[] get_chassis_hash(ChassisId chassis, PaintkitMode mode)
        {
            PaintKitDefinition def = GSProxy.playerState.GetPaintKitDefinition(chassis);
            return TexCacheHelper.HashPaintkitDefinition(def, mode);
        }

        /// <summary>
        /// Loads both cached textures for the chassis's saved design. Only when both load does it
        /// replace the held textures, destroying the previous ones, remember the file names and
        /// invalidate the car appearance. It returns whether that happened.
        /// </summary>
        public bool LoadCachedPaintKitTexture(ChassisId chassis, PaintkitMode mode)
        {
            byte[] our_hash = get_chassis_hash(chassis, mode);

            string cache_filename = get_paintjobs_cache_filename(our_hash, mode);
            string carnumber_cache_filename = get_carnumber_cache_filename(our_hash, mode);

            Vector2Int paintjob_res = get_paintjob_capture_resolution(chassis, mode);
            Texture2D car_texture = this.load_file_from_cache(cache_filename, paintjob_res, false);
            Vector2Int res = TextureBuilder.GetCarNumberResolution();
            Texture2D carnumber_texture = this.load_file_from_cache(carnumber_cache_filename, res, true);

            //If we loaded from cache, we can delete the old texture and replace it

            bool success = (car_texture != null) && (carnumber_texture != null);
            if (success)
            {
                this.m_car_texture_filename = cache_filename;
                this.m_carnumber_texture_filename = carnumber_cache_filename;

                invalidate_car_appearance(chassis,m_career_mode_on);

                if (this.m_car_texture != null)
                {
                    GameObject.Destroy(this.m_car_texture);
                }
                this.m_chassis_in_car_texture = chassis;
                this.m_car_texture = car_texture;

                if (this.m_carnumber_texture != null)
                {
                    GameObject.Destroy(this.m_carnumber_texture);
                }
                this.m_chassis_in_carnumber_texture = chassis;
                // The whole number texture becomes a sprite with its pivot at the center.
                this.m_carnumber_texture = Sprite.Create(carnumber_texture, new Rect(0, 0, carnumber_texture.width, carnumber_texture.height), new Vector2(0.5f, 0.5f));
            }

            return success;
        }

        public IEnumerator LoadSavedPaintKits(ChassisId chassis, PaintkitMode mode)
        {
            // On a cache miss the saved design is built with its decals. After waiting for the end
            // of the frame so the cameras have rendered it, the paint job and number are captured
            // and cached.
            if (!this.LoadCachedPaintKitTexture(chassis, mode))
            {
                PaintKitDefinition saved_paint_kit_def = GSProxy.playerState.GetPaintKitDefinition(chassis);

                this.BuildCarTexture(saved_paint_kit_def);
                this.UpdateCarAllDecals(saved_paint_kit_def);
                yield return new WaitForEndOfFrame();
                this.SaveCarPaintKitCamTargetTexture(saved_paint_kit_def);
                this.SaveCarNumberTargetTexture(saved_paint_kit_def);
            }
        }

        /// <summary>
        /// Succeeds only when both outfit and hat files exist and both load as 1024x512 DXT1
        /// mipmapped textures. Any missing file or load error returns false.
        /// </summary>
        public bool LoadCachedOutfitTexture(OutfitDefinition outfit_def, PaintkitMode mode)
        {
            byte[] our_hash = TexCacheHelper.HashOutfitDefinition(outfit_def);

            string outfit_cache_filename = get_outfit_cache_filename("outfit", our_hash, mode);
            string hat_cache_filename = get_outfit_cache_filename("hat", our_hash, mode);

            if ((outfit_cache_filename == null) || !does_file_exist_in_cache(outfit_cache_filename, mode)) { return false; }
            if ((hat_cache_filename == null) || !does_file_exist_in_cache(hat_cache_filename, mode)) { return false; }

            byte[] outfit_file_contents = load_file_from_cache(outfit_cache_filename, mode);
            if (outfit_file_contents == null) { return false; }

            try
            {
                this.m_outfit_texture = new Texture2D(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y, TextureFormat.DXT1, true, false);
                this.m_outfit_texture.LoadRawTextureData(outfit_file_contents);
                this.m_outfit_texture.Apply();
            }
            catch (Exception)
            {
                return false;
            }

            byte[] hat_file_contents = load_file_from_cache(hat_cache_filename, mode);
            if (hat_file_contents == null) { return false; }
            try
            {
                this.m_hat_texture = new Texture2D(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y, TextureFormat.DXT1, true, false);
                this.m_hat_texture.LoadRawTextureData(hat_file_contents);
                this.m_hat_texture.Apply();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public IEnumerator LoadSavedOutfit(PaintkitMode mode)
        {
            // Uses a copy of the career character's outfit when a career character is valid,
            // otherwise a default outfit. On a cache miss it builds, waits for the end of the
            // frame, and captures and caches.
            OutfitDefinition outfit_def = null;

            if (CareerCharacterState.IsValid())
            {
                CharacterManager.CharacterState state = CareerCharacterState.GetCharacterState();
                outfit_def = new OutfitDefinition();
                outfit_def.CopyOutfitDefinition(state.outfit_def);
            }
            else
            {
                outfit_def = new OutfitDefinition();
            }

            if (!this.LoadCachedOutfitTexture(outfit_def, mode))
            {
                this.BuildOutfitTexture(outfit_def);
                this.UpdateOutfitAllDecals(outfit_def);
                yield return null;
                yield return new WaitForEndOfFrame();
                this.SaveOutfitCamTargetTexture(outfit_def);
            }
        }

        /// <summary>
        /// Flips the root node upside down only while capturing and only on graphics APIs whose UVs
        /// start at the top. Passing false restores unit scale.
        /// </summary>
        private void correct_for_stupid_readpixels(bool enable)
        {
            bool should_flip =  enable && SystemInfo.graphicsUVStartsAtTop;
            this.m_root_node_xform.localScale = should_flip ? new Vector3(1f, -1f, 1f) : Vector3.one;
        }

        /// <summary>
        /// Renders the camera into a temporary target the size of tex and reads it into tex with
        /// the root node flipped as needed. It then restores the active render texture and the
        /// camera's live target. Headless builds skip it and leave tex unfilled.
        /// </summary>
        private void capture_target_into_texture(Camera cam, Texture2D tex)
        {
            if (Policy.IsHeadless()) { return; }    //not meaningful

            //On some graphics APIs we have to flip the values manually
            this.correct_for_stupid_readpixels(true);

            //Render to the targeted texture size first, then restore the live target after that
            RenderTexture set_to_restore = cam.targetTexture;
            Vector2Int resolution_to_use = new Vector2Int(tex.width, tex.height);
            cam.targetTexture = create_paintkit_rt(resolution_to_use);
            cam.Render();

            RenderTexture restore_rt = RenderTexture.active;
            RenderTexture.active = cam.targetTexture;
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            tex.Apply();
            RenderTexture.active = restore_rt;

            this.correct_for_stupid_readpixels(false);
			// release_cam_rt releases whatever the camera targets now, which is the temporary
			// texture, so it must run before the live target is put back.
			TextureBuilder.release_cam_rt(cam);

			cam.targetTexture = set_to_restore;
            
        }

        /// <summary>
        /// Captures the car camera into a new RGB24 texture at capture resolution, replacing and
        /// destroying the previous one. The texture is compressed in place and its raw bytes are
        /// saved under a name from the definition's hash, matching what LoadCachedPaintKitTexture
        /// reads. The car appearance is invalidated first.
        /// </summary>
        public void SaveCarPaintKitCamTargetTexture(PaintKitDefinition pkd)
        {
            invalidate_car_appearance(pkd.chassis,m_career_mode_on);

            if (this.m_car_texture != null)
            {
                GameObject.Destroy(this.m_car_texture);
            }
            this.m_chassis_in_car_texture = pkd.chassis;
            // The resolution mode comes from the career flag, while the hash and file name below
            // use m_mode.
            Vector2Int resolution_to_use = get_paintjob_capture_resolution(pkd.chassis, m_career_mode_on ? PaintkitMode.CareerSinglePlayer : PaintkitMode.Singleplayer);
	
			this.m_car_texture = new Texture2D(resolution_to_use.x, resolution_to_use.y, TextureFormat.RGB24, true, false);

            this.capture_target_into_texture(this.m_car_cam, this.m_car_texture);

            byte[] our_hash = TexCacheHelper.HashPaintkitDefinition(pkd, m_mode);
            string cache_filename = get_paintjobs_cache_filename(our_hash, m_mode);
			// Compressed before the raw bytes are taken, so the file holds the compressed data
			// that load_file_from_cache reads back as DXT1.
			this.m_car_texture.Compress(highQuality:true);
			if (cache_filename != null)
            {
                byte[] raw_texture_data = this.m_car_texture.GetRawTextureData();

				save_to_cache(cache_filename, raw_texture_data, m_mode);
                this.m_car_texture_filename = cache_filename;
            }
        }

        /// <summary>
        /// Captures the number camera into a new RGBA32 texture of the camera's target size
        /// (256x128 from get_camera_ready). It compresses the texture, caches its bytes, and wraps
        /// it in a centered sprite that replaces the previous one.
        /// </summary>
        public void SaveCarNumberTargetTexture(PaintKitDefinition pkd)
        {
            invalidate_car_appearance(pkd.chassis,m_career_mode_on);
            

            if (this.m_carnumber_texture != null)
            {
                GameObject.Destroy(this.m_carnumber_texture);
            }
            this.m_chassis_in_carnumber_texture = pkd.chassis;
            int width = this.m_car_number_cam.targetTexture.width;
            int height = this.m_car_number_cam.targetTexture.height;
            Texture2D carnumber_texture = new Texture2D(width, height, TextureFormat.RGBA32, true, false);
            this.capture_target_into_texture(this.m_car_number_cam, carnumber_texture);

            byte[] our_hash = TexCacheHelper.HashPaintkitDefinition(pkd, m_mode);
            string cache_filename = get_carnumber_cache_filename(our_hash, m_mode);
            carnumber_texture.Compress(highQuality: true);
            if (cache_filename != null)
            {
                byte[] raw_texture_data = carnumber_texture.GetRawTextureData();

                save_to_cache(cache_filename, raw_texture_data, m_mode);
                this.m_carnumber_texture_filename = cache_filename;
            }

            this.m_carnumber_texture = Sprite.Create(carnumber_texture, new Rect(0, 0, carnumber_texture.width, carnumber_texture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Captures outfit and hat at 1024x512 into new RGB24 textures, replacing the old ones,
        /// then compresses both and caches each under the outfit definition's hash. Every custom
        /// and career car appearance is invalidated first.
        /// </summary>
        public void SaveOutfitCamTargetTexture(OutfitDefinition okd)
        {
            invalidate_all_custom_car_appearance();

            if (this.m_outfit_texture != null)
            {
                GameObject.Destroy(this.m_outfit_texture);
            }
            this.m_outfit_texture = new Texture2D(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y, TextureFormat.RGB24, true, false);
            if (this.m_hat_texture != null)
            {
                GameObject.Destroy(this.m_hat_texture);
            }
            this.m_hat_texture = new Texture2D(CAPTURE_OUTFIT_DIM_X, CAPTURE_OUTFIT_DIM_Y, TextureFormat.RGB24, true, false);

            this.capture_target_into_texture(this.m_outfit_cam, this.m_outfit_texture);
            this.capture_target_into_texture(this.m_hat_cam, this.m_hat_texture);

            byte[] our_hash = TexCacheHelper.HashOutfitDefinition(okd);

            string outfit_cache_filename = get_outfit_cache_filename("outfit", our_hash, m_mode);
            string hat_cache_filename = get_outfit_cache_filename("hat", our_hash, m_mode);

			this.m_outfit_texture.Compress(highQuality: true);
			this.m_hat_texture.Compress(highQuality: true);

			if (outfit_cache_filename != null)
            {
                byte[] raw_texture_data = this.m_outfit_texture.GetRawTextureData();

                save_to_cache(outfit_cache_filename, raw_texture_data, m_mode);
            }

            if (hat_cache_filename != null)
            {
                byte[] raw_texture_data = this.m_hat_texture.GetRawTextureData();

                save_to_cache(hat_cache_filename, raw_texture_data, m_mode);
            }
        }
        #endregion

        #region Getters for manual selection and class details not currently supported in gameplay
        /// <summary>
        /// These getters read the selected car decal set, so SelectDesiredDecalSet must have found
        /// one.
        /// </summary>
        public int GetTotalCarDecalSlots()
        {
            return this.m_desired_car_decal_set.m_decals.Length;
        }

        public DecalSlotInfo GetCarDecalSlotInfo(int idx)
        {
            return this.m_desired_car_decal_set.m_decals[idx];
        }

        public float GetDefaultCarCameraXRot()
        {
            return this.m_desired_car_decal_set.m_rotater_value_x;
        }

        public CarCameraPositionInfo GetCarNumberCameraPos()
        {
            return this.m_desired_car_decal_set.m_number_cam_pos;
        }

        public CarCameraPositionInfo GetCarTireCameraPos()
        {
            return this.m_desired_car_decal_set.m_tire_cam_pos;
        }

        /// <summary>
        /// Switches off every panel in every panel set of the slot, so no arrangement from an
        /// earlier choice stays visible.
        /// </summary>
        private void turn_off_car_decals_for_location(int decal_location)
        {
            for (int j = 0; j < this.m_desired_car_decal_set.m_decals[decal_location].panel_infos.Length; j++)
            {
                for (int k = 0; k < this.m_desired_car_decal_set.m_decals[decal_location].panel_infos[j].panel_styles.Length; k++)
                {
                    this.m_desired_car_decal_set.m_decals[decal_location].panel_infos[j].panel_styles[k].panel.SetActive(false);
                }
            }
        }

        private void turn_off_outfit_decals_for_location(int decal_location)
        {
            for (int j = 0; j < this.m_desired_outfit_decal_set.m_decals[decal_location].panel_infos.Length; j++)
            {
                for (int k = 0; k < this.m_desired_outfit_decal_set.m_decals[decal_location].panel_infos[j].panel_styles.Length; k++)
                {
                    this.m_desired_outfit_decal_set.m_decals[decal_location].panel_infos[j].panel_styles[k].panel.SetActive(false);
                }
            }
        }

        private void turn_on_decals_associated_with_decal_style(DecalPanelStyle[] panels)
        {
            for (int j = 0; j < panels.Length; j++)
            {
                panels[j].panel.SetActive(true);
            }
        }

        /// <summary>
        /// Slots at or past the set's slot count are ignored. Otherwise all panels of the slot are
        /// switched off, the chosen panel set's panels are switched on, and the square and wide
        /// materials get the decal's style 0 and style 1 images. A null entry leaves all panels off
        /// and both materials invisible.
        /// </summary>
        public void SetOneCarDecal(int decal_idx, DecalPanelData decal_panel_data)
        {
            if (decal_idx >= this.m_desired_car_decal_set.m_decals.Length) { return; }

            this.turn_off_car_decals_for_location(decal_idx);

            if (decal_panel_data != null)
            {
                this.turn_on_decals_associated_with_decal_style(this.m_desired_car_decal_set.m_decals[decal_idx].panel_infos[decal_panel_data.panel_set].panel_styles);
            }

            SpriteFinderData sfd = (decal_panel_data == null) ? null : new SpriteFinderData(decal_panel_data.sfd_set, decal_panel_data.sfd_idx_in_set, 0);
            this.set_sprites_in_decal(this.m_desired_car_decal_set.m_decals[decal_idx].square_material, sfd, 0);
            this.set_sprites_in_decal(this.m_desired_car_decal_set.m_decals[decal_idx].wide_material, sfd, 1);
        }

        /// <summary>
        /// Same steps as SetOneCarDecal for an outfit slot, with rect_material taking the style 1
        /// image.
        /// </summary>
        public void SetOneOutfitDecal(int decal_idx, DecalPanelData decal_panel_data)
        {
            if (decal_idx >= this.m_desired_outfit_decal_set.m_decals.Length) { return; }

            this.turn_off_outfit_decals_for_location(decal_idx);

            if (decal_panel_data != null)
            {
                this.turn_on_decals_associated_with_decal_style(this.m_desired_outfit_decal_set.m_decals[decal_idx].panel_infos[decal_panel_data.panel_set].panel_styles);
            }

            SpriteFinderData sfd = (decal_panel_data == null) ? null : new SpriteFinderData(decal_panel_data.sfd_set, decal_panel_data.sfd_idx_in_set, 0);
            this.set_sprites_in_decal(this.m_desired_outfit_decal_set.m_decals[decal_idx].square_material, sfd, 0);
            this.set_sprites_in_decal(this.m_desired_outfit_decal_set.m_decals[decal_idx].rect_material, sfd, 1);
        }

        public CharacterCameraPositionInfo GetOutfitDecalCameraPos(int decal_idx)
        {
            // Null for slot numbers past the outfit decal set's slots.
            if (decal_idx < this.m_desired_outfit_decal_set.m_decals.Length)
            {
                return this.m_desired_outfit_decal_set.m_decals[decal_idx].cam_pos;
            }
            return null;
        }

        public CharacterCameraPositionInfo GetFullBodyCameraPos()
        {
            return this.m_desired_outfit_decal_set.full_body;
        }

        public CharacterCameraPositionInfo GetPresetSelectCameraPos()
        {
            return this.m_desired_outfit_decal_set.preset_select;
        }

        public int GetTotalOutfitDecalSlots()
        {
            return this.m_desired_outfit_decal_set.m_decals.Length;
        }

        public OutfitDecalSlotInfo GetOutfitDecalSlotInfo(int idx)
        {
            return this.m_desired_outfit_decal_set.m_decals[idx];
        }

        /// <summary>
        /// Finds the icon with the decal's set and index and the requested style, and writes its
        /// texture into the material slot through the current swapper. A missing reference, the set
        /// -1 marker, or no match writes the invisible texture instead. Without a current swapper
        /// nothing is written.
        /// </summary>
        private void set_sprites_in_decal(Material decal_mat, SpriteFinderData decal, int style)
        {
            Texture what_to_set_to = null;

            if ((decal != null) && (decal.set >= 0))
            {
                for (int j = 0; j < this.m_decal_icon_list.Count; j++)
                {
                    if ((this.m_decal_icon_list[j].sfd.idx_in_set == decal.idx_in_set) &&
                        (this.m_decal_icon_list[j].sfd.set == decal.set) &&
                        (this.m_decal_icon_list[j].sfd.style == style))
                    {
                        what_to_set_to = this.m_decal_icon_list[j].sprite.texture;
                        break;
                    }
                }
            }

            if (what_to_set_to != null)
            {
                if (this.m_desired_car_texture_swapper != null)
                {
                    this.m_desired_car_texture_swapper.SetTexture(decal_mat.name, what_to_set_to);
                }
            }
            else
            {
                if (this.m_desired_car_texture_swapper != null)
                {
                    this.m_desired_car_texture_swapper.SetTexture(decal_mat.name, this.m_invisible_texture.texture);
                }
            }
        }

        private void set_car_decals(PaintKitDefinition pkd)
        {
            List<DecalPanelData> decal_panel_data_list = pkd.decals;
            // Entry i of the definition goes to slot i, so extra entries past the set's slots are
            // ignored by SetOneCarDecal.
            for (int i = 0; i < decal_panel_data_list.Count; i++)
            {
                this.SetOneCarDecal(i, decal_panel_data_list[i]);
            }
        }

        private void set_outfit_decals(OutfitDefinition od)
        {
            DecalPanelData[] decal_panel_data_list = od.decals;
            for (int i = 0; i < decal_panel_data_list.Length; i++)
            {
                // Entries past the outfit decal set's slot count are skipped.
                if(i < this.m_desired_outfit_decal_set.m_decals.Length)
                    this.SetOneOutfitDecal(i, decal_panel_data_list[i]);
            }
        }

        private Sprite find_car_layer_detail_texture(PaintKitDefinition pkd, List<CAR_LAYER_DETAILS> car_layers, SpriteFinderData finder_data)
        {
            // Returns the layer's sprite when the definition's chassis and manufacturer and the
            // reference match an entry, otherwise null.
            int idx = this.FindLayerIdx(pkd, car_layers, finder_data);
            if (idx >= 0)
            {
                return car_layers[idx].Graphic;
            }
            return null;
        }

        /// <summary>
        /// A reference that matches no loaded pattern counts as forcing color. Its layer then gets
        /// no pattern texture, so the forced color is not drawn.
        /// </summary>
        private bool pattern_forces_color(PaintKitDefinition pkd, SpriteFinderData sfd)
        {
            int pattern_idx = this.FindPatternSpriteIdx(pkd, sfd);
            if (pattern_idx < 0) { return true; }

            return this.PatternForcesColor(pattern_idx);
        }

        /// <summary>
        /// Pushes a car definition's colors and patterns into the shader property blocks: stripe
        /// gradients and patterns on the square pinstriping mesh, base color and base pattern on
        /// the base pattern mesh, and the base color onto the number backing meshes. It also sets
        /// the pinstripe texture on the prelayer swapper.
        /// </summary>
        private void set_pinstriping(PaintKitDefinition pkd)
        {
            this.m_car_base_pattern_mesh.gameObject.SetActive(true);
            this.m_car_base_color.gameObject.SetActive(true);
            this.m_outfit_base_pattern_mesh.gameObject.SetActive(false);
            this.m_outfit_base_color.gameObject.SetActive(false);
            this.m_hat_base_pattern_mesh.gameObject.SetActive(false);
            this.m_hat_base_color.gameObject.SetActive(false);

            SpriteFinderData pinstripe = pkd.pinstripe;

            Color basestripe1color = pkd.pinstripe1_start.GetColorBasement();
            Color stripe1endcolor = pkd.pinstripe1_end.GetColorBasement();
            // A pattern that forces color is drawn in the stripe's own start color with alpha
            // scaled by intensity, for example 0.405 at intensity 3. Otherwise it uses the chosen
            // pattern color at full alpha.
            Color stripe1pattern = (this.pattern_forces_color(pkd, pkd.pinstripe1_pattern) ?
                (pkd.pinstripe1_start.GetColorBasement()) : (pkd.pinstripe1_pattern_color.GetColorBasement()));
            if (this.pattern_forces_color(pkd, pkd.pinstripe1_pattern))
            {
                stripe1pattern.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                         TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                         ((float)(pkd.pinstripe1_pattern_intensity) * 0.1f);
            }

            Color basestripe2color = pkd.pinstripe2_start.GetColorBasement();
            Color stripe2endcolor = pkd.pinstripe2_end.GetColorBasement();
            Color stripe2pattern = (this.pattern_forces_color(pkd, pkd.pinstripe2_pattern) ?
                (pkd.pinstripe2_start.GetColorBasement()) : (pkd.pinstripe2_pattern_color.GetColorBasement()));
            if (this.pattern_forces_color(pkd, pkd.pinstripe2_pattern))
            {
                stripe2pattern.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                         TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                         ((float)(pkd.pinstripe2_pattern_intensity) * 0.1f);
            }

            Color basestripe3color = pkd.pinstripe3_start.GetColorBasement();
            Color stripe3endcolor = pkd.pinstripe3_end.GetColorBasement();
            Color stripe3pattern = (this.pattern_forces_color(pkd, pkd.pinstripe3_pattern) ?
                (pkd.pinstripe3_start.GetColorBasement()) : (pkd.pinstripe3_pattern_color.GetColorBasement()));
            if (this.pattern_forces_color(pkd, pkd.pinstripe3_pattern))
            {
                stripe3pattern.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                         TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                         ((float)(pkd.pinstripe3_pattern_intensity) * 0.1f);
            }

            Color basecolor = pkd.base_color.GetColorBasement();
            Color base_pattern_color = (this.pattern_forces_color(pkd, pkd.base_pattern) ?
                (pkd.base_color.GetColorBasement()) : (pkd.base_pattern_color.GetColorBasement()));
            if (this.pattern_forces_color(pkd, pkd.base_pattern))
            {
                base_pattern_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                  TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                  ((float)(pkd.base_pattern_intensity) * 0.1f);
            }

            Sprite pin_stripe = this.find_car_layer_detail_texture(pkd, this.m_pinstripes, pinstripe);
            this.m_texture_swapper_prelayer.SetTexture(this.m_pinstriping.name, (pin_stripe != null) ? (pin_stripe.texture) : (this.m_invisible_texture.texture));

            bool is_two_color_stripe1 = false;
            bool is_two_color_stripe2 = false;
            bool is_two_color_stripe3 = false;
            // A stripe channel uses its end color only when the pinstripe layer has exactly 2
            // colors in that channel; with an unknown pinstripe all three stay single-color.
            int pin_stripe_idx = this.FindPinstripeSpriteIdx(pkd, pinstripe);
            if (pin_stripe_idx >= 0)
            {
                is_two_color_stripe1 = (this.GetCarColorLayersOfPinstripe(pin_stripe_idx, 0) == 2);
                is_two_color_stripe2 = (this.GetCarColorLayersOfPinstripe(pin_stripe_idx, 1) == 2);
                is_two_color_stripe3 = (this.GetCarColorLayersOfPinstripe(pin_stripe_idx, 2) == 2);
            }

            // Single-color channels get black as their gradient end.
            this.m_pinstriping_color_block.SetColor("_PaintColor1_GradientStart", basestripe1color);
            this.m_pinstriping_color_block.SetColor("_PaintColor1_GradientEnd", is_two_color_stripe1 ? stripe1endcolor : Color.black);
            this.m_pinstriping_color_block.SetColor("_PaintColor2_GradientStart", basestripe2color);
            this.m_pinstriping_color_block.SetColor("_PaintColor2_GradientEnd", is_two_color_stripe2 ? stripe2endcolor : Color.black);
            this.m_pinstriping_color_block.SetColor("_PaintColor3_GradientStart", basestripe3color);
            this.m_pinstriping_color_block.SetColor("_PaintColor3_GradientEnd", is_two_color_stripe3 ? stripe3endcolor : Color.black);

            Sprite pattern_base = this.find_car_layer_detail_texture(pkd, this.m_patterns, pkd.base_pattern);
            Sprite pattern_stripe1 = this.find_car_layer_detail_texture(pkd, this.m_patterns, pkd.pinstripe1_pattern);
            Sprite pattern_stripe2 = this.find_car_layer_detail_texture(pkd, this.m_patterns, pkd.pinstripe2_pattern);
            Sprite pattern_stripe3 = this.find_car_layer_detail_texture(pkd, this.m_patterns, pkd.pinstripe3_pattern);

            // Each stripe without a pattern sprite gets the invisible texture and white as its
            // pattern color.
            bool apply_pattern = (pattern_stripe1 != null);
            this.m_pinstriping_color_block.SetTexture("_Pattern1", apply_pattern ? pattern_stripe1.texture : this.m_invisible_texture.texture);
            this.m_pinstriping_color_block.SetColor("_Pattern1Color", apply_pattern ? stripe1pattern : Color.white);
            apply_pattern = (pattern_stripe2 != null);
            this.m_pinstriping_color_block.SetTexture("_Pattern2", apply_pattern ? pattern_stripe2.texture : this.m_invisible_texture.texture);
            this.m_pinstriping_color_block.SetColor("_Pattern2Color", apply_pattern ? stripe2pattern : Color.white);
            apply_pattern = (pattern_stripe3 != null);
            this.m_pinstriping_color_block.SetTexture("_Pattern3", apply_pattern ? pattern_stripe3.texture : this.m_invisible_texture.texture);
            this.m_pinstriping_color_block.SetColor("_Pattern3Color", apply_pattern ? stripe3pattern : Color.white);

            // The block holds every stripe value before it is applied, so the mesh gets one
            // consistent set.
            this.m_square_pinstriping_mesh.SetPropertyBlock(this.m_pinstriping_color_block);

            // The base layer reuses the pinstripe shader layout, with the base pattern sprite as
            // _MainTex and the base color as channel 1.
            this.m_car_base_pattern_color_block.SetTexture("_MainTex", this.m_base_pattern_pinstriping.texture);
            this.m_car_base_pattern_color_block.SetColor("_PaintColor1_GradientStart", basecolor);
            this.m_car_base_pattern_color_block.SetColor("_PaintColor1_GradientEnd", Color.black);
            apply_pattern = (pattern_base != null);
            this.m_car_base_pattern_color_block.SetTexture("_Pattern1", apply_pattern ? pattern_base.texture : this.m_invisible_texture.texture);
            this.m_car_base_pattern_color_block.SetColor("_Pattern1Color", apply_pattern ? base_pattern_color : Color.white);

            this.m_car_base_pattern_mesh.SetPropertyBlock(this.m_car_base_pattern_color_block);

            // The number backing meshes outside the model take the car's base color.
            this.m_car_number_color_block.SetColor("_Color", basecolor);

            for (int j = 0; j < this.m_non_model_car_number_color_meshes.Length; j++)
            {
                this.m_non_model_car_number_color_meshes[j].SetPropertyBlock(this.m_car_number_color_block);
            }
        }

        /// <summary>
        /// Pushes an outfit definition into the outfit and hat meshes. The outfit section fills the
        /// shared pinstriping block and applies it to the outfit mesh, then the hat section
        /// overwrites the same block and applies it to the hat mesh. Nothing is written while the
        /// pinstriping block doesn't exist yet.
        /// </summary>
        private void set_pinstriping(OutfitDefinition pkd)
        {
            this.m_car_base_pattern_mesh.gameObject.SetActive(false);
            this.m_car_base_color.gameObject.SetActive(false);
            this.m_outfit_base_pattern_mesh.gameObject.SetActive(true);
            this.m_outfit_base_color.gameObject.SetActive(true);
            this.m_hat_base_pattern_mesh.gameObject.SetActive(true);
            this.m_hat_base_color.gameObject.SetActive(true);

            // The blocks only exist after EnablePaintKit outside DecalsOnly mode.
            if (this.m_pinstriping_color_block != null)
            {
                #region Outfit
                Color basecolor = pkd.base_color.GetColorBasement();
                Color basestripe1color = pkd.pinstripe1_start.GetColorBasement();
                Color basestripe2color = pkd.pinstripe2_start.GetColorBasement();
                Color basestripe3color = pkd.pinstripe3_start.GetColorBasement();

                int pattern_idx_in_set = this.FindOutfitLayerDetailIdx(pkd.base_pattern);
                // Unlike the car path, a pattern that isn't found does not force color here,
                // because the outfit check returns false for -1.
                Color base_pattern_color = this.OutfitPatternForcesColor(pattern_idx_in_set) ? basecolor : pkd.base_pattern_color.GetColorBasement();
                if (this.OutfitPatternForcesColor(pattern_idx_in_set))
                {
                    base_pattern_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                            TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                            ((float)(pkd.base_pattern_intensity) * 0.1f);
                }

                this.m_outfit_base_color_block.SetColor("_Color", basecolor);
                this.m_outfit_base_color.SetPropertyBlock(this.m_outfit_base_color_block);

                int pattern1_idx_in_set = this.FindOutfitLayerDetailIdx(pkd.pinstripe1_pattern);
                int pattern2_idx_in_set = this.FindOutfitLayerDetailIdx(pkd.pinstripe2_pattern);
                int pattern3_idx_in_set = this.FindOutfitLayerDetailIdx(pkd.pinstripe3_pattern);
                Color stripe1_color = this.OutfitPatternForcesColor(pattern1_idx_in_set) ? basestripe1color : pkd.pinstripe_fill1.GetColorBasement();
                Color stripe2_color = this.OutfitPatternForcesColor(pattern2_idx_in_set) ? basestripe2color : pkd.pinstripe_fill2.GetColorBasement();
                Color stripe3_color = this.OutfitPatternForcesColor(pattern3_idx_in_set) ? basestripe3color : pkd.pinstripe_fill3.GetColorBasement();
                if (this.OutfitPatternForcesColor(pattern1_idx_in_set))
                {
                    stripe1_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                       TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                       ((float)(pkd.pinstripe_pattern_intensity1) * 0.1f);
                }
                if (this.OutfitPatternForcesColor(pattern2_idx_in_set))
                {
                    stripe2_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                       TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                       ((float)(pkd.pinstripe_pattern_intensity2) * 0.1f);
                }
                if (this.OutfitPatternForcesColor(pattern3_idx_in_set))
                {
                    stripe3_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                       TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                       ((float)(pkd.pinstripe_pattern_intensity3) * 0.1f);
                }

                // Outfit stripes are always single-color; the black gradient ends written here
                // stay in the block for the hat section too.
                m_pinstriping_color_block.SetColor("_PaintColor1_GradientStart", basestripe1color);
                m_pinstriping_color_block.SetColor("_PaintColor1_GradientEnd",
                                                   Color.black);

                m_pinstriping_color_block.SetColor("_PaintColor2_GradientStart", basestripe2color);
                m_pinstriping_color_block.SetColor("_PaintColor2_GradientEnd",
                                                   Color.black);

                m_pinstriping_color_block.SetColor("_PaintColor3_GradientStart", basestripe3color);
                m_pinstriping_color_block.SetColor("_PaintColor3_GradientEnd",
                                                   Color.black);

                Sprite pattern_base = this.find_outfit_layer_detail_texture(pkd.base_pattern);
                Sprite pattern_stripe1 = this.find_outfit_layer_detail_texture(pkd.pinstripe1_pattern);
                Sprite pattern_stripe2 = this.find_outfit_layer_detail_texture(pkd.pinstripe2_pattern);
                Sprite pattern_stripe3 = this.find_outfit_layer_detail_texture(pkd.pinstripe3_pattern);

                this.m_outfit_base_pattern_color_block.SetTexture("_MainTex", this.m_base_pattern_pinstriping.texture);
                this.m_outfit_base_pattern_color_block.SetColor("_PaintColor1_GradientStart", basecolor);
                this.m_outfit_base_pattern_color_block.SetColor("_PaintColor1_GradientEnd", Color.black);
                bool apply_pattern = (pattern_base != null);
                this.m_outfit_base_pattern_color_block.SetTexture("_Pattern1", apply_pattern ? pattern_base.texture : this.m_invisible_texture.texture);
                this.m_outfit_base_pattern_color_block.SetColor("_Pattern1Color", apply_pattern ? base_pattern_color : Color.white);
                this.m_outfit_base_pattern_mesh.SetPropertyBlock(this.m_outfit_base_pattern_color_block);

                apply_pattern = (pattern_stripe1 != null);
                this.m_pinstriping_color_block.SetTexture("_Pattern1", apply_pattern ? pattern_stripe1.texture : this.m_invisible_texture.texture);
                this.m_pinstriping_color_block.SetColor("_Pattern1Color", apply_pattern ? stripe1_color : Color.white);
                apply_pattern = (pattern_stripe2 != null);
                this.m_pinstriping_color_block.SetTexture("_Pattern2", apply_pattern ? pattern_stripe2.texture : this.m_invisible_texture.texture);
                this.m_pinstriping_color_block.SetColor("_Pattern2Color", apply_pattern ? stripe2_color : Color.white);
                apply_pattern = (pattern_stripe3 != null);
                this.m_pinstriping_color_block.SetTexture("_Pattern3", apply_pattern ? pattern_stripe3.texture : this.m_invisible_texture.texture);
                this.m_pinstriping_color_block.SetColor("_Pattern3Color", apply_pattern ? stripe3_color : Color.white);

                // Pinstripe and overlay textures come from the outfit textures scene, using the
                // outfit's pinstripe indices into its sprite arrays.
                this.m_texture_swapper_prelayer.SetTexture(this.m_pinstriping.name,
                                                       this.m_outfit_textures_script.outfit_pinstripe_sprite[pkd.outfit_pinstripe_idx].image.texture);
                this.m_texture_swapper_postlayer.SetTexture(this.m_logos_and_detail_lines_mat.name,
                                                       this.m_outfit_textures_script.outfit_overlay_sprite.texture);
                this.m_texture_swapper_prelayer.SetTexture(this.m_hat_pinstriping.name,
                                                       this.m_outfit_textures_script.hat_pinstripe_sprite[pkd.outfit_hat_pinstripe_idx].image.texture);
                this.m_texture_swapper_postlayer.SetTexture(this.m_hat_overlay.name,
                                                       this.m_outfit_textures_script.hat_overlay_sprite.texture);

                // pkd.decals must have at least as many entries as the outfit decal set has slots.
                for (int i = 0; i < this.m_desired_outfit_decal_set.m_decals.Length; i++)
                {
                    SpriteFinderData decal = (pkd.decals[i] == null) ? null : new SpriteFinderData(pkd.decals[i].sfd_set, pkd.decals[i].sfd_idx_in_set, 0);
                    this.set_sprites_in_decal(this.m_desired_outfit_decal_set.m_decals[i].square_material, decal, 0);
                    this.set_sprites_in_decal(this.m_desired_outfit_decal_set.m_decals[i].rect_material, decal, 1);
                }

                // Applied before the hat section overwrites the shared block, so the outfit mesh
                // keeps the outfit's values.
                this.m_outfit_pinstriping_mesh.SetPropertyBlock(this.m_pinstriping_color_block);
                #endregion
                #region Hat
                basecolor = pkd.hat_base_color.GetColorBasement();
                basestripe1color = pkd.hat_pinstripe1_start.GetColorBasement();
                basestripe2color = pkd.hat_pinstripe2_start.GetColorBasement();
                basestripe3color = pkd.hat_pinstripe3_start.GetColorBasement();

                pattern_idx_in_set = this.FindHatLayerDetailIdx(pkd.hat_base_pattern);
                base_pattern_color = this.HatPatternForcesColor(pattern_idx_in_set) ? basecolor : pkd.hat_base_pattern_color.GetColorBasement();
                if (this.HatPatternForcesColor(pattern_idx_in_set))
                {
                    base_pattern_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                            TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                            ((float)(pkd.hat_base_pattern_intensity) * 0.1f);
                }

                this.m_hat_base_color_block.SetColor("_Color", basecolor);
                this.m_hat_base_color.SetPropertyBlock(this.m_hat_base_color_block);

                // Only the gradient starts change; the ends are still black from the outfit
                // section.
                this.m_pinstriping_color_block.SetColor("_PaintColor1_GradientStart", basestripe1color);
                this.m_pinstriping_color_block.SetColor("_PaintColor2_GradientStart", basestripe2color);
                this.m_pinstriping_color_block.SetColor("_PaintColor3_GradientStart", basestripe3color);

                pattern_base = this.find_hat_layer_detail_texture(pkd.hat_base_pattern);
                pattern_stripe1 = this.find_hat_layer_detail_texture(pkd.hat_pinstripe1_pattern);
                pattern_stripe2 = this.find_hat_layer_detail_texture(pkd.hat_pinstripe2_pattern);
                pattern_stripe3 = this.find_hat_layer_detail_texture(pkd.hat_pinstripe3_pattern);

                this.m_hat_base_pattern_color_block.SetTexture("_MainTex", this.m_base_pattern_pinstriping.texture);
                this.m_hat_base_pattern_color_block.SetColor("_PaintColor1_GradientStart", basecolor);
                this.m_hat_base_pattern_color_block.SetColor("_PaintColor1_GradientEnd", Color.black);
                apply_pattern = (pattern_base != null);
                this.m_hat_base_pattern_color_block.SetTexture("_Pattern1", apply_pattern ? pattern_base.texture : this.m_invisible_texture.texture);
                this.m_hat_base_pattern_color_block.SetColor("_Pattern1Color", apply_pattern ? base_pattern_color : Color.white);
                this.m_hat_base_pattern_mesh.SetPropertyBlock(this.m_hat_base_pattern_color_block);

                pattern1_idx_in_set = this.FindHatLayerDetailIdx(pkd.hat_pinstripe1_pattern);
                pattern2_idx_in_set = this.FindHatLayerDetailIdx(pkd.hat_pinstripe2_pattern);
                pattern3_idx_in_set = this.FindHatLayerDetailIdx(pkd.hat_pinstripe3_pattern);
                stripe1_color = this.HatPatternForcesColor(pattern1_idx_in_set) ? basestripe1color : pkd.hat_fill1.GetColorBasement();
                stripe2_color = this.HatPatternForcesColor(pattern2_idx_in_set) ? basestripe2color : pkd.hat_fill2.GetColorBasement();
                stripe3_color = this.HatPatternForcesColor(pattern3_idx_in_set) ? basestripe3color : pkd.hat_fill3.GetColorBasement();
                if (this.HatPatternForcesColor(pattern1_idx_in_set))
                {
                    stripe1_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                       TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                       ((float)(pkd.hat_pattern_intensity1) * 0.1f);
                }
                if (this.HatPatternForcesColor(pattern2_idx_in_set))
                {
                    stripe2_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                       TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                       ((float)(pkd.hat_pattern_intensity2) * 0.1f);
                }
                if (this.HatPatternForcesColor(pattern3_idx_in_set))
                {
                    stripe3_color.a *= TextureBuilder.PATTERN_BASE_INTENSITY +
                                       TextureBuilder.PATTERN_VARIABLE_INTENSITY *
                                       ((float)(pkd.hat_pattern_intensity3) * 0.1f);
                }

                apply_pattern = (pattern_stripe1 != null);
                this.m_pinstriping_color_block.SetTexture("_Pattern1", apply_pattern ? pattern_stripe1.texture : this.m_invisible_texture.texture);
                this.m_pinstriping_color_block.SetColor("_Pattern1Color", apply_pattern ? stripe1_color : Color.white);
                apply_pattern = (pattern_stripe2 != null);
                this.m_pinstriping_color_block.SetTexture("_Pattern2", apply_pattern ? pattern_stripe2.texture : this.m_invisible_texture.texture);
                this.m_pinstriping_color_block.SetColor("_Pattern2Color", apply_pattern ? stripe2_color : Color.white);
                apply_pattern = (pattern_stripe3 != null);
                this.m_pinstriping_color_block.SetTexture("_Pattern3", apply_pattern ? pattern_stripe3.texture : this.m_invisible_texture.texture);
                this.m_pinstriping_color_block.SetColor("_Pattern3Color", apply_pattern ? stripe3_color : Color.white);

                // The hat mesh gets the block after all hat values are written.
                this.m_hat_pinstriping_mesh.SetPropertyBlock(this.m_pinstriping_color_block);
                #endregion
            }
        }

        /// <summary>
        /// Layers 0, 1 and 2 map to the red, green and blue color counts of the hat pinstripe
        /// sprite; out-of-range input gives 0.
        /// </summary>
        public int GetHatColorLayersOfPinstripe(int pinstripe_we_want, int layer)
        {
            if ((pinstripe_we_want < 0) || (pinstripe_we_want >= this.m_outfit_textures_script.hat_pinstripe_sprite.Length))
            {
                return 0;
            }

            if (layer == 0)
            {
                return (int)this.m_outfit_textures_script.hat_pinstripe_sprite[pinstripe_we_want].red;
            }
            else if (layer == 1)
            {
                return (int)this.m_outfit_textures_script.hat_pinstripe_sprite[pinstripe_we_want].green;
            }
            else if (layer == 2)
            {
                return (int)this.m_outfit_textures_script.hat_pinstripe_sprite[pinstripe_we_want].blue;
            }
            return 0;
        }

        /// <summary>
        /// Same mapping for outfit pinstripe sprites.
        /// </summary>
        public int GetOutfitColorLayersOfPinstripe(int pinstripe_we_want, int layer)
        {
            if ((pinstripe_we_want < 0) || (pinstripe_we_want >= this.m_outfit_textures_script.outfit_pinstripe_sprite.Length))
            {
                return 0;
            }

            if (layer == 0)
            {
                return (int)this.m_outfit_textures_script.outfit_pinstripe_sprite[pinstripe_we_want].red;
            }
            else if (layer == 1)
            {
                return (int)this.m_outfit_textures_script.outfit_pinstripe_sprite[pinstripe_we_want].green;
            }
            else if (layer == 2)
            {
                return (int)this.m_outfit_textures_script.outfit_pinstripe_sprite[pinstripe_we_want].blue;
            }
            return 0;
        }

        public bool HatPatternForcesColor(int index)
        {
            // A negative index, which means no pattern was found, never forces color.
            if (index < 0) { return false; }

            return this.m_outfit_textures_script.hat_pattern_sprite[index].force_color;
        }

        public bool OutfitPatternForcesColor(int index)
        {
            if (index < 0) { return false; }

            return this.m_outfit_textures_script.outfit_pattern_sprite[index].force_color;
        }

        /// <summary>
        /// Switches each text object on and gives it the font, material, current number property
        /// block and text.
        /// </summary>
        private void set_text_numbers(string number_string, TMP_FontAsset font, Material font_material, TextMeshPro[] tmpro_texts)
        {
            for (int i = 0; i < tmpro_texts.Length; i++)
            {
                tmpro_texts[i].gameObject.SetActive(true);
                tmpro_texts[i].font = font;
                tmpro_texts[i].fontSharedMaterial = font_material;

                tmpro_texts[i].GetComponent<MeshRenderer>().SetPropertyBlock(this.m_car_number_property_block);

                tmpro_texts[i].text = number_string;
            }
        }
        #endregion
        #region Render Texture Resolutions for Paintjobs and Number
        /// <summary>
        /// The halving makes 256x128; LoadCachedPaintKitTexture uses this size to read cached
        /// number bytes that were captured from a target of the same size.
        /// </summary>
        private static Vector2Int get_car_number_res()
        {
            const int width = 512;
            const int height = 256;
            return new Vector2Int(width / 2, height / 2);
        }

        /// <summary>
        /// Multiplayer uses the chassis's multiplayer resolution and every other mode the
        /// singleplayer live resolution.
        /// </summary>
        private static Vector2Int get_paintjob_live_resolution(ChassisId chassis,PaintkitMode mode) {

            MiscChassisData mcd = ChassisManager.GetChassisInfo(chassis).GetMiscData();

            if (mode == PaintkitMode.Multiplayer)
            {
                return mcd.GetMultiplayerPaintjobResolution();
            }
            else
            {
                return mcd.GetSingleplayerLivePaintjobResolution();
            }
        }

        /// <summary>
        /// Multiplayer captures at the multiplayer resolution, the same as its live one; other
        /// modes use the singleplayer capture resolution.
        /// </summary>
        private static Vector2Int get_paintjob_capture_resolution(ChassisId chassis, PaintkitMode mode)
        {
            MiscChassisData mcd = ChassisManager.GetChassisInfo(chassis).GetMiscData();

            if (mode == PaintkitMode.Multiplayer)
            {
                return mcd.GetMultiplayerPaintjobResolution();
            }
            else
            {
                return mcd.GetSingleplayerCapturePaintjobResolution();
            }
        }

        /// <summary>
        /// Builds a 2D ARGB32 sRGB render texture with no depth buffer, a single MSAA sample,
        /// automatically generated mips and repeat wrapping, created immediately.
        /// </summary>
        private static RenderTexture create_paintkit_rt(Vector2Int resolution) {

            RenderTextureDescriptor rtd = new RenderTextureDescriptor();
            rtd.dimension = TextureDimension.Tex2D;
            rtd.width = resolution.x;
            rtd.height = resolution.y;
            rtd.depthBufferBits = 0;
            rtd.volumeDepth = 1;
            rtd.msaaSamples = 1;
            rtd.colorFormat = RenderTextureFormat.ARGB32;
            rtd.sRGB = true;
            rtd.useMipMap = true;
            rtd.autoGenerateMips = true;

            RenderTexture rt = new RenderTexture(rtd);
            rt.wrapMode = TextureWrapMode.Repeat;
            rt.Create();

            return rt;
        }
        #endregion

        #region Car cache file name and car number methods

        /// <summary>
        /// Public form of the capture resolution for a definition's chassis.
        /// </summary>
        public static Vector2Int GetPaintjobResolution(PaintKitDefinition pkdef, PaintkitMode mode)
        {
            return get_paintjob_capture_resolution(pkdef.chassis, mode);
        }

        /// <summary>
        /// Same size as the car number camera target, 256x128.
        /// </summary>
        public static Vector2Int GetCarNumberResolution()
        {
            return get_car_number_res();
        }
        #endregion
        #region Cache management
        private static string get_cache_filename(string subdir, string name, byte[] our_hash, PaintkitMode mode)
        {
            // TexCacheHelper combines subfolder, name, hash and mode. The paint job, number and
            // outfit files differ only in subfolder and name.
            return TexCacheHelper.GetCacheFilename(subdir, name, our_hash, mode);
        }

        private static string get_paintjobs_cache_filename(byte[] our_hash, PaintkitMode mode)
        {
            return get_cache_filename("paintjobs", "paint", our_hash, mode);
        }

        private static string get_carnumber_cache_filename(byte[] our_hash, PaintkitMode mode)
        {
            return get_cache_filename("carnumber", "carnumber", our_hash, mode);
        }

        private static string get_outfit_cache_filename(string type, byte[] our_hash, PaintkitMode mode)
        {
            return get_cache_filename("outfits", type, our_hash, mode);
        }

        private static LocalStorageType get_cache_storage_type(PaintkitMode mode)
        {
            // Multiplayer textures go to temporary storage, and every other mode to persistent
            // storage.
            return (mode == PaintkitMode.Multiplayer) ? (LocalStorageType.TEMP) : (LocalStorageType.PERSISTENT);
        }

        private static void save_to_cache(string filename, byte[] data_to_save, PaintkitMode mode)
        {
            // The storage type follows the mode, so a file saved in one mode is only found when
            // loading in a mode with the same storage type.
            LocalStorageHelper.SaveToCache(filename, data_to_save, get_cache_storage_type(mode));
        }

        private static bool does_file_exist_in_cache(string filename, PaintkitMode mode)
        {
            return LocalStorageHelper.DoesFileExistInCache(filename, get_cache_storage_type(mode));
        }

        private static byte[] load_file_from_cache(string filename, PaintkitMode mode)
        {
            return LocalStorageHelper.ReadFromCache(filename, get_cache_storage_type(mode));
        }
        #endregion
    }
}
