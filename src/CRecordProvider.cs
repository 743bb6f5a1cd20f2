/*
 * Collects per-car race results as the host reports them. Each completed lap goes into a bounded
 * per-car queue along with a running best time and lap count, each finish stores a FinishInfo, and
 * damage reports add up per player. Lap and finish events are not raised at once: they are queued,
 * and DispatchNotifications later delivers them to subscribers and empties the queues. Once every
 * car has a finish record, ConsolidateRaceResults checks that places run 1..N with no duplicates
 * and builds the place-to-car table that GetCarByPlace and GetPlaceByCar read. Reset and
 * AbandonResults return everything to the constructor state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRecordProvider : NHostData.IRecordProvider, DORNEMEX.Game.IRaceRecordSupplier
{
  /// <summary>
  /// One record per racing car, indexed by car number. The array is sized once in the constructor
  /// from the racing car count, and every reset fills it with fresh entries.
  /// </summary>
  private CRecordProvider.CarInfo[] m_carinfo;    /// [car]
  /// <summary>
  /// Damage totals per player id, sized from the player count; SetDamageReport adds to these totals
  /// rather than replacing them.
  /// </summary>
  private NHostData.DamageReport[] m_players_damage_report;
  /// <summary>
  /// Place-to-car table with zero-based places. It stays null until ConsolidateRaceResults runs and
  /// goes back to null on reset, so being non-null marks that results have been consolidated.
  /// </summary>
  private int[] m_car_by_place;
  /// <summary>
  /// When false, DispatchNotifications drops queued events without raising them. Reset sets it true
  /// and EnterDebugReplayMode sets it false.
  /// </summary>
  private bool m_enable_notifications;

  /// <summary>
  /// Snapshot of one NewLap call, held until DispatchNotifications replays it to the NewLapEvent
  /// subscribers.
  /// </summary>
  private struct PendingLapNotification
  {
    private int car;
    private int lap;
    private float time;
    private int pos;

    public PendingLapNotification(int car, int lap, float time, int pos)
    {
      this.car = car;
      this.lap = lap;
      this.time = time;
      this.pos = pos;
    }

    public void Dispatch(CRecordProvider.f_NotifyNewLap f)
    {
      f.Invoke(car, lap, time, pos);
    }
  }

  /// <summary>
  /// Lap and finish events waiting for DispatchNotifications. Finishes are stored only as car
  /// indices, and their details are read from m_carinfo at dispatch time.
  /// </summary>
  private List<CRecordProvider.PendingLapNotification> m_lap_notify;
  private List<int> m_raceover_notify;

  public delegate void f_NotifyNewLap(int car, int lap, float time, int pos);
  public event CRecordProvider.f_NotifyNewLap NewLapEvent;

  public delegate void f_RaceOverEvent(int car, int laps_down, int laps_led, float racetime, int current_place);
  public event CRecordProvider.f_RaceOverEvent RaceOverEvent;

  //----------------------------------------------------------------------------
  //--- CLASS FinishInfo  --------------------------------------------------------
  //----------------------------------------------------------------------------

  public class FinishInfo
  {
    /// <summary>
    /// Values exactly as passed to RaceOver; finish_place is one-based, since consolidation
    /// subtracts one to index the place table.
    /// </summary>
    public int laps_down;
    public int laps_led;
    public float racetime;
    public int finish_place;
  }


  //----------------------------------------------------------------------------
  //--- CLASS CarInfo ------------------------------------------------------------
  //----------------------------------------------------------------------------

  public class CarInfo
  {
    /// <summary>
    /// One completed lap; lap_num keeps the original lap number so the lap order can be restored
    /// after sorting by time.
    /// </summary>
    public struct LapTime
    {
      public float time;
      public int lap_num;
    }
    /// <summary>
    /// Cap on stored laps per car. Older laps are dropped once it is reached, but best_lap_time and
    /// laps_accrued still count every lap.
    /// </summary>
    private const int MAX_ENQUEUED_LAPS = 500;
    public Queue<LapTime> lap_times;
    public float best_lap_time;
    public int laps_accrued;
    public FinishInfo finish_info;

    private void enlist_lap_time(int lap, float time)
    {
      // Evicts the oldest entries first: with 500 laps stored, lap 501 removes lap 1 and the queue
      // then holds laps 2 to 501.
      while (lap_times.Count >= MAX_ENQUEUED_LAPS)
        lap_times.Dequeue();

      LapTime l; l.lap_num = lap; l.time = time;
      lap_times.Enqueue(l);
    }

    public void NotifyNewLap(int lap, float time)
    {
      enlist_lap_time(lap, time);
      // best_lap_time starts at float.MaxValue, so the first lap always becomes the best.
      best_lap_time = DORNEMEXMath.Min(best_lap_time, time);
      laps_accrued++;
    }

    public CarInfo()
    {
      lap_times = new Queue<CRecordProvider.CarInfo.LapTime>(MAX_ENQUEUED_LAPS);
      best_lap_time = float.MaxValue;
      finish_info = null;
      laps_accrued = 0;
    }
  }

  private static bool be_verbose()
  {
    return false;
  }

  private void do_reset()
  {
    // Replaces every car entry with a new object rather than clearing it, so a CarInfo or
    // FinishInfo a caller still holds keeps its old values.
    for (int i = 0; i < m_carinfo.Length; ++i)
      m_carinfo[i] = new CRecordProvider.CarInfo();

    for (int i = 0; i < m_players_damage_report.Length; ++i)
      m_players_damage_report[i] = new NHostData.DamageReport();

    // Drops the place table and any events not yet dispatched, and turns notifications back on
    // after a debug replay.
    m_car_by_place = null;
    m_enable_notifications = true;
    m_lap_notify.Clear();
    m_raceover_notify.Clear();
  }

  private bool is_record_consolidate_complete()
  {
    return m_car_by_place != null;
  }

  void NHostData.IRecordProvider.Reset()
  {
    do_reset();
  }

  void NHostData.IRecordProvider.NewLap(int car, int lap, float time, int pos)
  {
    // Lap 0 adds no time or count to the car, but it is still queued as an event so subscribers
    // see it.
    if (lap != 0)
      m_carinfo[car].NotifyNewLap(lap, time);

    // Events are queued only while a handler is subscribed, so a handler added later never
    // receives laps reported before it.
    if (NewLapEvent != null)
      m_lap_notify.Add(new CRecordProvider.PendingLapNotification(car, lap, time, pos));
  }

  void NHostData.IRecordProvider.RaceOver(int car, int laps_down, int laps_led, float racetime, int current_place)
  {
    CRecordProvider.CarInfo carInfo = m_carinfo[car];

    // A second RaceOver for the same car overwrites the earlier finish record.
    carInfo.finish_info = new CRecordProvider.FinishInfo()
    {
      laps_down = laps_down,
      laps_led = laps_led,
      racetime = racetime,
      finish_place = current_place
    };

    if (RaceOverEvent != null)
      m_raceover_notify.Add(car);
  }

  private static int compare_ascending(int a, int b) => a - b;

  /// <summary>
  /// Reduces the float difference to -1, 0 or 1 so it can serve as a Comparison result; equal times
  /// give 0.
  /// </summary>
  private static int compare_ascending(float a, float b)
  {
    return a != b ? (a - b > 0f ? 1 : -1) : 0;
  }

  void NHostData.IRecordProvider.SetDamageReport(ref NHostData.DamageReport src_DamageReport, int player_id)
  {
    if (CRecordProvider.be_verbose())
      DORNEMEXDebug.Log(string.Format("CRecordProvider.SetDamageReport(\n car={0}\n player_id={1}\n aero={2}\n engine={3}\n chassis={4}\n radiator={5} )", 0, player_id, src_DamageReport.damage_aero, src_DamageReport.damage_engine, src_DamageReport.damage_chassis, src_DamageReport.damage_radiator));

    // player_id indexes the array directly, so it must be below the player count read at
    // construction.
    DORNEMEXDebug.Assert(player_id < m_players_damage_report.Length);

    m_players_damage_report[player_id].damage_aero += src_DamageReport.damage_aero;
    m_players_damage_report[player_id].damage_chassis += src_DamageReport.damage_chassis;
    m_players_damage_report[player_id].damage_engine += src_DamageReport.damage_engine;
    m_players_damage_report[player_id].damage_radiator += src_DamageReport.damage_radiator;
  }

  float NHostData.IRecordProvider.GetRecordLapTime(int player_id)
  {
    DORNEMEXOptionsHub optionsHub = DORNEMEXOptionsHub.GetGlobal();
    LeagueId currentLeagueId = LeagueManager.GetCurrentLeagueId();
    DORNEMEX.GameState.TrackRecord trackRecord = DORNEMEX.GameState.GSProxy.playerState.GetTrackRecord(currentLeagueId, optionsHub.GetEventInfo().track.id, player_id);
    // A stored fastest lap at or below Mathf.Epsilon counts as no record, and a fixed fallback
    // value is returned instead.
    if (trackRecord.fastest_lap > Mathf.Epsilon)
      return trackRecord.fastest_lap;
    return 999.999f;
  }

  public int GetCarByPlace(int place)
  {
    DORNEMEXDebug.Assert(m_car_by_place != null);
    // place is zero-based here, so index 0 holds the winner's car, because consolidation stores
    // each car at finish_place - 1.
    return m_car_by_place[place];
  }

  public int GetPlaceByCar(int car)
  {
    DORNEMEXDebug.Assert(m_car_by_place != null);
    // Linear search of the place table. Returns the zero-based place, or -1 after a panic if the
    // car is not listed.
    for (int index = 0; index < m_car_by_place.Length; ++index)
    {
      if (m_car_by_place[index] == car)
        return index;
    }
    DORNEMEXDebug.Panic("DORNEMEXRecord: Car cannot be found in the car by place list");
    return -1;
  }

  public int GetFinishPlace(int car)
  {
    // Returns the one-based place passed to RaceOver, unlike GetPlaceByCar, which is zero-based.
    DORNEMEXDebug.Assert(m_carinfo[car].finish_info != null);
    return m_carinfo[car].finish_info.finish_place;
  }

  public IEnumerator<CRecordProvider.CarInfo.LapTime> GetLapTimes(int car)
  {
    // Enumerates the stored laps oldest first, at most 500. The enumerator reads the live queue,
    // so adding a lap while enumerating invalidates it.
    return m_carinfo[car].lap_times.GetEnumerator();
  }

  public struct LapTimeInfo
  {
    public float time;
    public int lap_num;
    public int best_laptime_rank;
  }
  //----------------------------------------------------------------------------
  //
  // Produces a list of lap times with a sorted ranking for best lap time.
  //
  public CRecordProvider.LapTimeInfo[] GetLapTimesWithBestLaptimeRank(int car)
  {
    // Sorts a copy, so the stored order is untouched. Example: laps 1, 2 and 3 with times 31.0,
    // 30.5 and 30.8 sort to 30.5, 30.8, 31.0 and get ranks 0, 1, 2. Re-sorting by lap number then
    // gives lap 1 rank 2, lap 2 rank 0 and lap 3 rank 1.
    CRecordProvider.CarInfo.LapTime[] array = m_carinfo[car].lap_times.ToArray();
    CRecordProvider.LapTimeInfo[] rank_lap_times = new CRecordProvider.LapTimeInfo[array.Length];

    // Array.Sort is not stable, so the rank order among laps with equal times is not fixed.
    System.Array.Sort<CRecordProvider.CarInfo.LapTime>(array, (a, b) => CRecordProvider.compare_ascending(a.time, b.time));

    for (int r = 0; r < array.Length; ++r)
    {
      rank_lap_times[r].time = array[r].time;
      rank_lap_times[r].lap_num = array[r].lap_num;
      // Ranks are zero-based: 0 is the fastest stored lap.
      rank_lap_times[r].best_laptime_rank = r;
    }

    System.Array.Sort<CRecordProvider.LapTimeInfo>(rank_lap_times, (a, b) => CRecordProvider.compare_ascending(a.lap_num, b.lap_num));

    return rank_lap_times;
  }

  public float GetBestLapTimeByCar(int car)
  {
    // Stays float.MaxValue until the car reports a lap other than lap 0, and it covers every lap,
    // including laps already evicted from the queue.
    return m_carinfo[car].best_lap_time;
  }

  public int GetLapsAccruedByCar(int car)
  {
    // Counts every lap other than lap 0 reported since the last reset.
    return m_carinfo[car].laps_accrued;
  }

  public int GetLapsLedByCar(int car)
  {
    DORNEMEXDebug.Assert(m_carinfo[car].finish_info != null);
    return m_carinfo[car].finish_info.laps_led;
  }

  public float GetRaceTimeByCar(int car)
  {
    DORNEMEXDebug.Assert(m_carinfo[car].finish_info != null);
    return m_carinfo[car].finish_info.racetime;
  }

  public int GetLapsDownByCar(int car)
  {
    DORNEMEXDebug.Assert(m_carinfo[car].finish_info != null);
    return m_carinfo[car].finish_info.laps_down;
  }

  public NHostData.DamageReport GetDamageReportByPlayer(int player_id)
  {
    return m_players_damage_report[player_id];
  }

  public int GetMostLedLaps()
  {
    // Cars without a finish record are skipped, so the result is 0 when no car has finished.
    int num = 0;
    for (int index = 0; index < m_carinfo.Length; ++index)
    {
      CRecordProvider.FinishInfo finishInfo = m_carinfo[index].finish_info;
      if (finishInfo != null)
        num = DORNEMEXMath.iMax(num, finishInfo.laps_led);
    }
    return num;
  }

  public void DispatchNotifications()
  {
    // Lap events are always sent before finish events, whatever order they arrived in.
    if (m_enable_notifications)
    {
      if (NewLapEvent != null)
      {
        for (int index = 0; index < m_lap_notify.Count; ++index)
          m_lap_notify[index].Dispatch(NewLapEvent);
      }
      if (RaceOverEvent != null)
      {
        for (int index1 = 0; index1 < m_raceover_notify.Count; ++index1)
        {
          int index2 = m_raceover_notify[index1];
          CRecordProvider.FinishInfo finishInfo = m_carinfo[index2].finish_info;
          DORNEMEXDebug.Assert(finishInfo != null);
          if (finishInfo != null)
            RaceOverEvent(index2, finishInfo.laps_down, finishInfo.laps_led, finishInfo.racetime, finishInfo.finish_place);
        }
      }
    }
    // Both queues are emptied even when notifications are off or no handler is attached, so
    // suppressed events are dropped, not deferred.
    m_lap_notify.Clear();
    m_raceover_notify.Clear();
  }

  public void AbandonResults()
  {
    do_reset();
  }

  public bool ActuallyHasConsolidated()
  {
    return m_car_by_place != null;
  }

  private void dump_race_results()
  {
    for (int index = 0; index < m_carinfo.Length; ++index)
    {
      CRecordProvider.FinishInfo finishInfo = m_carinfo[index].finish_info;
    }
  }

  private string sanity_test_race_results()
  {
    // Marks each one-based place as seen and returns a message for the first problem found, or
    // null when every car holds a distinct place from 1 to N. Example with three cars: places 1,
    // 3, 3 fail at the second 3 as a duplicate.
    bool[] flagArray = new bool[m_carinfo.Length];
    for (int index = 0; index < flagArray.Length; ++index)
      flagArray[index] = false;

    for (int index = 0; index < m_carinfo.Length; ++index)
    {
      CRecordProvider.FinishInfo finishInfo = m_carinfo[index].finish_info;
      if (finishInfo == null)
        return "Not all cars have a race result";
      int index1 = finishInfo.finish_place - 1;
      if (index1 < 0 || index1 >= m_carinfo.Length)
        return "Place out of range.";
      if (flagArray[index1])
        return "Duplicate place.";
      flagArray[index1] = true;
    }
    for (int index = 0; index < flagArray.Length; ++index)
    {
      if (!flagArray[index])
        return "Missing Place";
    }
    return null;
  }

  public void ConsolidateRaceResults()
  {
    // Requires race mode and a finish record for every car.
    DORNEMEXDebug.Assert(PhysDLL.GetRaceMode() == PhysType.RaceMode.RM_RACE,
      "Current mode is not race mode");

    string results_test = sanity_test_race_results();
    if (results_test != null)
    {
      dump_race_results();
      DORNEMEXDebug.Assert(false, results_test);
    }
    // Inverts the car-to-place mapping. Example: cars 0, 1 and 2 finishing 2nd, 3rd and 1st give
    // the table [2, 0, 1].
    m_car_by_place = new int[m_carinfo.Length];
    for (int index = 0; index < m_carinfo.Length; ++index)
    {
      int index1 = m_carinfo[index].finish_info.finish_place - 1;
      m_car_by_place[index1] = index;
    }
  }

  public bool IsCarFinished(int car)
  {
    return m_carinfo[car].finish_info != null;
  }

  public bool IsAnyCarFinished()
  {
    // On an empty field this returns false, while AreAllCarsFinished returns true.
    for (int car = 0; car < m_carinfo.Length; ++car)
    {
      if (IsCarFinished(car))
        return true;
    }
    return false;
  }

  public bool AreAllCarsFinished()
  {
    for (int car = 0; car < m_carinfo.Length; ++car)
    {
      if (!IsCarFinished(car))
        return false;
    }
    return true;
  }

  public void EnterDebugReplayMode()
  {
    // Stays in effect until the next reset turns notifications back on.
    m_enable_notifications = false;
  }

  public CRecordProvider()
  {
    // Car and player counts are read only here, so later changes to the global car list do not
    // resize these arrays.
    int racingCarCount = CarList.GetGlobal().GetRacingCarCount();
    m_carinfo = new CRecordProvider.CarInfo[racingCarCount];
    for (int index = 0; index < racingCarCount; ++index)
      m_carinfo[index] = new CRecordProvider.CarInfo();

    int num = CarList.GetGlobal().CountPlayers();
    m_players_damage_report = new NHostData.DamageReport[num];
    for (int index = 0; index < num; ++index)
      m_players_damage_report[index] = new NHostData.DamageReport();

    m_lap_notify = new List<CRecordProvider.PendingLapNotification>(128);
    m_raceover_notify = new List<int>(128);
    // do_reset recreates the entries just built and sets the initial flags and empty queues.
    do_reset();
  }
}
