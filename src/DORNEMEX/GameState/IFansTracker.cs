/*
 * Holds a fan count changed through AddFans that round-trips through GetSaveData and NotifyLoad.
 */
namespace DORNEMEX.GameState
{
  public interface IFansTracker
  {
    int GetFanCount();

    void AddFans(int amt);

    object GetSaveData();

    bool NotifyLoad(object data);
  }
}
