/*
 * Reads and writes each player's preferred driver per league through the IPreferredDriverSaveData
 * store taken from GSProxy, and tags every stored entry with its league. When a league has no
 * entry, one is written using the custom-player persona and that persona's default car appearance,
 * then read back. The indexer, Set, SetDefaultDriver and InvalidatePlayerChoice all act on the
 * league that LeagueManager reports as current.
 */
using DORNEMEX.Types;

namespace DORNEMEX.GameState
{
public class SaveDataPlayerDrivers : ISelectedDrivers
{
	IPreferredDriverSaveData m_sd;
	
	static LeagueId get_current_league()
	{
		return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
	}
	
	void set_default_driver(LeagueId lt, int player_idx)
	{
		PersonaId persona_id = PersonaId.CUSTOM_PLAYER_ID;
		CarAppearanceId appearance_id = CarAppearanceManager.GetDefaultCarAppearanceForPersona(persona_id);
		m_sd.Set(lt, player_idx, new PreferredDriverInfo(persona_id, appearance_id, lt));
	}
	
	public SaveDataPlayerDrivers()
	{
		m_sd = GSProxy.GetPreferredDriverSaveData();
	}
	
	public ISelectedDriverInfo this[int player_idx]
	{
		get { return GetForLeague(get_current_league(), player_idx); }
	}
	
	/// <summary>
	/// Reading can write to save data, because a missing entry is replaced by the default before it
	/// is returned.
	/// </summary>
	public ISelectedDriverInfo GetForLeague(LeagueId lt, int player_idx)
	{		
		PreferredDriverInfo di = m_sd.Get(lt, player_idx);
		if (di == null)
		{
			set_default_driver(lt, player_idx);
			di = m_sd.Get(lt, player_idx);
		}
		
		return di;
	}
	
	public void Set(int player_idx, PersonaId persona, CarAppearanceId appearance)
	{
		LeagueId now = get_current_league();
		m_sd.Set(now, player_idx, new PreferredDriverInfo(persona, appearance, now));
	}
	
	public void SetDefaultDriver(int player_idx)
	{
		set_default_driver(get_current_league(), player_idx);
	}
	
	/// <summary>
	/// Resetting to the default persona here is what QuickRacePersonaList relies on to replace a
	/// persona it rejects.
	/// </summary>
	public void InvalidatePlayerChoice(int player_idx)
	{
		set_default_driver(get_current_league(), player_idx);
	}
	
}

}
