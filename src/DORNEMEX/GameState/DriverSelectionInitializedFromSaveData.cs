/*
 * Keeps an in-memory copy of each player's preferred driver for every league, built from save data
 * through SaveDataPlayerDrivers for two player slots. The constructor and OnLeagueChanged both
 * rebuild the whole copy, and SaveDataPlayerDrivers fills in a default driver for any league that
 * has none. The indexer reads for the current league. Set changes only this copy, so a later
 * OnLeagueChanged rebuilds from save data and drops the change.
 */
using System.Collections.Generic;
using DORNEMEX.GameData;

namespace DORNEMEX.GameState
{
public class DriverSelectionInitializedFromSaveData : ISelectedDrivers
{
	PreferredDriverInfoForPlayer[] m_player_driver;
	
	static LeagueId get_current_league()
	{
		return LeagueManager.GetCurrentLeagueId();
	}
	
	void init_from_savedata()
	{
		List<LeagueId> leagues = LeagueManager.GetOrderedLeagues();
		SaveDataPlayerDrivers savedata_drivers = new SaveDataPlayerDrivers();

		for (int player_idx = 0; player_idx < m_player_driver.Length; ++player_idx)
		{
			PreferredDriverInfoForPlayer pdi = new PreferredDriverInfoForPlayer();
			
			for (int j = 0; j < leagues.Count; ++j)
			{
				LeagueId league = leagues[j];
				ISelectedDriverInfo di = savedata_drivers.GetForLeague(league, player_idx);
				// A new PreferredDriverInfo tagged with the league is stored, so the copy holds
				// its own object rather than the one returned from save data.
				PreferredDriverInfo s_di = new PreferredDriverInfo(di.base_persona_id, di.appearance_id, league);
				pdi.SetForLeague(league, s_di);
			}
			
			m_player_driver[player_idx] = pdi;
		}
	}
	
	public DriverSelectionInitializedFromSaveData()
	{
		// Two player slots; player indexes must be 0 or 1, or the array lookups throw.
		m_player_driver = new PreferredDriverInfoForPlayer[2]; 
		init_from_savedata();
	}
	
	public void OnLeagueChanged()
	{
		init_from_savedata();
	}
	
	ISelectedDriverInfo ISelectedDrivers.this[int i]
	{
		get { return ((ISelectedDrivers)this).GetForLeague(get_current_league(), i);  }
	}
	
	ISelectedDriverInfo ISelectedDrivers.GetForLeague(LeagueId lt, int player_idx)
	{
		return m_player_driver[player_idx].GetForLeague(lt);
	}
	
	void ISelectedDrivers.Set(int player_idx, PersonaId p, CarAppearanceId c)
	{
		LeagueId now = get_current_league();
		m_player_driver[player_idx].SetForLeague(now, new PreferredDriverInfo(p, c, now));
	}	
}

}
