/*
 * Holds the fixed display text for the main-menu grid tiles. Each entry has a label and a smaller
 * sublabel, and some entries also have an ID string kept apart from their text. Because these are
 * const, their values are baked into each compiled caller, so a change reaches other assemblies
 * only after they are rebuilt.
 */
namespace DORNEMEX.UI.Screens.Common_GridMainMenu
{
    public static class MainMenuConstants
    {
        public const string RACE_LABEL = "Quick Race";
        public const string RACE_SUBLABEL = "Master every track";

        public const string RACE_SPLITSCREEN_LABEL = "Split Screen";
        public const string RACE_SPLITSCREEN_SUBLABEL = "";

        public const string CHAMPIONSHIP_LABEL = "Championship";
        public const string CHAMPIONSHIP_SUBLABEL = "Race through a season";

        public const string CHALLENGES_LABEL = "Challenges";
        public const string CHALLENGES_SUBLABEL = "Test your skills";

        /// <summary>
        /// CAREER_ID stands apart from the four career label texts below, so the displayed text can
        /// change without changing the key.
        /// </summary>
        public const string CAREER_ID = "Career";
        public const string CAREER_NEW_LABEL = "Start My Career";
        public const string CAREER_CONTINUE_LABEL = "Continue My Career";
        public const string CAREER_NEW_SUBLABEL = "Build your racing empire";
        public const string CAREER_CONTINUE_SUBLABEL = "Continue your race story";

        /// <summary>
        /// These two sublabels add career text for the end-of-season and post-season phases,
        /// alongside the new and continue texts.
        /// </summary>
        public const string CAREER_ENDSEASON_SUBLABEL = "Reviewing season results";
        public const string CAREER_POSTSEASON_SUBLABEL = "Preparing for the upcoming season";

        public const string MULTIPLAYER_LABEL = "Online Multiplayer";
        public const string MULTIPLAYER_SUBLABEL = "Race against players online";

        /// <summary>
        /// The small and large news-feed tiles share the same label and sublabel text, so only
        /// their ID strings tell them apart.
        /// </summary>
        public const string NEWS_FEED_LIVE_SMALL_ID = "News Feed Small";
        public const string NEWS_FEED_LIVE_SMALL_LABEL = "News Feed";
        public const string NEWS_FEED_LIVE_SMALL_SUBLABEL = "Recent news and updates";

        public const string NEWS_FEED_LIVE_LARGE_ID = "News Feed Large";
        public const string NEWS_FEED_LIVE_LARGE_LABEL = "News Feed";
        public const string NEWS_FEED_LIVE_LARGE_SUBLABEL = "Recent news and updates";

        public const string NEWS_POPOUT_LABEL = "Recent News";
        public const string NEWS_POPOUT_SUBLABEL = "";

        public const string MY_DRIVER_LABEL = "My Driver";
        public const string MY_DRIVER_SUBLABEL = "";

        public const string MY_CAR_LABEL = "My Cars";
        public const string MY_CAR_SUBLABEL = "Customize your vehicles";

        public const string DLC_PACKS_LABEL = "Store";
        public const string DLC_PACKS_SUBLABEL = "";

        public const string OPTIONS_LABEL = "Options";
        public const string OPTIONS_SUBLABEL = "";

        public const string TROPHIES_LABEL = "Medals";
        public const string TROPHIES_SUBLABEL = "View your racing records";

        /// <summary>
        /// Both switch labels share the single SWITCH_TO_SUBLABEL below them.
        /// </summary>
        public const string SWITCH_TO_PRESENT_LABEL = "Switch To 2019";
        public const string SWITCH_TO_FUTURE_LABEL = "Switch To 2020";
        public const string SWITCH_TO_SUBLABEL = "";
    }
}
