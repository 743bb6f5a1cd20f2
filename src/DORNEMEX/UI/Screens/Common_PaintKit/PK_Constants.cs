/*
 * Defines the string constants of the paint kit screen, mostly in pairs: an _ID string for a
 * customization row and a matching _TITLE string for its label. Stripe and pattern sub-row titles
 * are built from the SPACING_OF_PINSTRIPE_SUB_TITLE prefix, so their labels line up in one column,
 * and section names, a spacer id and the decal ids sit alongside them. Because the titles
 * concatenate only constants, they are themselves compile-time constants.
 */
namespace DORNEMEX.UI.Screens.Common_PaintKit
{
    public class PK_Constants
    {
        /// <summary>
        /// The series row has two label forms; the shorter one drops the manufacturer part and the
        /// longer one matches the id text.
        /// </summary>
        public const string SERIES_AND_MAKE_ID = "Series / Manufacturer";
        public const string SERIES_AND_MAKE_WITH_MAKE_LABEL = "Series / Manufacturer";
        public const string SERIES_AND_MAKE_WITHOUT_MAKE_LABEL = "Series";
        public const string CAR_NUMBER_ID = "Number";
        public const string CAR_NUMBER_TITLE = "Number";
        public const string CAR_NUMBER_FONT_ID = "Number Font";
        public const string CAR_NUMBER_FONT_TITLE = "Font";
        public const string CAR_NUMBER_SHEAR_ID = "Number Style";
        public const string CAR_NUMBER_SHEAR_TITLE = "Style";
        public const string CAR_NUMBER_PANEL_SET_ID = "Number Layout";
        public const string CAR_NUMBER_PANEL_SET_TITLE = "Layout";
        public const string CAR_NUMBER_FILL_COLOR_ID = "Number Fill";
        public const string CAR_NUMBER_FILL_COLOR_TITLE = "Fill";
        public const string CAR_NUMBER_ACCENT_COLOR_ID = "Number Accent";
        public const string CAR_NUMBER_ACCENT_COLOR_TITLE = "Accent";
        public const string CAR_NUMBER_OUTLINE_COLOR_ID = "Number Outline";
        public const string CAR_NUMBER_OUTLINE_COLOR_TITLE = "Outline";
        public const string CAR_NUMBER_PATTERN_ID = "Fill Pattern";
        public const string CAR_NUMBER_PATTERN_TITLE = "Pattern";

        /// <summary>
        /// TextMesh Pro rich-text tag that starts the following text at 25% of the line width;
        /// every stripe sub-row title is built from it, so changing it moves all of them.
        /// </summary>
        public const string SPACING_OF_PINSTRIPE_SUB_TITLE = "<pos=25%>";

        public const string PINSTRIPE_ID = "Paint Scheme";
        public const string PINSTRIPE_TITLE = "Style";
        public const string PINSTRIPE_1_START_COLOR_ID = "Stripe 1 Start";
        /// <summary>
        /// The stripe number sits before the tag and the label after it, so "1)" is at the line
        /// start with "Color" at 25%; the later titles for the same stripe carry no number, so
        /// their labels line up under it.
        /// </summary>
        public const string PINSTRIPE_1_START_COLOR_TITLE = "1)" + SPACING_OF_PINSTRIPE_SUB_TITLE + "Color";
        public const string PINSTRIPE_1_END_COLOR_ID = "Stripe 1 End";
        public const string PINSTRIPE_1_END_COLOR_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "End Color";
        public const string PINSTRIPE_1_PATTERN_ID = "Stripe 1 Pattern";
        public const string PINSTRIPE_1_PATTERN_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Pattern";
        public const string PINSTRIPE_1_PATTERN_COLOR_ID = "Stripe 1 Pattern Color";
        public const string PINSTRIPE_1_PATTERN_COLOR_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Fill";
        public const string PINSTRIPE_1_PATTERN_INTENSITY_ID = "Stripe 1 Pattern Intensity";
        public const string PINSTRIPE_1_PATTERN_INTENSITY_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Intensity";

        public const string PINSTRIPE_2_START_COLOR_ID = "Stripe 2 Start";
        public const string PINSTRIPE_2_START_COLOR_TITLE = "2)" + SPACING_OF_PINSTRIPE_SUB_TITLE + "Color";
        public const string PINSTRIPE_2_END_COLOR_ID = "Stripe 2 End";
        public const string PINSTRIPE_2_END_COLOR_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "End Color";
        public const string PINSTRIPE_2_PATTERN_ID = "Stripe 2 Pattern";
        public const string PINSTRIPE_2_PATTERN_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Pattern";
        public const string PINSTRIPE_2_PATTERN_COLOR_ID = "Stripe 2 Pattern Color";
        public const string PINSTRIPE_2_PATTERN_COLOR_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Fill";
        public const string PINSTRIPE_2_PATTERN_INTENSITY_ID = "Stripe 2 Pattern Intensity";
        public const string PINSTRIPE_2_PATTERN_INTENSITY_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Intensity";

        public const string PINSTRIPE_3_START_COLOR_ID = "Stripe 3 Start";
        public const string PINSTRIPE_3_START_COLOR_TITLE = "3)" + SPACING_OF_PINSTRIPE_SUB_TITLE + "Color";
        public const string PINSTRIPE_3_END_COLOR_ID = "Stripe 3 End";
        public const string PINSTRIPE_3_END_COLOR_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "End Color";
        public const string PINSTRIPE_3_PATTERN_ID = "Stripe 3 Pattern";
        public const string PINSTRIPE_3_PATTERN_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Pattern";
        public const string PINSTRIPE_3_PATTERN_COLOR_ID = "Stripe 3 Pattern Color";
        public const string PINSTRIPE_3_PATTERN_COLOR_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Fill";
        public const string PINSTRIPE_3_PATTERN_INTENSITY_ID = "Stripe 3 Pattern Intensity";
        public const string PINSTRIPE_3_PATTERN_INTENSITY_TITLE = SPACING_OF_PINSTRIPE_SUB_TITLE + "Intensity";

        public const string BASE_COLOR_ID = "Base Paint Color";
        public const string BASE_COLOR_TITLE = "Color";
        public const string BASE_PATTERN_ID = "Base Pattern";
        public const string BASE_PATTERN_TITLE = "Pattern";
        public const string BASE_PATTERN_COLOR_ID = "Base Pattern Color";
        public const string BASE_PATTERN_COLOR_TITLE = "Fill";
        public const string BASE_PATTERN_INTENSITY_ID = "Base Pattern Intensity";
        /// <summary>
        /// The tag is written out here instead of using SPACING_OF_PINSTRIPE_SUB_TITLE, so this
        /// title does not follow changes to that constant.
        /// </summary>
        public const string BASE_PATTERN_INTENSITY_TITLE = "<pos=25%>Intensity";

        /// <summary>
        /// Section names for the base paint, stripes, decals and car number groups.
        /// </summary>
        public const string BASE_TITLE_ID = "Base Paint";
        public const string STRIPES_TITLE_ID = "Stripes";
        public const string DECALS_TITLE_ID = "Decals";
        public const string CAR_NUMBER_TITLE_ID = "Car Number";

        public const string STRIPES_SPACER_ID = "Stripes Spacer";
        /// <summary>
        /// Six decal ids, "Decal 1" to "Decal 6"; an array cannot be const, so this one is static
        /// instead.
        /// </summary>
        public static string[] DECAL_IDS = new string[]
        {
            ("Decal 1"),
            ("Decal 2"),
            ("Decal 3"),
            ("Decal 4"),
            ("Decal 5"),
            ("Decal 6"),
        };
    }
}
