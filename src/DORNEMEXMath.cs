////---------------------------------------------
//// Mathematical contants and functions

using System;

////------------------------------------------------------------
//// DORNEMEX's unit conversion constants.
////
//// Defines conversion factors to convert
//// from display units into internal DORNEMEX units.  Example - to
//// convert from mile/hr to landspeeder units, do:
////      mphval * UnitConv.MPH = land_speeder_val

using UnityEngine;

public class DORNEMEXMath
{
    public static class UnitConv
    {
        public const float IN = 0.0254f;   // in to m
        public const float FT = 0.3048f;   // ft to m
        public const float MPH = 0.44444444444f; // mph to m/s
        public const float MM = 0.001f;      // mm to m
        public const float GAL = 3.79f;      // gallon
        public const float LBS = 4.45f;      // lb
    }

    ////------------------------------------------------------
    //// Wrappers for some of the standard math functions, to
    //// localize the only game-side dependency on cmath.  This also is a
    //// cleaner way to get them given our namespace.

    // Cos: Cosine
    public static float Cos(float v)
    {
        return (float)Math.Cos(v);
    }


    // Sin: Sine
    public static float Sin(float v)
    {
        return (float)Math.Sin(v);
    }


    // PI: Mathematical constant of equal value to pi...
    public static float PI()
    {
        return (float)Math.PI;
    }


    ////------------------------------------------------------
    //// Interpolation functions

    public static float Interpolate(float a, float b, float t) { return a + ((b - a) * t); }
    /// <summary>
    /// C# % keeps the sign of the dividend, so Mod(-1, 3) is -1, not 2.
    /// </summary>
    public static float Mod(float n, float d) { return n % d; }


    // Abs: Absolute value...
    public static float Abs(float f)
    {
        return f < 0 ? -f : f;
    }

    // iAbs: Integer absolute value
    public static int iAbs(int f)
    {
        // int.MinValue has no positive counterpart. Negating it in an unchecked context returns
        // int.MinValue.
        return f < 0 ? -f : f;
    }


    // AbsMax: Returns the value with the greatest absolute value
    public static float AbsMax(float f1, float f2)
    {
        // When both absolute values are equal, f2 is returned.
        return Abs(f1) > Abs(f2) ? f1 : f2;
    }


    // SignOf: Returns a 1 or a -1, depending on the sign of the value...
    public static float SignOf(float f)
    {
        // Zero counts as positive and returns 1.
        return f >= 0 ? 1.0f : -1.0f;
    }


    // Square: Returns the square of the value
    public static float Square(float f)
    {
        return f * f;
    }


    // Root: Returns the square root of the value
    public static float Root(float v)
    {
        return (float)Math.Sqrt(v);
    }


    // Hermite: Hermtie slope function for 0->1 range.
    // This is primarily used to create smooth interpolation,
    // in this mode, there is an acceleration at the beggining to
    // get the length of the interpolation upto speed, but
    // there is a de-acceleration at the end to avoid jerky movement
    public static float Hermite(float n)
    {
        // Clamped to [-1, 1]. Hermite(0.5) = (-1 + 3) * 0.25 = 0.5 and Hermite(1) = 1. The
        // negative branch mirrors the positive one, so Hermite(-0.5) = -0.5.
        if (n < -1) return -1.0f;
        if (n > 1) return 1.0f;
        if (n > 0) return (((-2.0f * n) + 3.0f) * ((n) * (n)));
        return (((-2.0f * n) - 3.0f) * ((n) * (n)));
    }


    // HermiteCycle: Returns a float smoothly oscilating between the range [min,max]
    // over a period of a time t, reaching maximum value smoothly at t = max_t
    public static float HermiteCycle(float min, float max, float cycle_t, float t)
    {
        // Folds t into a triangle wave that rises over the first half of the cycle and falls over
        // the second. With cycle_t = 4, t = 3 folds to 1, so the result is Hermite(0.5), the
        // midpoint of min and max. A negative t stays negative after Mod.
        t = Mod(t, cycle_t);
        if (t > cycle_t * 0.5f) t = cycle_t - t;

        return Interpolate(min, max, DORNEMEXMath.Hermite(t / (cycle_t * 0.5f)));
    }


    ////------------------------------------------------------
    //// Min/Max functions...

    public static float Bound(float t, float min, float max)
    {
        // max is tested first, so when min > max a large t gets max and a small t gets min.
        if (t > max)
            return max;
        else
            if (t < min)
                return min;
        return t;
    }

    public static float Min(float a, float b) { return a < b ? a : b; }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int iMin(int a, int b) { return a < b ? a : b; }
    public static int iMax(int a, int b) { return a > b ? a : b; }
    public static int iBound(int b, int min, int max)
    {
        // When min > max the result is always max.
        return iMin(iMax(min, b), max);
    }


    // Map: Takes a value, and maps the value into the range
    // specified as [a,b] to the range [c,d], with bounding...
    public static float Map(float from_a, float from_b, float to_a, float to_b, float t)
    {
        // from_a must differ from from_b. Map(0, 10, 100, 200, 5) = 150, and any t outside
        // [from_a, from_b] is clamped to the nearer end.
        return to_a + (DORNEMEXMath.Bound((t - from_a) / (from_b - from_a), 0, 1) * (to_b - to_a));
    }

    //-------------------------------------------
    public static float RadToDegree(float f)
    {
        return f * 180 / DORNEMEXMath.PI();
    }

    //-------------------------------------------
    public static float DegreeToRad(float f)
    {
        return f * DORNEMEXMath.PI() / 180;
    }
}
