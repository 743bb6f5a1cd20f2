/*
 * Normalizes a raw reading to a clamped 0..1 fraction of its range (75 in 50..150 gives 0.25) and
 * turns such a fraction into a needle angle between two limits.
 */
using DORNEMEX;

public class VSGaugeHelper {
    public static float GetRangedBoundVal (float min, float max, float raw_val) {
       return DORNEMEXMath.Min(DORNEMEXMath.Max((raw_val - min)/(max - min), 0.0f),1.0f);
    }
    public static float GetNeedleAngle (float min_angle, float max_angle, float raw_val) {
       return (min_angle + (max_angle - min_angle) * raw_val);
    }
}
