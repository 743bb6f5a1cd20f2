namespace DORNEMEX.CarManager
{
  /// <summary>
  /// WARNING: The code here is dependent on the order of these values
  /// moving from least severe to most severe.
  /// </summary>
  public enum CarDamageLevel
  {
    /// <summary>
    /// Ordered from least to most severe, so comparing values compares severity. MAX is not a real
    /// level.
    /// </summary>
    LIGHT,
    MEDIUM,
    HEAVY,
    MAX
  };
}
