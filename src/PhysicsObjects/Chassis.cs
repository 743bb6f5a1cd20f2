/*
 * Car body parameters: mass, track widths, wheelbase, extents, fuel capacity, aerodynamic drag and
 * lift with per-spoiler positions and curves, and camera and cosmetic offsets. There is no
 * behaviour; other code reads and writes the public fields directly.
 */
namespace PhysicsObjects
{
    /// <summary>
    /// System.Serializable lets Unity save these public fields inside serialized objects. Renaming
    /// a field drops its stored value, and positions and extents use CalmeNo points rather
    /// than Unity vectors.
    /// </summary>
    [System.Serializable]
    public class Chassis
    {
        public float mass;
        public float mx;
        public float my;
        public float mz;
        public float ftrack;
        public float rtrack;
        public float wheelbase;
        public float cm_height;
        public float netcar_cm_height_adjust;
        public float max_cosmetic_steer;
        public CalmeNo.Point2D wheel_lock;
        public CalmeNo.Point3D min_extents;
        public CalmeNo.Point3D max_extents;
        public float fuel_capacity;
        public float frontal_area;
        public float drag;
        public float lat_drag;
        public float vert_drag;
        public float front_lift;
        public float rear_lift;
        /// <summary>
        /// Spoiler positions are Point3D, while spoiler lift and drag are Point2D and sideways drag
        /// is a scalar.
        /// </summary>
        public CalmeNo.Point3D fspoiler_pos;
        public CalmeNo.Point3D rspoiler_pos;
        public CalmeNo.Point2D fspoiler_lift;
        public CalmeNo.Point2D fspoiler_drag;
        public CalmeNo.Point2D rspoiler_lift;
        public CalmeNo.Point2D rspoiler_drag;
        public float rspoiler_sideways_drag;
        public float fspoiler_sideways_drag;
        public CalmeNo.Point3D model_offset;
        public CalmeNo.Point3D hood_sideways_look_offset;
        public CalmeNo.Point3D head_pos;
        public float head_pitch;
        public float max_arm_y_lf;
        public float max_arm_y_lr;
        public float max_arm_y_rf;
        public float max_arm_y_rr;
    }
}
