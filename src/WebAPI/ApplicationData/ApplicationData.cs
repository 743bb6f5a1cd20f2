namespace WebAPI.ApplicationData
{
    /// <summary>
    /// A lap posted to a round's score.
    /// </summary>
    public class LapData
    {
        public float laptime;
        public int clean_driver_rating;
    }

    /// <summary>
    /// A finished race posted to a round's score.
    /// </summary>
    public class RaceTimeData
    {
        public float racetime;
        public int laps_down;
        public int finish_place;
    }
}
