namespace DORNEMEX
{
    /// <summary>
    /// Indexes of LCarComponentStatus.damage_amount: entry 1 is the engine.
    /// </summary>
    public enum EngineParts
    {
        ENGINE = 1
    }

    /// <summary>
    /// Indexes of LCarComponentStatus.damage_amount: entries 2 to 5 are the wheels and 6 to 9 the
    /// body (front, rear, then the two sides), as VSCarStatusPanel reads them.
    /// </summary>
    public enum AutoPartsDamage
    {
        WHEEL_LEFT_FRONT = 2,
        WHEEL_RIGHT_FRONT,
        WHEEL_LEFT_REAR,
        WHEEL_RIGHT_REAR,
        AERO_FRONT_SPLITTER,
        AERO_REAR_WING,
        AERO_FRONT_BICEPS,
        AERO_ENGINECOW
    }
}
