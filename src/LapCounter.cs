/*
 * Counts lap events for one car, clearing the count when the race mode restarts, except in the
 * three listed modes.
 */
using DORNEMEX;
using PhysType;

public class LapCounter {
  int m_laps = 0;
  readonly int m_car;
  
  /// <summary>
  /// Counts events rather than reading lap, so the value is the laps seen since the last reset.
  /// </summary>
  void notify_lap_cb(int car, int lap, float time, int pos) {
    if (car == m_car) {
      ++m_laps;
    }
  }

  void reset() {
    m_laps = 0;
  }

  void reset_cb(PhysType.RaceMode rm) {
    switch (rm) {
      case RaceMode.VRM_ENTERING_ACTIVE_EVENT_NONINTERACTIVE:
      case RaceMode.VRM_PLAYER_ENTERING_ACTIVE_EVENT:
      case RaceMode.VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE:
        break;
      default: {
          reset();
          break;
        }
    }
  }

  public LapCounter(int car) {
    m_car = car;
    DORNEMEXProviderManager.GetGlobal().GetRecordProvider().NewLapEvent += notify_lap_cb;
    DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += reset_cb;
  }

  public int GetLapCount() { return m_laps; }

  public void Reset() {
    reset();
  }
}
