/*
 * HangoutZone marks a span from start_lon to stop_lon.
 */
namespace NHostData
{
    public struct HangoutZone
    {
        public float start_lon;
        public float stop_lon;
    }
}
