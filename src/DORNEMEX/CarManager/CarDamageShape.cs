namespace DORNEMEX.CarManager
{
  /// <summary>
  /// Byte-backed indices for eight car damage regions; COUNT, value 8, ends the list.
  /// </summary>
  public enum CarDamageShape : byte
  {
    REAR_RIGHT,
    REAR_LEFT,
    REAR,
    LEFT,
    RIGHT,
    FRONT_RIGHT,
    FRONT_LEFT,
    FRONT,

    COUNT
  }
}
