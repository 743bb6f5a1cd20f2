/*
 * Holds a player profile's saved progress and preferences and gives them to MemCardSystem as two
 * blocks. The game-year-agnostic block holds settings, garage setups, stats and unlocks. The
 * game-year-dependent block holds track records, setup choices, trophy counts, paint kits and
 * per-player preferred drivers. While in use, track records and setup selections live in
 * dictionaries keyed by league, track and player; they are flattened into lists only when the
 * dependent block is requested for saving, and loading rebuilds the dictionaries from those lists.
 * Track getters create missing entries on demand, and paint-kit calls choose the career or custom
 * list from the texture builder's current mode.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.Utility;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.UI.TextureBuilder;

namespace DORNEMEX.GameState
{


public class PlayerState : IMemCardSavable, IPreferredDriverSaveData
{
	/// <summary>
	/// Wraps the given list by reference, so additions land in that list; PlayerState passes the
	/// agnostic block's unlocks list, which makes unlocks part of that block's save data. A null
	/// list is ignored and leaves m_unlocks null.
	/// </summary>
	public class UnlockList
	{
		List<string> m_unlocks;
		
		bool set_list(List<string> ul)
		{
			if (ul == null) return false;
			m_unlocks = ul;
			return true;
		}
		
		public UnlockList(List<string> ul)
		{
			set_list(ul);
		}
		
		public bool HasUnlock(string u)
		{
			return m_unlocks.Contains(u);
		}
		
		public void AddUnlock(string u)
		{
			// Skips ids already present, so each unlock appears at most once.
			if (!HasUnlock(u)) m_unlocks.Add(u);
		}
	}

	const int MEMCARD_VERSION = 80;

	GarageSetupWarehouse m_garage_warehouse;
	Dictionary<TrackKey, TrackRecord> m_track_records;
	Dictionary<TrackKey, int> m_track_setup_selection;
	UnlockList m_unlock_list;
	Settings m_settings;
	SettingsAddenda m_settings_addenda;
	
	/// <summary>
	/// The dependent block is live state: trophy counts, the intro flag, driver state, preferred
	/// drivers and paint kits are read and written on it directly, while track records and setup
	/// selections are copied into it only at save time.
	/// </summary>
	PlayerStateMemcardBlock m_save;
	PlayerStateGameYearAgnosticMemcardBlock m_save_gy_agnostic;
	
	[Serializable]
	class PlayerStateGameYearAgnosticMemcardBlock
	{
		/// <summary>
		/// These two fields are filled from m_settings and m_garage_warehouse only in
		/// GetSaveDataGameYearAgnostic, just before the block is handed out.
		/// </summary>
		public object settings_data;
		public object garage_warehouse;		
		public GameYearAgnosticStats gy_agnostic_stats;
		public List<string> unlocks;
	}
		
	[Serializable]
	class PerPlayerData
	{
		public PreferredDriverInfoForPlayer preferred_di;
		
		public PerPlayerData()
		{
			preferred_di = new PreferredDriverInfoForPlayer();
		}
	}
	
	[Serializable]
	class PlayerStateMemcardBlock
	{
		public List<TrackRecordKeyValuePair> track_records = new List<TrackRecordKeyValuePair>();
		public List<TrackSetupSelectionKeyValuePair> track_setup_selections = new List<TrackSetupSelectionKeyValuePair>();
		public int trophy_count = 0;
		public int sprint_cup_count = 0;
		public bool has_shown_intro = false;
		public float challenge_completion = 0.0f;
		public MyDriverState my_driver_state = MyDriverState.CreateDefault();
		public PerPlayerData[] per_player_data;
		public List<TextureBuilder.PaintKitDefinition> custom_pkd;
		public List<TextureBuilder.PaintKitDefinition> career_pkd;
		
		public PlayerStateMemcardBlock()
		{
			// Two per-player slots, matching the player indexes used by the preferred-driver Get
			// and Set.
			per_player_data = new PerPlayerData[2];
			for (int i = 0; i < per_player_data.Length; ++i) per_player_data[i] = new PerPlayerData();
			custom_pkd = new List<TextureBuilder.PaintKitDefinition>();
			career_pkd = new List<TextureBuilder.PaintKitDefinition>();
		}
	}

	/// <summary>
	/// Replaces all dependent state with empty dictionaries and a fresh block; used at construction
	/// and when the memory-card system resets dependent data.
	/// </summary>
	void init_game_year_dependent()
	{
		m_track_records = new Dictionary<TrackKey, TrackRecord>();
		m_track_setup_selection = new Dictionary<TrackKey, int>();
		m_save = new PlayerStateMemcardBlock();
	}

	void init_game_year_agnostic()
	{
		m_settings = new Settings();
		m_garage_warehouse = new GarageSetupWarehouse("Custom");
		m_save_gy_agnostic = new PlayerStateGameYearAgnosticMemcardBlock();
		m_save_gy_agnostic.gy_agnostic_stats = new GameYearAgnosticStats();
		m_save_gy_agnostic.unlocks = new List<string>();
		// Binding the UnlockList to the new block's list keeps m_unlock_list and the saved unlocks
		// the same object.
		m_unlock_list = new UnlockList(m_save_gy_agnostic.unlocks);
	}	
	
	/// <summary>
	/// Adds an empty TrackRecord the first time a league, track and player triple is seen.
	/// </summary>
	void ensure_track_records_for_track_exists(LeagueId league, TrackId track_id, int player_idx)
	{
		TrackKey key = new TrackKey(league, track_id, player_idx);
		if (!m_track_records.ContainsKey(key))
		{
			m_track_records.Add(key, new TrackRecord());
		}
	}
	
	int get_default_setup_idx()
	{
		return 4;
	}
	
	/// <summary>
	/// A track with no stored choice gets the default setup index 4.
	/// </summary>
	void ensure_setup_selection_for_track_exists(LeagueId league, TrackId track_id, int player_idx)
	{
		TrackKey key = new TrackKey(league, track_id, player_idx);
		if (!m_track_setup_selection.ContainsKey(key))
		{
			int def = get_default_setup_idx();
			m_track_setup_selection.Add(key, def);
		}
	}
	
	public PlayerState ()
	{
		init_game_year_dependent();
		init_game_year_agnostic();
		m_settings_addenda = new SettingsAddenda();
		// Registration comes last, after every field that the save and load callbacks use has been
		// created.
		MemCardSystem.RegisterSavable("PlayerState", MEMCARD_VERSION, 0, this);
	}
	
	PreferredDriverInfo IPreferredDriverSaveData.Get(LeagueId lt, int player_idx)
	{
		// Preferred drivers live in the dependent block, so they are saved, loaded and reset with
		// the game-year data.
		return m_save.per_player_data[player_idx].preferred_di.GetForLeague(lt);
	}
	
	void IPreferredDriverSaveData.Set(LeagueId lt, int player_idx, PreferredDriverInfo di)
	{
		m_save.per_player_data[player_idx].preferred_di.SetForLeague(lt, di);
	}
	
	public PhysType.CameraTypeEnum GetCameraForPlayer(int player_idx)
	{		
		return GetPerPlayerSettingsData(player_idx).cameraType;
	}
	
	public void SetCameraForPlayer(int player_idx, PhysType.CameraTypeEnum ct)
	{
		GetPerPlayerSettingsData(player_idx).cameraType = ct;
	}
	
	
	List<TextureBuilder.PaintKitDefinition> get_pkdef_list(bool is_career_mode)
	{
		if (is_career_mode)	return m_save.career_pkd;
		
		return m_save.custom_pkd;		
	}
	
	/// <summary>
	/// Stores src itself in the current mode's list: it replaces the entry with the same chassis,
	/// or is appended when there is none.
	/// </summary>
	public void SetPaintKitDefinition(TextureBuilder.PaintKitDefinition src)
	{
		bool in_career_mode = TextureBuilder.Instance.IsInCareerMode();
		List<TextureBuilder.PaintKitDefinition> pk_defs = get_pkdef_list(in_career_mode);
		
		int index = pk_defs.FindIndex(p => p.chassis == src.chassis);
		if (index < 0)
		{
			pk_defs.Add(src);
		}
		else
		{
			pk_defs[index] = src;
		}
	}

	/// <summary>
	/// Spreads src's paint kit over every chassis in the current mode's list. The entry with src's
	/// chassis becomes src itself. Every other entry becomes a new copy of src that keeps its own
	/// chassis; its decals come from the old entry in career mode, or from CopyDecals given the old
	/// entry's decal count in custom mode. Afterward, each valid league's chassis still missing
	/// from the list gets a copy built the same way, starting from a default definition or the
	/// chassis's starting decal count.
	/// </summary>
	public void SetPaintKitDefinitionOnAllSeries(TextureBuilder.PaintKitDefinition src)
	{
		bool in_career_mode = TextureBuilder.Instance.IsInCareerMode();
		List<TextureBuilder.PaintKitDefinition> pk_defs = get_pkdef_list(in_career_mode);
		
		int found_index = pk_defs.FindIndex(p => p.chassis == src.chassis);
		
		for (int i = 0; i < pk_defs.Count; ++i)
		{
			if (i == found_index)
			{
				pk_defs[i] = src;
			}
			else
			{						
				TextureBuilder.PaintKitDefinition copy_from = pk_defs[i];
				TextureBuilder.PaintKitDefinition dest = new TextureBuilder.PaintKitDefinition();
				dest.CopyPaintKitDefinition(src);
				dest.chassis = copy_from.chassis;
				
				if (in_career_mode)
				{
					dest.CopyCareerDecals(copy_from, src);
				}
				else
				{
					dest.CopyDecals(copy_from.decals.Count, src.decals); 
				}
				dest.ValidateAfterCopy();
				pk_defs[i] = dest;
			}
		}
		
		// Appending after the loop keeps src from being rewritten as one of the other entries.
		if (found_index < 0)
		{			
			pk_defs.Add(src);
		}
		
		LeagueManager.ForAllValidLeagues(lt => {
			IChassisInfo chassis = LeagueManager.GetChassisForLeague(lt);
			// src's chassis is already in the list by now, so only chassis missing from the list
			// receive a new copy.
			if (pk_defs.FindIndex(p => p.chassis == chassis.id) < 0)
			{				
				TextureBuilder.PaintKitDefinition dest = new TextureBuilder.PaintKitDefinition();
				dest.CopyPaintKitDefinition(src);
				dest.chassis = chassis.id;
				
				if (in_career_mode)
				{
					dest.CopyCareerDecals(TextureBuilder.PaintKitDefinition.MakeDefault(chassis.id), src);
				}
				else
				{
					dest.CopyDecals(chassis.GetMiscData().GetStartingPaintkitDecalIndexes().Length, src.decals); 
				}
				dest.ValidateAfterCopy();
				pk_defs.Add(dest);				
			}
		});			
	}
	
	/// <summary>
	/// Returns a definition in every case: a missing chassis gets one built from its default
	/// manufacturer, and that definition is stored so later calls return the same object.
	/// </summary>
	public TextureBuilder.PaintKitDefinition GetPaintKitDefinition(ChassisId chassis)
	{
		List<TextureBuilder.PaintKitDefinition> pk_defs = get_pkdef_list(TextureBuilder.Instance.IsInCareerMode());
		
		int index = pk_defs.FindIndex(p => p.chassis == chassis);
		if (index < 0)
		{
			IChassisInfo chassis_info = ChassisManager.GetChassisInfo(chassis);
			TextureBuilder.PaintKitDefinition new_def = new TextureBuilder.PaintKitDefinition(chassis_info.GetDefaultManufacturer().id, chassis);
			
			pk_defs.Add(new_def);
			return new_def;
		}
		else
		{
			return pk_defs[index];
		}
	}
	
	/// <summary>
	/// Sums over every league and track entry for the player, including empty entries that
	/// GetTrackRecord created on first read.
	/// </summary>
	public int GetPlayerTotalRacesAcrossLeagues(int player_idx)
	{
		int result = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if (player_idx == kp.Key.player_idx)
			{
				result += kp.Value.races;
			}
		}
		return result;
	}
	
	public int GetPlayerTotalMultiplayerRaces(int player_idx)
	{
		int result = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if (player_idx == kp.Key.player_idx)
			{
				result += kp.Value.mp_races;
			}
		}		
		return result;
	}
	
		public int GetPlayerTotalWinsAcrossLeagues(int player_idx)
	{
		int result = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if (player_idx == kp.Key.player_idx)
			{
				result += kp.Value.wins;
			}
		}
		return result;
	}
	
	/// <summary>
	/// For each of practice, qualify and race, only the highest difficulty index from 0 to 4 with a
	/// beaten goal or a win counts, and it is worth index + 1. One bonus point is added when
	/// tr.wins is greater than the per-difficulty wins summed. Example: practice goals beaten at 1
	/// and 3, qualify never, race wins only at 2 (3 of them), tr.wins 5 gives 4 + 3 + 1 = 8.
	/// per_difficulty needs at least five entries.
	/// </summary>
	public int GetTotalMedalsAtTrackRecord(TrackRecord tr )
	{
		int result = 0;
		int track_wins = 0;
		int awarded_practice_medal = -1; // 4 is gold
		int awarded_qualify_medal = -1; // 4 is gold
		int awarded_race_medal = -1; // 4 is gold
		for (int difficulty_idx = 0; difficulty_idx <= 4; ++difficulty_idx)
		{
			track_wins += tr.per_difficulty[difficulty_idx].wins;
			
			if (tr.per_difficulty[difficulty_idx].wins > 0)
			{
				awarded_race_medal = difficulty_idx;
			}
			
			if (tr.per_difficulty[difficulty_idx].practice_goal_beaten)
			{
				awarded_practice_medal = difficulty_idx;
			}
			
			if (tr.per_difficulty[difficulty_idx].qualify_goal_beaten)
			{
				awarded_qualify_medal = difficulty_idx;
			}
		}
		
		if ( awarded_practice_medal >= 0 )
			result+= awarded_practice_medal + 1;
		if ( awarded_qualify_medal >= 0 )
			result+= awarded_qualify_medal + 1;
		if ( awarded_race_medal >= 0 )
			result+= awarded_race_medal + 1;
		
		// checking for multiple wins at a single track just once
		if (track_wins < tr.wins)
		{
			result++;
		}	

		return result;
	}

	public int GetPlayerTotalMedalsAcrossLeagues(int player_idx)
	{
		int result = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if (player_idx == kp.Key.player_idx)
			{
				result += GetTotalMedalsAtTrackRecord(kp.Value);
			}
		}
		return result;		
	}
	
	public int GetPlayerTotalMultiplayerWins(int player_idx)
	{
		int result = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if (player_idx == kp.Key.player_idx)
			{
				result += kp.Value.mp_wins;
			}
		}
		return result;
	}
	
	
	public int GetPlayerTotalTopTensAcrossLeagues(int player_idx)
	{
		int result = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if (player_idx == kp.Key.player_idx)
			{
				result += kp.Value.top_tens;
			}
		}
		return result;
	}

	/// <summary>
	/// Tracks rated 0 or below are left out of both the sum and the count, and the division
	/// truncates: ratings 3, 4 and 0 give 7 / 2 = 3. A player with no rated tracks gets 0.
	/// </summary>
	public int GetAverageRatingAtAllTracksAcrossLeagues(int player_idx)
	{
		int track_count = 0;
		int total_rating = 0;
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			if ( player_idx == kp.Key.player_idx && kp.Value.rating > 0 )
			{
				track_count++;
				total_rating += kp.Value.rating;
			}
		}
		if ( track_count > 0 )	
		{
			return total_rating / track_count;
		}
		else
		{
			return 0;
		}
	}
	
	/// <summary>
	/// Reading creates an empty record on first access, so the entry is then saved and counted by
	/// the totals.
	/// </summary>
	public TrackRecord GetTrackRecord(LeagueId league, TrackId track_id, int player_idx)
	{
		ensure_track_records_for_track_exists(league,track_id, player_idx);
		return m_track_records[new TrackKey(league, track_id, player_idx)];
	}
    
	/// <summary>
	/// An unseen track returns the default setup index and stores it.
	/// </summary>
	public int GetTrackSetupSelection(LeagueId league, TrackId track_id, int player_idx)
	{
		ensure_setup_selection_for_track_exists(league,track_id, player_idx);
		return m_track_setup_selection[new TrackKey(league, track_id, player_idx)];
	}
	
	public void SetTrackSetupSelection(LeagueId league, TrackId track_id, int player_idx, int setup_idx)
	{
		ensure_setup_selection_for_track_exists(league,track_id, player_idx);
		m_track_setup_selection[new TrackKey(league, track_id, player_idx)] = setup_idx;
	}
	
    public Settings.Data GetSettingsData()
    {
        return m_settings.Get();
    }
    
    public Settings.PerPlayerSettings GetPerPlayerSettingsData(int player_idx)
    {
        return GetSettingsData().perPlayerSettings[player_idx];
    }
    
    public SettingsAddenda GetSettingsAddenda()
    {
        return m_settings_addenda;
    }
    
	public MyDriverState GetMyDriverState()
	{
		return m_save.my_driver_state;
	}
	
	public GameYearAgnosticStats GetGameYearAgnosticStats()
	{
		return m_save_gy_agnostic.gy_agnostic_stats;
	}
	
	public UnlockList GetUnlockList()
	{
		return m_unlock_list;
	}
	
	public bool GetHasShownIntro()
	{
		return m_save.has_shown_intro;
	}
	
	public void SetHasShownIntro(bool shown)
	{
		m_save.has_shown_intro = shown;
	}
	
	public float GetChallengeCompletion()
	{
		return m_save.challenge_completion;
	}
	
	public void SetChallengeCompletion(float new_value)
	{
		m_save.challenge_completion = DORNEMEXMath.Max(m_save.challenge_completion, new_value);
	}
	
	public void SetTrophyCount(int trophy_cnt)
	{
		m_save.trophy_count = trophy_cnt;
	}
	
	public int GetTrophyCount()
	{
		return m_save.trophy_count;
	}
	
	public void SetSprintCupCount(int trophy_cnt)
	{
		m_save.sprint_cup_count = trophy_cnt;
	}
	
	public int GetSprintCupCount()
	{
		return m_save.sprint_cup_count;
	}	
	
	public GarageSetupWarehouse GetGarageSetupWarehouse()
	{
		return m_garage_warehouse;
	}

	/// <summary>
	/// Demo builds count as verified. Otherwise nothing is verified until the platform user has
	/// begun; after that, the platform's age gate decides when the platform has one, and the flag
	/// stored in settings decides when it does not.
	/// </summary>
	public bool IsAgeVerified()
	{
		if (Policy.IsDemoBuild()) return true;
		
		if (PlatformProxy.hasUserBegun)
		{
			IPlatformAgeGate ag = PlatformProxy.platformUserFeatures.GetAgeGate();
            if (ag.PlatformHasAgeGate())
            {
                return ag.PlayerAgeIsVerified();
            }
            else
            {
                return m_settings.Get().playerAgeIsVerified;
            }
            
		}
		return false; // Assume kiddo is not verified at startup.
	}
	
	// Interface IMemCardSavable
	void IMemCardSavable.ResetSaveDataGameYearAgnostic()
	{
		init_game_year_agnostic();
	}
		
	void IMemCardSavable.ResetSaveDataGameYearDependent()
	{
		init_game_year_dependent();
	}
	
	/// <summary>
	/// The garage and settings snapshots are refreshed into the block before it is returned,
	/// because those objects keep their own state between saves.
	/// </summary>
	object IMemCardSavable.GetSaveDataGameYearAgnostic()
	{
		m_save_gy_agnostic.garage_warehouse = m_garage_warehouse.GetGarageSaveData();
		m_save_gy_agnostic.settings_data = m_settings.GetSaveData();
		
		return m_save_gy_agnostic;
	}
	
	/// <summary>
	/// Both lists are cleared and rebuilt from the dictionaries on each call, so repeated saves do
	/// not duplicate entries.
	/// </summary>
	object IMemCardSavable.GetSaveDataGameYearDependent()
	{
		m_save.track_records.Clear();
		foreach (KeyValuePair<TrackKey, TrackRecord> kp in m_track_records)
		{
			m_save.track_records.Add(new TrackRecordKeyValuePair(kp.Key, kp.Value));
		}
		
		m_save.track_setup_selections.Clear();
		foreach (KeyValuePair<TrackKey, int> kp in m_track_setup_selection)
		{
			m_save.track_setup_selections.Add(new TrackSetupSelectionKeyValuePair(kp.Key, kp.Value));
		}
		
		return m_save;
	}
	
	List<string> IMemCardSavable.GetRequiredUniqueUnlockableIds()
	{
		return null; // nothing required.
	}
		
	/// <summary>
	/// Returns false when o is null, when the garage or settings reject their data, or when unlocks
	/// is missing; in those cases m_save_gy_agnostic is not replaced. On success a new UnlockList
	/// wraps the loaded list so that unlocks keep writing into the saved block.
	/// </summary>
	bool IMemCardSavable.NotifyLoadGameYearAgnostic(object o)
	{
		if (o == null) return false;
		
		PlayerStateGameYearAgnosticMemcardBlock temp_save = o as PlayerStateGameYearAgnosticMemcardBlock;
		if (!m_garage_warehouse.NotifyGarageLoad(temp_save.garage_warehouse)) return false;
		if (!m_settings.NotifyLoad(temp_save.settings_data)) return false;
		if (temp_save.unlocks == null) return false;
		
		m_unlock_list = new UnlockList(temp_save.unlocks);
		 
		m_save_gy_agnostic = temp_save; // good
		
		return true;
	}
	
	/// <summary>
	/// The dictionaries are cleared and then filled entry by entry; a later key overwrites an equal
	/// earlier one. m_save is replaced only after every entry in both lists has a track id.
	/// </summary>
	bool IMemCardSavable.NotifyLoadGameYearDependent(object o)
	{
		if (o == null) return false;
		
		PlayerStateMemcardBlock temp_save = o as PlayerStateMemcardBlock;
		
		m_track_records.Clear();
		for (int i = 0; i < temp_save.track_records.Count; ++i)
		{
			TrackRecordKeyValuePair data = temp_save.track_records[i];
			if (data.key.track_id == null) return false;
			m_track_records[data.key] = data.value;
		}
		
		m_track_setup_selection.Clear();
		for (int i = 0; i < temp_save.track_setup_selections.Count; ++i)
		{
			TrackSetupSelectionKeyValuePair data = temp_save.track_setup_selections[i];
			if (data.key.track_id == null) return false;
			m_track_setup_selection[data.key] = data.value;
		}
		
		m_save = temp_save; // good
		
		return true;
	}
}
	
}
