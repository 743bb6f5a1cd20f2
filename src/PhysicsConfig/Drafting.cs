/*
 * Holds drafting tuning values, with defaults set in the constructor: an influence factor, and
 * minimum and maximum bounds on longitudinal distance, speed and width, in the units the field
 * suffixes name.
 */
namespace PhysicsConfig
{
    public class Drafting
    {
        public float draft_influence;
        public float max_draft_lon_carlen;
        public float max_draft_lon_speed_mph;
        public float max_draft_width_carwid;
        public float min_draft_lon_carlen;
        public float min_draft_lon_speed_mph;
        public float min_draft_width_carwid;
        public Drafting()
        {
            draft_influence = 0.1575f;
            max_draft_lon_carlen = 18.85f;
            max_draft_lon_speed_mph = 200.0f;
            max_draft_width_carwid = 0.992f;
            min_draft_lon_carlen = 0.0f;
            min_draft_lon_speed_mph = 0.0f;
            min_draft_width_carwid = 0.763f;
        }
    }
}
