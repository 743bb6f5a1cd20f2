/*
 * Fills the pit screen's two fuel texts. OnEnable works out the lap lines once, from the race mode
 * and this viewport's focus car. Update then rebuilds both texts every frame: the title gets its
 * line plus the "Est. Fuel After Pit:" label, and the lap text gets its line plus the lap count
 * from the fuel controller's current selection.
 */
using System.Text;
using DORNEMEX;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using TMPro;
using UnityEngine;

public class PittingInfoDisplay : MonoBehaviour, IVisualRequiringViewport
{
  [SerializeField] private FuelPittingOptionsController m_fuel;

  /// <summary>
  /// Reused each frame by setting Length to 0 instead of allocating new builders.
  /// </summary>
  private StringBuilder m_sb_title;
  private StringBuilder m_sb_lap;

  private string m_lap_title_info;
  private string m_lap_lap_info;

  [SerializeField] private TextMeshProUGUI m_title_text;
  [SerializeField] private TextMeshProUGUI m_lap_text;

  private int m_viewport_idx;

  void IVisualRequiringViewport.SetViewportIndex(int viewport_idx) {
    m_viewport_idx = viewport_idx;
  }

  static string get_laps_to_go_title_string(DORNEMEXGameMaster gm, PhysType.LCarStats cs) {
    var race_flag = gm.GetRaceFlag();
    var stage_status = gm.GetStageStatus();

    bool is_stage_yf_active = race_flag == PhysType.RaceFlag.RF_YELLOW_STAGE;

    // Only during a stage yellow with stages enabled does the title name a stage. With
    // stage_status.cur_stage 0, cur_stage is 1 and the text reads "Stage 2 Fuel Estimate:".
    if (stage_status.cfg.IsEnabled() && is_stage_yf_active) {
      int cur_stage = stage_status.cur_stage + 1;

      int total_laps_in_stage = VSLapPanelHelper.GetLapsInStage(cur_stage);
      var laps_to_go_text = $"Stage {cur_stage + 1} Fuel Estimate:";

      return laps_to_go_text;
    } else {
      return VSLapPanelHelper.GetLapsToGoText(VSLapPanelHelper.GetLapsToGo(gm, cs));
    }
  }

  static string get_laps_to_go_lap_string(DORNEMEXGameMaster gm, PhysType.LCarStats cs) {
    var race_flag = gm.GetRaceFlag();
    var stage_status = gm.GetStageStatus();

    bool is_stage_yf_active = race_flag == PhysType.RaceFlag.RF_YELLOW_STAGE;

    if (stage_status.cfg.IsEnabled() && is_stage_yf_active) {
      int cur_stage = stage_status.cur_stage + 1;
      int total_laps_in_stage = VSLapPanelHelper.GetLapsInStage(cur_stage);
      // Shows the lap count of stage cur_stage plus one, so a stage of 20 laps shows 21.
      int laps_to_go = total_laps_in_stage + 1;
      return $"<color=#EBEBEBFF>{laps_to_go} <color=#A0A0A0FF>Lap{StringUtil.PluralSuffix(laps_to_go)}";
    } else {
        return "";
    }
  }

  void get_fuel_display(StringBuilder sb) {
    PhysType.LCarComponentStatus car_status;
    PhysDLL.LMPhysicsGetCarComponentStatus(out car_status, DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx));
    int fuel_laps = m_fuel.GetTotalLapsForCurrentSelection();
    // This count follows the fuel controller's current selection and refreshes every frame, while
    // the lap lines above stay as OnEnable left them.
    sb.AppendFormat("<color=#EBEBEBFF>{0} <color=#A0A0A0FF>Lap{1}", fuel_laps, StringUtil.PluralSuffix(fuel_laps));
  }

  private void Awake() {
    m_sb_title = new StringBuilder(256);
    m_sb_lap = new StringBuilder(256);
  }

  private void Update() {
    if (m_title_text != null) {
      m_sb_title.Length = 0;
      m_sb_title.AppendLine(m_lap_title_info);
      m_sb_title.Append("Est. Fuel After Pit:   ");
      m_title_text.text = m_sb_title.ToString();
    }

    if (m_lap_text != null) {
      m_sb_lap.Length = 0;
      m_sb_lap.AppendLine(m_lap_lap_info);
      get_fuel_display(m_sb_lap);
      m_lap_text.text = m_sb_lap.ToString();
    }
  }

  void OnEnable() {
    // Both lines are cleared first, so Practice and Qualify leave the lap line empty and all other
    // non-race modes leave both lines empty.
    m_lap_title_info = "";
    m_lap_lap_info = "";
    var gm = DORNEMEXGameMaster.GetGlobal();
    var car_stats = gm.GetFocusCarStats(m_viewport_idx);
    switch(PhysDLL.GetRaceMode()) {
      case PhysType.RaceMode.RM_RACE:
        m_lap_title_info = get_laps_to_go_title_string(gm, car_stats);
        m_lap_lap_info = get_laps_to_go_lap_string(gm, car_stats);
        break;
      case PhysType.RaceMode.RM_PRACTICE:
        m_lap_title_info = $"Practice";
        break;
      case PhysType.RaceMode.RM_QUALIFY:
        m_lap_title_info = $"Qualify";
        break;
      default:
        break;
    }


  }
}
