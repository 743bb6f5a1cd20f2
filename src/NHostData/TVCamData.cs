/*
 * Describes a TV camera: its origin index, type, position, rotation and field of view, plus boom
 * end values and effect flags.
 */
using CalmeNo;
namespace NHostData
{
    public enum TVCameraType
    {
        TV_FIXED,
        TV_PAN,
        TV_ZOOM,
        TV_CLOSEUP
    }

    public struct TVCamData
    {
        public int origin;
        /// <summary>
        /// cam_type is an int, so a TVCameraType is stored by cast; for example, TV_ZOOM is stored
        /// as 2.
        /// </summary>
        public int cam_type;
        public Point3D pt;
        public Quat rot;
        public float fov;
        public bool is_boom;
        public Point3D boom_end_pt;
        public Quat boom_end_rot;
        public float boom_end_fov;
        public bool funky_fov;
        public bool shakey;
        public bool rumble;
        public bool hermite_boom;
    }

    /// <summary>
    /// TVCamOriginData holds a swap position and a camera group number.
    /// </summary>
    public struct TVCamOriginData
    {
        public Point2D swap_pos;
        public int tvcam_group;
    }
}
