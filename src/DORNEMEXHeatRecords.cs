/*
 * Supplies race records after a heat using only finish positions from the physics library; every
 * other query returns zero. CollectConsolidatedResults must succeed before place lookups return
 * anything but -1.
 */
using System.Collections.Generic;
using DORNEMEX.Game;

public class DORNEMEXHeatRecords : IRaceRecordSupplier {
  struct HeatRecord {
    public int finishPosition;

    public HeatRecord(int pos) {
      finishPosition = pos;
    }
  }

  private List<HeatRecord> m_records;

  public DORNEMEXHeatRecords() {
    m_records = new List<HeatRecord>(CarList.GetGlobal().GetRacingCarCount());
  }
  public bool CollectConsolidatedResults() {
    bool worked = PhysDLL.HMConsolidateFinalResults();
    if (worked) {
      int count = CarList.GetGlobal().GetRacingCarCount();
      // Records are appended in car order, so a record's list index is its car number.
      for (int i = 0; i < count; ++i) {
        HeatRecord record = new HeatRecord(PhysDLL.HMGetFinalResultsPlaceByCar(i));
        m_records.Add(record);
      }
    }
    return worked;
  }

  int IRaceRecordSupplier.GetLapsLedByCar(int car) {
    return 0;
  }

  int IRaceRecordSupplier.GetMostLedLaps() {
    return 0;
  }

  int IRaceRecordSupplier.GetPlaceByCar(int car) {
    // Cars beyond the collected records report -1.
    return (car >= m_records.Count) ? -1 : m_records[car].finishPosition;
  }

  int IRaceRecordSupplier.GetLapsAccruedByCar(int car) {
    return 0;
  }

  int IRaceRecordSupplier.GetLapsDownByCar(int car) {
    return 0;
  }

  float IRaceRecordSupplier.GetRaceTimeByCar(int car) {
    return 0.0f;
  }

  int IRaceRecordSupplier.GetCarByPlace(int place) {
    int count = m_records.Count;
    int ret_car = -1;
    for (int i = 0; i < count && ret_car == -1; ++i) {
      // Stops at the first car whose finish position matches; stays -1 if none match.
      ret_car = (m_records[i].finishPosition == place) ? i : -1;
    }
    return ret_car;
  }
}
