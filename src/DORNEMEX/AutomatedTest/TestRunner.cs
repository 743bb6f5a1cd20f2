namespace DORNEMEX.AutomatedTest
{
    /// <summary>
    /// Hooks through which an automated test run may steer a race: its league, field, options and
    /// flow. The game's data defines no automated test, so none is loaded and every hook leaves
    /// the race as the game set it up.
    /// </summary>
    public static class TestRunner
    {
        public static void Construct()
        {
        }

        public static void Start()
        {
        }

        public static LeagueId OverrideLeagueId(LeagueId league_id)
        {
            return league_id;
        }

        public static int TweakAICount(int ai_count)
        {
            return ai_count;
        }

        public static void TweakGameOptions(PhysType.GameOptions opts)
        {
        }

        public static bool ShouldDisableHeats()
        {
            return false;
        }

        public static bool ShouldForceAI()
        {
            return false;
        }

        public static bool ShouldRacedaySkipDirectlyToRaceStart()
        {
            return false;
        }
    }
}
