using DORNEMEX.TrackData;

namespace DORNEMEX.Game
{
  /// <summary>
  /// Per-driver data for the simulation: rank by category, incident factor, aggression level, name
  /// and a price that can be read and set.
  /// </summary>
  public interface ISimulationDriver
  {
    int      GetRank(DriverRankingCategory drc);
    float    GetIncidentFactor();
    int      GetAggressionLevel();
    string   GetName();
    int      GetPrice();
    void     SetPrice(int price);
  }
}
