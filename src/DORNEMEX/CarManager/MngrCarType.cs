/*
 * Two car kinds, UI_CAR at 0 and SIM_CAR at 1, in that order.
 */
namespace DORNEMEX.CarManager
{
  public enum MngrCarType
  {
    UI_CAR,
    SIM_CAR
  }
}
