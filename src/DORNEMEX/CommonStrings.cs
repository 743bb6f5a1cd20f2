namespace DORNEMEX
{
    /// <summary>
    /// Names shared by the screens; Player gives the number of local split-screen players.
    /// </summary>
    public static class CommonStrings
    {
        public static class Player
        {
            public const int MAX = 2;
        }
    }
}
