/*
 * Indexes the four tires; MAX, value 4, ends the list and equals their count.
 */
namespace DORNEMEX.CarManager
{
  public enum TireNames
  {
    FRONT_LEFT,
    FRONT_RIGHT,
    BACK_LEFT,
    BACK_RIGHT,

    MAX
  }
}
