/*
 * Builds the quick-race player personas from the saved preferred drivers for the current league
 * and passes them to ChampionshipPersonaList.UpdatePlayerSelection. A saved persona that is
 * neither the custom-player id nor found in the league's persona list is reset to the default
 * before it is used. A selection change writes to save data first and then refreshes that player,
 * and a league change refreshes all players.
 */
using DORNEMEX.GameData;

namespace DORNEMEX.GameState
{
public class QuickRacePersonaList : ChampionshipPersonaList, ISelectedDrivers
{
	SaveDataPlayerDrivers m_savedata_players;
	PersonaId[] m_base_persona_id;
	
	static bool is_valid_base_persona(PersonaId base_persona)
	{
		if (base_persona == PersonaId.CUSTOM_PLAYER_ID) return true;
		
		return GameDataManager.GetLeagueData().personaList.GetById(base_persona) != null;
	}
	
	void update_player_persona(int player_idx)
	{
		ISelectedDriverInfo info = m_savedata_players[player_idx];
		
		if (!is_valid_base_persona(info.base_persona_id))
		{
			// If our initial selection is invalid, clear savedata and try again
			m_savedata_players.InvalidatePlayerChoice(player_idx);
			// InvalidatePlayerChoice stores the custom-player persona, which is_valid_base_persona
			// always accepts, so the value read again needs no second check.
			info = m_savedata_players[player_idx];
		}
		
		m_base_persona_id[player_idx] = info.base_persona_id;
	}

	void update_player_personas()
	{
		for (int i = 0; i < m_base_persona_id.Length; ++i)
		{
			update_player_persona(i);
		}
		UpdatePlayerSelection(m_base_persona_id);
	}
	
	public QuickRacePersonaList(int player_count)
	{
		m_savedata_players = new SaveDataPlayerDrivers();
		m_base_persona_id = new PersonaId[player_count];		
		update_player_personas();
	}
	
	ISelectedDriverInfo ISelectedDrivers.this[int player_idx]
	{
		get { return m_savedata_players[player_idx]; }
	}

	ISelectedDriverInfo ISelectedDrivers.GetForLeague(LeagueId t, int player_idx)
	{
		return m_savedata_players.GetForLeague(t, player_idx);
	}
	
	void ISelectedDrivers.Set(int player_idx, PersonaId base_persona_id, CarAppearanceId appearance)
	{
		m_savedata_players.Set(player_idx, base_persona_id, appearance);
		update_player_persona(player_idx);
		// Passes the whole array, so the base class always receives every player's current
		// persona, not only the one that changed.
		UpdatePlayerSelection(m_base_persona_id);
	}

	public void OnLeagueChanged()
	{
		update_player_personas();
	}
}

}
