using System.Runtime.InteropServices;

namespace PhysType
{
    /// <summary>
    /// The views a viewport can use, those the player cycles through first, in that order;
    /// CAMERA_OVERRIDE means a client-driven camera the simulation leaves alone.
    /// </summary>
    public enum CameraTypeEnum
    {
        CAMERA_NEAR_CHASE,
        CAMERA_HOOD,
        CAMERA_ALT_HOOD,
        CAMERA_BUMPER,
        CAMERA_REAR_CHASE,
        CAMERA_OVERHEAD,
        CAMERA_TV,
        CAMERA_BLIMP,
        CAMERA_IN_CAR,
        CAMERA_ALT_CHASE,
        CAMERA_CHASE,
        CAMERA_NEW_CHASE0,
        CAMERA_NEW_CHASE1,
        CAMERA_AERIAL,
        CAMERA_FINISHLINE,
        CAMERA_PITLANE_PREVIOUS,
        CAMERA_OVERRIDE
    }

    /// <summary>
    /// Bits of the TV camera configuration word.
    /// </summary>
    public static class TVCamFlags
    {
        public const uint ClassicOnly = 1u << 0;
        public const uint SwitchCamera = 1u << 1;
        public const uint PreserveCurrentOrigin = 1u << 2;
    }

    /// <summary>
    /// A camera pose in the car model's space.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CameraProperties
    {
        public CalmeNo.Point3D pos;
        public CalmeNo.Quat rot;
        public float fov;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class ChaseCameraConfig
    {
        public float rear_dy;
        public float look_height;
        public float dist;
        public float min_height;
        public float extra_height;
        public float fov;
        public bool world_up;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class NewChaseCameraConfig
    {
        /// <summary>
        /// The pose the camera blends to under g of acceleration; g of zero or less disables it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct AccelConfig
        {
            public float g;
            public CameraProperties cfg;

            public static AccelConfig MakeDisabled()
            {
                var a = new AccelConfig();
                a.g = 0.0f;
                return a;
            }
        }

        public CameraProperties cfg;
        public AccelConfig accel;
        public AccelConfig decel;
        public float min_height_above_terrain;
        public float bz_effect_f;
        public bool rear_chase;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class FixedOnCarCameraConfig
    {
        public CameraProperties forward_cam;
        public CameraProperties look_rear_cam;
        public CalmeNo.Point3D sideways_look_offset;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class OnCarTVCameraConfig
    {
        /// <summary>
        /// Which car model the camera is mounted on.
        /// </summary>
        public enum CarGFX
        {
        }

        public CameraProperties cam;
        public float look_min;
        public float look_max;
        public CarGFX car_gfx;
    }
}
