/*
 * Supplies a CarPassport for each car index and the number of racing cars.
 */
namespace DORNEMEX.Game
{
  public interface ICarPassportListSupplier
  {
    CarPassport GetPassport(int car);
    int GetRacingCarCount();
  }
}
