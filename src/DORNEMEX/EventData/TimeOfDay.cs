/*
 * Three times of day, DAY, SUNSET and NIGHT, valued 0, 1 and 2.
 */
namespace DORNEMEX.EventData
{
  public enum TimeOfDay
  {
    DAY,
    SUNSET,
    NIGHT
  }
}
