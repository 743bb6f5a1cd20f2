/*
 * Holds a skill as an offset from 85, so custom skill 85 is 0 and 105 is 20; GetCustomSkill adds
 * 85 back within 85..105, while GetUnclampedCustomSkill does not.
 */
namespace DORNEMEX.GameState
{
//Rating system designed for 85-105 scale on back
public struct ZeroBasedRating
{
    public static ZeroBasedRating ConstructFromCustomSkill(int skill)
    {
        return new ZeroBasedRating(skill - 85);
    }

    public int val;
    /// <summary>
    /// Stores v unbounded; only Add applies the -40..40 limits.
    /// </summary>
    public ZeroBasedRating(int v)
    {
        val = v;
    }

    public static ZeroBasedRating Max(ZeroBasedRating a, ZeroBasedRating b)
    {
        // Ties return b.
        if (a.val > b.val) return a;
        return b;
    }

    private const int PLAUSIBLE_MIN = -40;
    private const int PLAUSIBLE_MAX = 40;

    public void Add(int v)
    {
        val = DORNEMEXMath.iBound(val + v, PLAUSIBLE_MIN, PLAUSIBLE_MAX);
    }

    public bool IsGreaterThan(ZeroBasedRating a)
    {
        return val > a.val;
    }

    public bool IsEqualTo(ZeroBasedRating a)
    {
        return val == a.val;
    }

    public int GetUnclampedCustomSkill()
    {
        return val + 85;
    }

    public int GetCustomSkill()
    {
        return DORNEMEXMath.iBound(val + 85, 85, 105);
    }
}
}
