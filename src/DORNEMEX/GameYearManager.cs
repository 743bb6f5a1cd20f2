/*
 * Tracks which content year the game is using and maps each year to the strings that select its
 * content: a resource-name suffix, a subdirectory, a game-data path and display labels. The
 * current year lives in the lazily created singleton instance and starts as PRESENT; changing it
 * reloads the global league so year-dependent data is rebuilt. The static mapping methods work on
 * any year value, while the GetCurrent... methods read the singleton's year and pass it through
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Types;
using DORNEMEX.Utility;

namespace DORNEMEX
{
    public class GameYearManager : LazySingleton<GameYearManager>
    {
        /// <summary>
        /// PRESENT and FUTURE are the real years; MAX, AGNOSTIC and INVALID are not in the display
        /// table and get empty display strings.
        /// </summary>
        public enum GameYear
        {
            // valid year for game; all year-related content will be picked with this year.
            PRESENT = 0,
            FUTURE = 1,
            MAX,
            // Year agnostic FMOD SFX keys SFX_Race, SFX_Scenario, SFX_UI...this is going with it, too.
            AGNOSTIC,
            INVALID,
        }

        private class GameYearDisplayInfo
        {
            public readonly GameYear gameYear;
            public readonly string displayString;
            public readonly string shortDisplayString;

            public GameYearDisplayInfo(GameYear gy, string ds, string short_ds)
            {
                gameYear = gy;
                displayString = ds;
                shortDisplayString = short_ds;
            }
        }

        private static GameYearDisplayInfo[] s_disp_info = {
            new GameYearDisplayInfo(GameYear.PRESENT, "2018", "'18"),
            new GameYearDisplayInfo(GameYear.FUTURE, "2019", "'19"),
        };

        private static GameYearDisplayInfo get_disp_info(GameYear y)
        {
            // Years without a table entry get a fresh INVALID record whose strings are empty, so
            // display lookups never return null.
            GameYearDisplayInfo info = Array.Find(s_disp_info, x => x.gameYear == y);
            return info != null ? info : new GameYearDisplayInfo(GameYear.INVALID, "", "");
        }

        private static string get_year_string(GameYear y)
        {
            // PRESENT and AGNOSTIC share the empty string, so both map to unsuffixed resources and
            // the base GameData folder; MAX and INVALID fall through to "INVALID".
            switch (y)
            {
                case GameYear.PRESENT:
                case GameYear.AGNOSTIC:
                    return "";
                case GameYear.FUTURE:
                    return "Future";
            }
            return "INVALID";
        }

        private static string get_gamedata_path(GameYear y)
        {
            // FUTURE gives "GameDataFuture" and PRESENT gives plain "GameData", joined under
            // Assets, DORNEMEX and Data.
            string gdstr = string.Format("GameData{0}", get_year_string(y));
            return StringUtil.CombineAllPaths("Assets", "DORNEMEX", "Data", gdstr);
        }

        private GameYear m_cur_year;

        public GameYearManager()
        {
            m_cur_year = GameYear.PRESENT;
        }

        public static bool FutureYearIsEnabled()
        {
            // no more "Future" year.  It's waaaaay too much work to keep this patch alive.  just hardcode it to false.
            return false;
        }

        /// <summary>
        /// Since FutureYearIsEnabled returns false, this returns false without querying the DLC
        /// unlock state.
        /// </summary>
        public static bool FutureYearIsAvailable()
        {
            if (!FutureYearIsEnabled())
            {
                return false;
            }
            return DLCUnlockManager.Instance.IsUnlocked("GameYearManager", "FutureContent");
        }

        public GameYear GetCurrentYear()
        {
            return m_cur_year;
        }

        public IEnumerator SetCurrentYear(GameYear y)
        {
            // The year is set before the reload starts, so the reload already sees the new year.
            m_cur_year = y;
            // reload the global league to see the effects of the new game year.
            yield return LeagueManager.Instance.Reload();
        }

        public static string GetYearResourceSuffix(GameYear y)
        {
            // FUTURE yields "_Future"; PRESENT and AGNOSTIC yield an empty suffix, and the leading
            // underscore is added only when there is text.
            string year_str = get_year_string(y);
            // all resource-suffixed items date from the future, let's just call them that for now.
            return year_str.Length > 0 ? string.Format("_{0}", year_str) : "";
        }

        public static string GetYearDisplayString(GameYear y)
        {
            return get_disp_info(y).displayString;
        }

        public static string GetYearShortDisplayString(GameYear y)
        {
            return get_disp_info(y).shortDisplayString;
        }

        public static string GetYearSubdir(GameYear y)
        {
            return get_year_string(y);
        }

        public static string GetYearGameDataPath(GameYear y)
        {
            return get_gamedata_path(y);
        }

        public string GetCurrentYearResourceSuffix()
        {
            return GetYearResourceSuffix(LazySingleton<GameYearManager>.Instance.GetCurrentYear());
        }

        public string GetCurrentYearSubdir()
        {
            return GetYearSubdir(LazySingleton<GameYearManager>.Instance.GetCurrentYear());
        }

        public static string GetCurrentYearGameDataPath()
        {
            return GetYearGameDataPath(LazySingleton<GameYearManager>.Instance.GetCurrentYear());
        }
    }
}
