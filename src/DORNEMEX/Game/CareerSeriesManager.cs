/*
 * Holds one career season's progress bundle and keeps the player's car appearance consistent with
 * the league's persona list. The constructor builds the SeasonProgress and NotifyLoad restores it.
 * Both reset a transferred appearance to the career id when its persona is not in the league's
 * career list, and only then connect the view models. GetSaveData and NotifyLoad exchange a
 * CareerSeriesManagerSaveable that holds the empty Data object and the season progress save data.
 */
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Types;

namespace DORNEMEX.Game {
public class CareerSeriesManager
{
  public SeasonProgress GetSeasonProgress()
  {
    return m_mod_data.seasonProgressBundle.GetSeasonProgress();
  }

  public ISeasonProgressViewModel GetSeasonProgressViewModel()
  {
    return m_mod_data.seasonProgressBundle.GetSeasonProgressViewModel();
  }

  public ISeasonProgressPlayerViewModel GetSeasonProgressPlayerViewModel()
  {
    return m_mod_data.seasonProgressBundle.GetSeasonProgressPlayerViewModel();
  }

  public void DisconnectViewModels()
  {
    m_mod_data.seasonProgressBundle.DisconnectViewModels();
  }

  public bool AreViewModelsConnected()
  {
    return m_mod_data.seasonProgressBundle.AreViewModelsConnected();
  }

  private LeagueId get_league()
	{
		return m_mod_data.seasonProgressBundle.GetSeasonProgress().GetSeasonInfo().leagueType;
	}

  /// <summary>
  /// Looks up the persona behind the player's appearance and, if it is not in the league's career
  /// persona list, resets the appearance to CAREER_ID; a null persona leaves it unchanged.
  /// </summary>
  private void fixup_replacement_driver(SeasonProgress season_progress, LeagueId league)
  {
    IPersonaList     car_set = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league).careerPersonaList;

    PersonaId replacement = CarAppearanceManager.GetPersonaForCarAppearance(season_progress.GetPlayerCarAppearanceId());
    if (replacement != null && !car_set.ContainsId(replacement)) // If the replacement driver is not in the series
    {
      season_progress.SetPlayerCarAppearanceId(CarAppearanceId.CAREER_ID);
    }
  }

  public CareerSeriesManager(LeagueId league_type, ISeasonInfo season_info, CarAppearanceId next_season_car)
	{
		// A transfer car applies only when the id is set and differs from CAREER_ID; a null id or
		// CAREER_ID builds the plain league list.
		bool use_transfer_car = (next_season_car != null) && (next_season_car != CarAppearanceId.CAREER_ID);
		CareerPersonaList   car_set = (use_transfer_car) ? new CareerPersonaList(league_type, next_season_car) : new CareerPersonaList(league_type);
    SeasonProgress season_progress = new SeasonProgress(season_info, car_set, global::PersonaId.CAREER_PERSONA_ID, next_season_car);
    m_mod_data.seasonProgressBundle = new SeasonProgressBundle(season_progress);
    if (use_transfer_car)
    {
      fixup_replacement_driver(season_progress, league_type);
    }
		m_mod_data.seasonProgressBundle.ConnectViewModels();
	}

  public LeagueId GetLeague()
	{
		return get_league();
	}

	public bool NotifyLoad(object data)
	{
        CareerSeriesManagerSaveable saveable = data as CareerSeriesManagerSaveable;
		// Any other payload type is rejected before any state changes.
		if (saveable == null)
		{
			return false;
		}

		m_data = saveable.data;

		// A failed season-progress load returns false with the view models still connected and
		// m_data already replaced.
		if (!m_mod_data.seasonProgressBundle.GetSeasonProgress().NotifyLoad(saveable.seasonProgress))
		{
			return false;
		}
		// View models are disconnected around the fixup and reconnected afterwards.
		m_mod_data.seasonProgressBundle.DisconnectViewModels();
    SeasonProgress season_progress = m_mod_data.seasonProgressBundle.GetSeasonProgress();

    CarAppearanceId transfer_car = season_progress.GetPlayerCarAppearanceId();
    bool use_transfer_car = (transfer_car != null) && (transfer_car != CarAppearanceId.CAREER_ID);

    LeagueId league = get_league();
    if (use_transfer_car)
    {
      fixup_replacement_driver(season_progress, league);
    }

		m_mod_data.seasonProgressBundle.ConnectViewModels();

		return true;
	}

	public object GetSaveData()
	{
		CareerSeriesManagerSaveable saveable = new CareerSeriesManagerSaveable();
		saveable.data = m_data;
		saveable.seasonProgress = m_mod_data.seasonProgressBundle.GetSeasonProgress().GetSaveData();
		return saveable;
	}


  /// <summary>
  /// Has no fields and round-trips through save data unchanged.
  /// </summary>
  class Data
  {
  }
  private Data m_data = new Data();

  class ModData
  {
    public SeasonProgressBundle seasonProgressBundle;
  }
  private ModData m_mod_data = new ModData();

	class CareerSeriesManagerSaveable
	{
		public Data data;
    /// <summary>
    /// Holds whatever SeasonProgress.GetSaveData returned, which is handed back to its NotifyLoad.
    /// </summary>
    public object seasonProgress;
  }
}

}
