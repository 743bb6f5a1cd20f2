/*
 * Holds the resource names of the career, season and challenge movies and builds league-specific
 * names from a league's resourceId. Names carry a directory prefix but no file extension and are
 * passed as they are to the platform movie player, which MovieExists asks whether a movie is
 * present. Several constants spell out what the builders produce for resourceId values S1 to S4.
 */
using DORNEMEX;
using DORNEMEX.AudioSystem;

namespace DORNEMEX
{
    public static class MovieLibrary
    {
        /// <summary>
        /// Each directory constant ends in a slash, so it is concatenated directly with a file name
        /// and no separator is added.
        /// </summary>
        public const string CAREER_DIRECTORY = "Career/";
        public const string CHALLENGE_DIRECTORY = "Challenges/";
        public const string TWEET_DIRECTORY = "Social/";
        public const string SEASON_DIRECTORY = "Season/";

        /// <summary>
        /// These season names share the prefix that get_season_series_name builds, so
        /// WON_S1_CHAMPIONSHIP equals GetChampionshipWonName for a league whose resourceId is S1.
        /// </summary>
        public const string ENTERED_PLAYOFFS ="Season/Season_SizzlerVideo_MadePlayoffs";
        public const string ENTERED_ROUND_OF_12 ="Season/Season_SizzlerVideo_AdvancedToRoundOf12";
        public const string ENTERED_ROUND_OF_8 ="Season/Season_SizzlerVideo_AdvancedToRoundOf8";
        public const string ENTERED_ROUND_OF_6 ="Season/Season_SizzlerVideo_AdvancedToRoundOf6";
        public const string ENTERED_CHAMPIONSHIP_RACE ="Season/Season_SizzlerVideo_AdvancedToChampionship";
        public const string WON_S1_CHAMPIONSHIP ="Season/Season_SizzlerVideo_S1ChampionCongrats";
        public const string WON_S2_CHAMPIONSHIP ="Season/Season_SizzlerVideo_S2ChampionCongrats";
        public const string WON_S3_CHAMPIONSHIP ="Season/Season_SizzlerVideo_S3ChampionCongrats";
        public const string WON_S4_CHAMPIONSHIP ="Season/Season_SizzlerVideo_S4ChampionCongrats";

        public const string CAREER_INTRO = "Career/CareerMode_Intro";

        /// <summary>
        /// These private names repeat the builder output for resourceIds S1 to S4; for example
        /// CAREER_S3_SHOWCASE_WIN equals GetCareerSeriesShowcaseWinName for resourceId S3.
        /// </summary>
        private const string CAREER_S3_FIRST_WIN = "Career/CareerMode_S3FirstWin";
        private const string CAREER_S2_FIRST_WIN = "Career/CareerMode_S2FirstWin";
        private const string CAREER_S1_FIRST_WIN = "Career/CareerMode_S1FirstWin";
        private const string CAREER_S3_PRESENT_SHOWCASE = "Career/CareerMode_S3PresentShowcase";
        private const string CAREER_S2_PRESENT_SHOWCASE = "Career/CareerMode_S2PresentShowcase";
        private const string CAREER_S1_PRESENT_SHOWCASE = "Career/CareerMode_S1PresentShowcase";
        private const string CAREER_S3_SHOWCASE_WIN = "Career/CareerMode_S3ShowcaseWin";
        private const string CAREER_S2_SHOWCASE_WIN = "Career/CareerMode_S2ShowcaseWin";
        private const string CAREER_S1_SHOWCASE_WIN = "Career/CareerMode_S1ShowcaseWin";

        private const string CAREER_S4_INTRO = "Career/CareerMode_S4Intro";
        private const string CAREER_S3_INTRO = "Career/CareerMode_S3Intro";
        private const string CAREER_S2_INTRO = "Career/CareerMode_S2Intro";
        private const string CAREER_S1_INTRO = "Career/CareerMode_S1Intro";

        public const string CHALLENGE_ALL_COMPLETE = "Challenges/Challenges_Sizzler_AllChallengesComplete";

        /// <summary>
        /// This builds a name from the league's resourceId, so resourceId "S2" with "FirstWin"
        /// gives "Career/CareerMode_S2FirstWin". Like the constants above, the result has the "Career/"
        /// prefix.
        /// </summary>
        private static string get_career_series_name(LeagueId league, string suffix)
        {
            // The league info is looked up on every call, so the name follows whatever resourceId
            // the current league data holds.
            ILeagueInfo linfo = LeagueManager.Instance.GetLeagueInfo(league);
            return CAREER_DIRECTORY + string.Format("CareerMode_{0}{1}", linfo.resourceId, suffix);
        }

        /// <summary>
        /// This gives "Season/Season_SizzlerVideo_&lt;resourceId&gt;&lt;suffix&gt;", also with the "Season/"
        /// directory prefix.
        /// </summary>
        private static string get_season_series_name(LeagueId league, string suffix)
        {
            ILeagueInfo linfo = LeagueManager.Instance.GetLeagueInfo(league);
            return SEASON_DIRECTORY + string.Format("Season_SizzlerVideo_{0}{1}", linfo.resourceId, suffix);
        }

        public static string GetChampionshipWonName(LeagueId league)
        {
            return get_season_series_name(league, "ChampionCongrats");
        }

        /// <summary>
        /// Uses the suffix Champion, unlike the season builder's ChampionCongrats, so resourceId S2
        /// gives Career/CareerMode_S2Champion.
        /// </summary>
        public static string GetCareerChampionshipWonName(LeagueId league)
        {
            return get_career_series_name(league, "Champion");
        }

        public static string GetCareerSeriesFirstWinName(LeagueId league)
        {
            return get_career_series_name(league, "FirstWin");
        }

        public static string GetCareerSeriesPresentShowcaseName(LeagueId league)
        {
            return get_career_series_name(league, "PresentShowcase");
        }

        public static string GetCareerSeriesShowcaseWinName(LeagueId league)
        {
            return get_career_series_name(league, "ShowcaseWin");
        }

        /// <summary>
        /// resourceId S4 gives Career/CareerMode_S4Intro, the same as the private CAREER_S4_INTRO.
        /// </summary>
        public static string GetCareerSeriesIntroName(LeagueId league)
        {
            return get_career_series_name(league, "Intro");
        }

        /// <summary>
        /// Pass a name from this class as is; the directory prefix is part of the name the platform
        /// player checks.
        /// </summary>
        public static bool MovieExists(string name)
        {
            return PlatformProxy.platformFeatures.GetMoviePlayer().DoesMovieExist(name);
        }
    }
}
