namespace PhysicsObjects
{
    /// <summary>
    /// Which wear curve the physics uses for a tire; handed to the physics as its int value.
    /// </summary>
    public enum TireWearCurve
    {
        DEFAULT = 0,
    }
}
