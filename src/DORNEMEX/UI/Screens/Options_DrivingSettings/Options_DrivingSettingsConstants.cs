/*
 * Supplies the fixed titles, option identifiers and choice labels for the driving settings screen.
 * The _ID and similar constants are also passed by the handler as keys when hiding options, so
 * their text acts as both label and lookup key.
 */
namespace DORNEMEX.UI.Screens.Options_DrivingSettings
{
    internal class Options_DrivingSettingsConstants
    {
        // these are all the labels and option strings for the driving settings screen in Options

        public const string DRIVING_AIDS_TITLE = "Driving Aids";
        /// <summary>
        /// Identifier text doubles as a screen key, so editing any _ID string changes which option
        /// a keyed action reaches.
        /// </summary>
        public const string DRIVING_AID_PRESET_ID = "Preset";

        public const string AI_SETTINGS_TITLE = "AI Settings";
        public const string SKILL_RANGE_ID = "Skill Range";
        /// <summary>
        /// The label arrays are static fields rather than const, because C# allows const only for
        /// simple values, not arrays.
        /// </summary>
        public static string[] SKILL_RANGE_LABELS = new string[] { "Wide", "Normal", "Narrow" };
        public const string STABILITY_ID = "Stability";
        public static string[] STABILITY_LABELS = new string[] { "More Stable", "Normal", "Less Stable" };
        public const string RECOVERY_ID = "Recovery Skill";
        public static string[] RECOVERY_LABELS = new string[] { "More Skill", "Normal", "Less Skill" };
        public const string STARTING_GRID_SPREAD_ID = "Starting Spread";
        public static string[] STARTING_GRID_SPREAD_LABELS = new string[] { "Expanded", "Normal", "Compressed" };

        public const string MECHANICAL_FAILURES_ID = "Mechanical Failures";
        public static string[] MECHANICAL_FAILURES_LABELS = new string[] { "None", "Infrequent", "Normal", "Frequent" };
        public const string AI_TIRE_WEAR_ID = "Tire Wear Effect";
        public static string[] WEAR_LABELS = new string[] { "Less Effect", "Normal", "More Effect" };
        public const string AI_FUEL_CONSUMPTION_ID = "Fuel Consumption";
        public static string[] FUEL_LABELS = new string[] { "Slower", "Normal", "Faster" };
        public const string AI_IMPACT_FORCES_ID = "Impact Forces";
        public static string[] IMPACT_FORCES_LABELS = new string[] { "Low", "Normal", "High" };
        /// <summary>
        /// The handler passes this to SetOptionAsHidden.
        /// </summary>
        public const string AI_DRAFT_PARTNERS_ENABLED = "Draft Partners";
        public static string[] ENABLED_LABELS = new string[] { "Enabled", "Disabled" };

        /// <summary>
        /// This section title, and the two draft-effect identifiers below, are all hidden by the
        /// handler at startup.
        /// </summary>
        public const string DRAFT_EFFECT_LABEL = "Draft Effect";
        public const string DRAFT_EFFECT_SUPERSPEEDWAY_ID = "Super Speedways";
        public const string DRAFT_EFFECT_OTHER_ID = "Other Tracks";
        public static string[] DRAFT_EFFECT_LABELS = new string[]
            { "Lowest", "Low", "Normal", "High" };

        public const string AI_CARS_IN_PRACTICE = "AI Cars in Practice";
        public static string[] AI_CARS_IN_PRACTICE_LABELS = new string[] { "None", "Few", "Normal" };

    }
}
