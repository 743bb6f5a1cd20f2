namespace DORNEMEX.Dash
{
  /// <summary>
  /// Ten dashboard gauge kinds, TACH through SPEED, valued 0 through 9.
  /// </summary>
  public enum GaugeType
  {
    TACH,
    WATER_TEMP,
    WATER_PRESSURE,
    OIL_TEMP,
    OIL_PRESSURE,
    VOLTS,
    FUEL,
    FUEL_PRESSURE,
    GEAR,
    SPEED
  }
}
