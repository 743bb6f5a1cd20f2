/*
 * BGRaceResult holds one car's race time and its laps down.
 */
namespace NHostData
{
    public struct BGRaceResult
    {
        public float racetime;
        public int laps_down;
    }
}
