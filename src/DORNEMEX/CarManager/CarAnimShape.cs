/*
 * Byte-backed indices for four suspension corners plus steering; COUNT, value 5, ends the list.
 */
namespace DORNEMEX.CarManager
{
  public enum CarAnimShape : byte
  {
    SUSP_FRONT_LEFT,
    SUSP_FRONT_RIGHT,
    SUSP_REAR_LEFT,
    SUSP_REAR_RIGHT,
    STEER,

    COUNT
  }
}
