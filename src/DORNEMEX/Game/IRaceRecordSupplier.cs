namespace DORNEMEX.Game
{
  /// <summary>
  /// car is a car index and place is a finishing place. GetCarByPlace is the inverse of
  /// GetPlaceByCar.
  /// </summary>
  public interface IRaceRecordSupplier
  {
    int GetLapsLedByCar(int car);

    int GetMostLedLaps();

    int GetPlaceByCar(int car);

    int GetLapsAccruedByCar(int car);

    int GetLapsDownByCar(int car);

    /// <summary>
    /// Returns the race time for the car.
    /// </summary>
    /// <param name="car"></param>
    /// <returns></returns>
    float GetRaceTimeByCar(int car);

    /// <summary>
    /// Takes a place, returns the corresponding car id.
    /// </summary>
    /// <param name="place"></param>
    /// <returns></returns>
    int GetCarByPlace(int place);
  }
}
