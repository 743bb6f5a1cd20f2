/*
 * Field IDs and on-screen labels for the character creator's entries: name fields, preset, outfit
 * layers, decals and hat layers. Each outfit or hat color slot has a color, pattern, fill and
 * intensity entry, and each entry has an _ID and a _LABEL. Labels starting with two spaces are the
 * sub-rows under a color. Many labels repeat, such as "  Pattern", so only the IDs tell entries
 * apart.
 */
namespace DORNEMEX.UI.Screens.Common_CharacterCreator
{
    internal class CC_Constants
    {
        public const string FIRST_NAME_ENTRY_ID = "FirstName";
        public const string FIRST_NAME_ENTRY_LABEL = "First Name";
        public const string LAST_NAME_ENTRY_ID = "LastName";
        public const string LAST_NAME_ENTRY_LABEL = "Last Name";
        /// <summary>
        /// The ID and the label have the same text here, but they are separate constants and can
        /// change separately.
        /// </summary>
        public const string PRESET_ID = "Preset";
        public const string PRESET_LABEL = "Preset";
        public const string OUTFIT_STYLE_ID = "Outfit Style";
        public const string OUTFIT_STYLE_LABEL = "Style";
        /// <summary>
        /// Outfit and hat slots share labels such as "Base", but their IDs differ.
        /// </summary>
        public const string OUTFIT_BASE_ID = "Outfit Base Color";
        public const string OUTFIT_BASE_LABEL = "Base";
        public const string OUTFIT_BASE_PATTERN_ID = "Base Pattern";
        public const string OUTFIT_BASE_PATTERN_LABEL = "  Pattern";
        public const string OUTFIT_BASE_FILL_ID = "Base Fill";
        public const string OUTFIT_BASE_FILL_LABEL = "  Fill";
        /// <summary>
        /// The spacing in the intensity IDs does not follow the color IDs ("Pattern1" against
        /// "Color 1"). Copy IDs exactly rather than building them from a pattern.
        /// </summary>
        public const string OUTFIT_BASE_PATTERN_INTENSITY_ID = "Base Pattern Intensity";
        public const string OUTFIT_BASE_PATTERN_INTENSITY_LABEL = "  Intensity";
        public const string OUTFIT_COLOR1_ID = "Outfit Color 1";
        public const string OUTFIT_COLOR1_LABEL = "Primary";
        public const string OUTFIT_PATTERN1_ID = "Outfit Pattern 1";
        public const string OUTFIT_PATTERN1_LABEL = "  Pattern";
        public const string OUTFIT_FILL1_ID = "Outfit Fill 1";
        public const string OUTFIT_FILL1_LABEL = "  Fill";
        public const string OUTFIT_PATTERN1_INTENSITY_ID = "Outfit Pattern1 Intensity";
        public const string OUTFIT_PATTERN1_INTENSITY_LABEL = "  Intensity";
        public const string OUTFIT_COLOR2_ID = "Outfit Color 2";
        public const string OUTFIT_COLOR2_LABEL = "Secondary";
        public const string OUTFIT_PATTERN2_ID = "Outfit Pattern 2";
        public const string OUTFIT_PATTERN2_LABEL = "  Pattern";
        public const string OUTFIT_FILL2_ID = "Outfit Fill 2";
        public const string OUTFIT_FILL2_LABEL = "  Fill";
        public const string OUTFIT_PATTERN2_INTENSITY_ID = "Outfit Pattern2 Intensity";
        public const string OUTFIT_PATTERN2_INTENSITY_LABEL = "  Intensity";
        public const string OUTFIT_COLOR3_ID = "Outfit Color 3";
        public const string OUTFIT_COLOR3_LABEL = "Accent";
        public const string OUTFIT_PATTERN3_ID = "Outfit Pattern 3";
        public const string OUTFIT_PATTERN3_LABEL = "  Pattern";
        public const string OUTFIT_FILL3_ID = "Outfit Fill 3";
        public const string OUTFIT_FILL3_LABEL = "  Fill";
        public const string OUTFIT_PATTERN3_INTENSITY_ID = "Outfit Pattern3 Intensity";
        public const string OUTFIT_PATTERN3_INTENSITY_LABEL = "  Intensity";
        /// <summary>
        /// Nine decal IDs, "Decal 1" to "Decal 9", so index 0 is "Decal 1". They have no matching
        /// labels, and unlike the other IDs this is a static array, not a const.
        /// </summary>
        public static string[] DECAL_IDS = { "Decal 1", "Decal 2", "Decal 3", "Decal 4", "Decal 5", "Decal 6", "Decal 7", "Decal 8", "Decal 9" };
        public const string HAT_PINSTRIPE_ID = "Hat Pinstripe";
        public const string HAT_PINSTRIPE_LABEL = "Style";
        /// <summary>
        /// The hat base IDs start with "Helmet" while the other hat IDs start with "Hat".
        /// </summary>
        public const string HAT_BASE_ID = "Helmet Base Color";
        public const string HAT_BASE_LABEL = "Base";
        public const string HAT_BASE_PATTERN_ID = "Helmet Base Pattern";
        public const string HAT_BASE_PATTERN_LABEL = "  Pattern";
        public const string HAT_BASE_FILL_ID = "Helmet Base Fill";
        public const string HAT_BASE_FILL_LABEL = "  Fill";
        /// <summary>
        /// This base intensity ID starts with "Hat", unlike the other three base IDs above it.
        /// </summary>
        public const string HAT_BASE_PATTERN_INTENSITY_ID = "Hat Base Pattern Intensity";
        public const string HAT_BASE_PATTERN_INTENSITY_LABEL = "  Intensity";
        public const string HAT_COLOR1_ID = "Hat Color 1";
        public const string HAT_COLOR1_LABEL = "Primary Color";
        public const string HAT_PATTERN1_ID = "Hat Pattern 1";
        public const string HAT_PATTERN1_LABEL = "  Pattern";
        public const string HAT_FILL1_ID = "Hat Fill 1";
        public const string HAT_FILL1_LABEL = "  Fill";
        public const string HAT_PATTERN1_INTENSITY_ID = "Hat Pattern1 Intensity";
        public const string HAT_PATTERN1_INTENSITY_LABEL = "  Intensity";
        public const string HAT_COLOR2_ID = "Hat Color 2";
        public const string HAT_COLOR2_LABEL = "Secondary Color";
        public const string HAT_PATTERN2_ID = "Hat Pattern 2";
        public const string HAT_PATTERN2_LABEL = "  Pattern";
        public const string HAT_FILL2_ID = "Hat Fill 2";
        public const string HAT_FILL2_LABEL = "  Fill";
        public const string HAT_PATTERN2_INTENSITY_ID = "Hat Pattern2 Intensity";
        public const string HAT_PATTERN2_INTENSITY_LABEL = "  Intensity";
        public const string HAT_COLOR3_ID = "Hat Color 3";
        public const string HAT_COLOR3_LABEL = "Accent Color";
        public const string HAT_PATTERN3_ID = "Hat Pattern 3";
        public const string HAT_PATTERN3_LABEL = "  Pattern";
        public const string HAT_FILL3_ID = "Hat Fill 3";
        public const string HAT_FILL3_LABEL = "  Fill";
        public const string HAT_PATTERN3_INTENSITY_ID = "Hat Pattern3 Intensity";
        public const string HAT_PATTERN3_INTENSITY_LABEL = "  Intensity";
    }
}
