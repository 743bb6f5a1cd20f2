// Contains constants used throughout the game.  Centralized to make it easy to change them.
namespace DORNEMEX
{
    /// <summary>
    /// Compile-time constants, copied into every assembly that uses them.
    /// </summary>
    public static class Consts
    {
        // A few constants whose estate is unclear
        public const int MAX_PLAYERS = 2;
        /// <summary>
        /// Upper bound on cars in one race.
        /// </summary>
        public const int MAX_CARS = 64;

        // for server browswer, will be globally used eventually
        public const string RACING_ORGANIZATION = "BAZ";
        public const string GAME_TITLE = "Tony Stewart's All-American Racing";
        public const string SHORT_GAME_TITLE = "AllAmericanRacing";
    }
}
