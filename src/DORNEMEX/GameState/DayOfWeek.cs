/*
 * Unlike System.DayOfWeek, MONDAY is 0 here; LENGTH, value 7, counts the days.
 */
namespace DORNEMEX.GameState
{
  public enum DayOfWeek
  {
    MONDAY,
    TUESDAY,
    WEDNESDAY,
    THURSDAY,
    FRIDAY,
    SATURDAY,
    SUNDAY,
    LENGTH
  }
}
