/*
 * Keeps a fixed array of championship slots, one per entry in the game data's default season slot
 * list, and acts as the game state for championship mode. It does this by pointing its delegate at
 * either a placeholder PreSelectionState or the game state of the selected slot's championship.
 * Starting, selecting, clearing and deleting championships move the current slot index and swap
 * the delegate together. Each slot carries cached peek stats so menus can preview a saved
 * championship without its season data being loaded. The memory-card hooks save in-progress slots
 * with those stats and the track settings, and on load restore peek stats first, then track
 * settings, then each slot's championship state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.GameState;
using DORNEMEX;

/// <summary>
/// A GameStateProvider implementation for use in championship mode.
/// Has a championship peekable, for management of saved championships from
/// the championship mode main menu.
///
/// Supports championships being saved to a memory card, which the user
/// can then select from the displayed previews (championship "slots") to load/continue.
/// </summary>
public class ChampionshipStateProvider : GameStateDelegator, DORNEMEX.Utility.MemCard.IMemCardSavable, IChampionship
{
	/// <summary>
	/// Passed to the memory-card system at registration, together with the registration name and
	/// this instance.
	/// </summary>
	private const int MEMCARD_VERSION = 1;

	/// <summary>
	/// One entry per default season slot; entries are structs, so fields are changed through the
	/// array element (m_championships[i].field = ...) and not through a local copy.
	/// </summary>
	private ChampionshipSeasonSlot[] m_championships;
	/// <summary>
	/// -1 marks no selected championship; otherwise this indexes m_championships, and update_header
	/// and the current-state getter read the slot at this index.
	/// </summary>
	private int m_current_season_slot_idx;


	/// <summary>
	/// The base constructor installs a PreSelectionState first, so the GetGameDataProvider call
	/// behind get_default_season_slot_list has a state to forward to when the slot array is sized.
	/// </summary>
	public ChampionshipStateProvider()
		: base(new PreSelectionState())
	{
		m_championships = new ChampionshipSeasonSlot[get_default_season_slot_list().Count];

		// Fills every slot with its default season and no championship state;
		// reset_slot_to_default reads the default list at the same index, so the array length must
		// match that list.
		reset_all_slots_to_default();

		DORNEMEX.Utility.MemCard.MemCardSystem.RegisterSavable("ChampionshipStateProvider", MEMCARD_VERSION, 0, this);
	}

	/// <summary>
	/// Only creates the slot's ChampionshipState; the current slot index, the delegate state and
	/// the peek stats stay as they were until the slot is selected.
	/// </summary>
	public void BeginChampionship(int season_slot_idx, SeasonId season_id,  PersonaId base_persona_id, CarAppearanceId appearance_id)
	{
		begin_championship(season_slot_idx, season_id, base_persona_id, appearance_id);
	}

	public ChampionshipState GetChampionshipState(int season_slot_idx)
	{
		validate_season_slot(season_slot_idx);
		return m_championships[season_slot_idx].championshipState;
	}

	// does not cache anything
	DORNEMEX.ChampionshipPeekStats IChampionship.PeekAtChampionshipStats(int season_slot_idx)
	{
		validate_season_slot(season_slot_idx);
		return m_championships[season_slot_idx].peekableStats;
	}


	/// <summary>
	/// Returns null when no slot is selected, and also when the selected slot holds no
	/// championship.
	/// </summary>
	ChampionshipState IChampionship.GetCurrentChampionshipState()
	{
		if ( m_current_season_slot_idx == -1)
		{
			return null;
		}
		return m_championships[m_current_season_slot_idx].championshipState;
	}

	void IChampionship.DeleteChampionship(int season_slot_idx)
	{
		// It is likely we are going to deconstruct parts of that which we are about to completely delete!
		ChampionshipState cs = ((IChampionship)this).GetCurrentChampionshipState();
		// The view models of whichever championship is current are disconnected, even when a
		// different slot is being deleted.
		if ( cs != null)
		{
			cs.DisconnectViewModels();
		}
		validate_season_slot(season_slot_idx);
		// Empty slots are left untouched, but the selection is still cleared below.
		if (m_championships[season_slot_idx].championshipState != null )
		{
			// If we are deleting currently selected championship, then we must definitely change the state as well
			// state will be stale
			if ( m_current_season_slot_idx == season_slot_idx )
			{
				SetState(new PreSelectionState());
			}
			// Puts the slot back to its default season with zeroed peek stats, so menus show it as
			// empty.
			reset_slot_to_default(season_slot_idx);
		}
		// The selection is cleared whichever slot was deleted, so callers must select again before
		// update_header can run.
		m_current_season_slot_idx = -1;
	}

	/// <summary>
	/// Coroutine; the slot must hold a championship, since its game state is dereferenced. The
	/// delegate is swapped before the car appearance is awaited, so game state queries already
	/// reach the chosen championship while the yield is pending. View models are reconnected and
	/// the header is refreshed only after the yield finishes.
	/// </summary>
	IEnumerator IChampionship.SetCurrentChampionship(int season_slot_idx)
	{
		validate_season_slot(season_slot_idx);
		m_current_season_slot_idx = season_slot_idx;
		SetState(m_championships[season_slot_idx].championshipState.gameState);


		ISeasonProgress season_progress = m_championships[season_slot_idx].championshipState.gameState.GetSeasonProgress();

		// The UI league follows the loaded season's league type, as shared_championship_prep does
		// when a championship is created.
		UIUtility.UI_SetCurrentLeague(season_progress.GetSeasonInfo().leagueType);

		yield return UICar.SetCarAppearance(season_progress.GetPlayerCarAppearanceId());
	
		// WARNING! Tons of setup should not be done in--people will probably call this function multiple times,
		// unnecessarily creating garbage. This is kind of ugly, but it is faster, the way it is at present.
		ChampionshipState championship_state = ((IChampionship)this).GetCurrentChampionshipState();
		championship_state.DisconnectViewModels();
		championship_state.ConnectViewModels();

		// Refreshes this slot's cached peek stats from live season progress.
		update_header();
	}

	bool IChampionship.ChampionshipIsInProgress(int season_slot_idx)
	{
		// An index outside the array throws IndexOutOfRangeException.
		return m_championships[season_slot_idx].championshipState != null;
	}


	/// <summary>
	/// Recreates the championship for slot_idx from the first saved node with that slot index and
	/// returns its NotifyLoad result; a slot with no node is left as it is and counts as success.
	/// </summary>
	private bool load_championship(ChampionshipStateProviderSaveable s, int slot_idx)
	{
		foreach (ChampionshipSeasonNode csnode in s.championshipSeasons)
		{
			if (csnode.seasonSlotIdx == slot_idx)
			{
				prepare_championship_for_load(slot_idx, csnode.seasonId);
				return get_championship_state(slot_idx).NotifyLoad(csnode.saveData);
			}
		}

		// empty slot is just fine
		return true;
	}



	/// <summary>
	/// Used after each slot load as well as from menus: drops the selection and returns the
	/// delegate to a fresh PreSelectionState.
	/// </summary>
	void IChampionship.ClearCurrentChampionship()
	{
		ChampionshipState cs = ((IChampionship)this).GetCurrentChampionshipState();
		if (cs != null)
		{
			cs.DisconnectViewModels();
		}
		m_current_season_slot_idx = -1;
        SetState(new PreSelectionState());
	}

	void IChampionship.UpdateHeader()
	{
		update_header();
	}

	/// <summary>
	/// Placeholder game state used while no championship is selected. It offers a driver selection
	/// built from save data, returns null instead of a car list, and reports the analytics name
	/// pre-championship; queries it does not override fall through to BaseGameState.
	/// </summary>
	public class PreSelectionState : BaseGameState
	{
		DriverSelectionInitializedFromSaveData m_pd;
		public PreSelectionState()
		{
			m_pd = new DriverSelectionInitializedFromSaveData();
		}
		public override ISelectedDrivers GetSelectedDrivers()
		{
			return m_pd;
		}

		public override System.Collections.Generic.List<CarEntry> MakeCarList(int car_count)
		{
			return null;
		}

		public override string GetAnalyticsName()
		{
			return "pre-championship";
		}

		public override void OnLeagueChanged()
		{
			m_pd.OnLeagueChanged();
		}
	}

	void IChampionship.NotifyEnteringChampionshipMode()
	{
		SetState(new PreSelectionState());
	}

	public override DORNEMEX.GameState.TrackSettings.Data GetTrackSettingsData()
	{
		return m_track_settings.Get();
	}

	//
	// The header: most race championship stats are not available in the championship
	// menu mode. These stats are exposed to the menu mode through header
	// stats, cached.
	//
	[System.Serializable]
	public struct ChampionshipHeaderStats
	{
		/// <summary>
		/// Serializable copy of a slot's peek stats without the season info, which
		/// load_peekable_data rebuilds from the saved season id; currentEvent holds the
		/// completed-race count written by update_header.
		/// </summary>
		public int currentEvent;
		public int eventCount;
		public int currentPlace;
		public int currentPoints;
		public bool isSeasonFinished;
	}

	public override IChampionship GetChampionship()
	{
		return this;
	}

	//
	// Managing championship slots
	//

	private struct ChampionshipSeasonSlot
	{
		public SeasonId seasonId;
		/// <summary>
		/// Null while the slot has no championship; every in-progress test in this class checks
		/// this field.
		/// </summary>
		public ChampionshipState championshipState;
		public DORNEMEX.ChampionshipPeekStats peekableStats;
	}

	[System.Serializable]
    public struct ChampionshipSeasonNode
	{
        /// <summary>
        /// One saved in-progress slot: its index in m_championships, its season, the player's
        /// persona, its header stats and the ChampionshipState save data.
        /// </summary>
        public int seasonSlotIdx;
        public SeasonId seasonId;
		public PersonaId personaId;
        public ChampionshipHeaderStats peekableStats;
        public object saveData;
    }

	[System.Serializable]
	private class ChampionshipStateProviderSaveable
    {
		/// <summary>
		/// Root object handed to the memory-card system as the year-dependent data.
		/// </summary>
		public object trackSettings;
		public List<ChampionshipSeasonNode> championshipSeasons = new List<ChampionshipSeasonNode>();
    }

    void DORNEMEX.Utility.MemCard.IMemCardSavable.ResetSaveDataGameYearAgnostic()
    {

    }

	void DORNEMEX.Utility.MemCard.IMemCardSavable.ResetSaveDataGameYearDependent()
	{
		// Replaces the track settings and empties every slot, dropping any championship states
		// held in memory.
		m_track_settings = new TrackSettings();
		reset_all_slots_to_default();

	}

	object DORNEMEX.Utility.MemCard.IMemCardSavable.GetSaveDataGameYearAgnostic()
	{
		return null;
	}

	object DORNEMEX.Utility.MemCard.IMemCardSavable.GetSaveDataGameYearDependent()
	{
		// Only slots holding a championship produce a node; with three slots and only slot 2 in
		// progress, the list has one node whose seasonSlotIdx is 2. Header stats come from the
		// cached peek stats, not from live season progress, so they are only as fresh as the last
		// update_header or load.
		ChampionshipStateProviderSaveable saveble = new ChampionshipStateProviderSaveable();
		for ( int i = 0; i < m_championships.Length; i++)
		{
			// slot is a copy of the struct element, which is enough here because it is only read.
			ChampionshipSeasonSlot slot = m_championships[i];
			ChampionshipState cs = slot.championshipState;

			if ( cs != null)
			{
				ISeasonProgress season_progress = cs.GetSeasonProgress();
				ChampionshipSeasonNode node = new ChampionshipSeasonNode
				{
					seasonId = slot.seasonId,
					seasonSlotIdx = i,
					personaId = season_progress.GetParticipantSeasonInfo(season_progress.GetPlayerParticipantId()).personaId,
					saveData = cs.GetSaveData(),
					peekableStats = new ChampionshipHeaderStats
					{
						isSeasonFinished = slot.peekableStats.isSeasonFinished,
						eventCount = slot.peekableStats.eventCount,
						currentEvent = slot.peekableStats.currentEvent,

						currentPlace = slot.peekableStats.currentPlace,
						currentPoints = slot.peekableStats.currentPoints,

					}
				};

				saveble.championshipSeasons.Add(node);
			}
		}

		saveble.trackSettings = m_track_settings.GetTrackSettingsSaveData();
		return saveble;
	}

	List<string> DORNEMEX.Utility.MemCard.IMemCardSavable.GetRequiredUniqueUnlockableIds()
	{
		// For each in-progress slot, offers the league, every scheduled event and each
		// participant's persona to DLCUnlockHelper, which decides what enters the list.
		List<string> result = new List<string>();

		for ( int i = 0; i < m_championships.Length; i++)
		{
			ChampionshipState cs = m_championships[i].championshipState;

			if ( cs != null )
			{
				ISeasonProgress season_progress = cs.GetSeasonProgress();

				ILeagueInfo league_info = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(season_progress.GetSeasonInfo().leagueType);
				DORNEMEX.DLCUnlockHelper.MaybeAddUnlockableToList(result, league_info);

				foreach ( SeasonEvent se in season_progress.GetSeasonSchedule())
				{
					DORNEMEX.DLCUnlockHelper.MaybeAddUnlockableToList(result, se.eventInfo);
				}

				DORNEMEX.ILeagueDataProvider league_data_provider = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueDataProvider(league_info.id);
				foreach ( ISPParticipantSeasonInfo participant_info in season_progress.GetAllParticipantSeasonInfo())
				{
					IPersona persona = league_data_provider.personaList.GetById( participant_info.personaId );

					// Personas not found in the league's persona list are skipped.
					if ( persona != null )
					{
						DORNEMEX.DLCUnlockHelper.MaybeAddUnlockableToList(result, persona);
					}
				}
			}
		}

		return result;
	}

	bool DORNEMEX.Utility.MemCard.IMemCardSavable.NotifyLoadGameYearAgnostic(object o)
	{
		return true;
	}

	bool DORNEMEX.Utility.MemCard.IMemCardSavable.NotifyLoadGameYearDependent(object data)
	{
		// Returns false on a null or wrongly typed object, on a track settings load failure, or on
		// the first slot that fails to load, leaving earlier slots loaded. Peek stats are restored
		// before any championship, so menus can preview slots from the node data alone.
		if ( data == null)
		{
			return false;
		}

		ChampionshipStateProviderSaveable track_settings_saveable = data as ChampionshipStateProviderSaveable;
		if (track_settings_saveable != null)
		{
			load_peekable_data(track_settings_saveable);
		}
		else
		{
			return false;
		}

		if ( !m_track_settings.NotifyTrackSettingsLoad(((ChampionshipStateProviderSaveable)data).trackSettings) )
		{
			return false;
		}

		IChampionship ichamp = this;
		for ( int i = 0; i < m_championships.Length; i++)
		{
			if ( !load_championship((ChampionshipStateProviderSaveable)data, i) )
			{
				return false;
			}
			// Runs after every slot, so a successful load ends with no selected slot and a
			// PreSelectionState delegate.
			ichamp.ClearCurrentChampionship();
		}

		return true;
	}

	/// <summary>
	/// Copies header stats into the slot named by each node's seasonSlotIdx, and a saved index
	/// outside the array throws. Season info is not saved, so it is looked up again from the season
	/// id.
	/// </summary>
	void load_peekable_data(ChampionshipStateProviderSaveable s)
	{
		foreach (ChampionshipSeasonNode csnode in s.championshipSeasons)
		{
			m_championships[csnode.seasonSlotIdx].peekableStats.currentEvent = csnode.peekableStats.currentEvent;
			m_championships[csnode.seasonSlotIdx].peekableStats.currentPlace=csnode.peekableStats.currentPlace;
			m_championships[csnode.seasonSlotIdx].peekableStats.currentPoints=csnode.peekableStats.currentPoints;
			m_championships[csnode.seasonSlotIdx].peekableStats.eventCount=csnode.peekableStats.eventCount;
			m_championships[csnode.seasonSlotIdx].peekableStats.isSeasonFinished=csnode.peekableStats.isSeasonFinished;

            m_championships[csnode.seasonSlotIdx].peekableStats.seasonInfo = DORNEMEX.Utility.SeasonProgressUtil.GetSeasonInfoBeforeSeasonProgressCreation(csnode.seasonId);

		}

	}

	/// <summary>
	/// Shared by new and loaded championships: sets the UI league from the season's info, looked up
	/// before any season progress exists.
	/// </summary>
	void shared_championship_prep( int season_slot_idx, SeasonId season_id)
	{
		validate_season_slot(season_slot_idx);
		UIUtility.UI_SetCurrentLeague(DORNEMEX.Utility.SeasonProgressUtil.GetSeasonInfoBeforeSeasonProgressCreation(season_id).leagueType);
	}

	void begin_championship(int season_slot_idx, SeasonId season_id, PersonaId base_persona_id, CarAppearanceId appearance_id)
	{
		shared_championship_prep(season_slot_idx, season_id);
		m_championships[season_slot_idx].seasonId = season_id;



		m_championships[season_slot_idx].championshipState = new ChampionshipState(season_id, base_persona_id, appearance_id);

	}

	void prepare_championship_for_load(int season_slot_idx, SeasonId season_id)
	{
		// Creates an empty ChampionshipState that the NotifyLoad call in load_championship fills
		// right after.
		shared_championship_prep(season_slot_idx, season_id);
		m_championships[season_slot_idx].seasonId = season_id;
		m_championships[season_slot_idx].championshipState = new ChampionshipState(ChampionshipState.ConstructionIntent.ForImminentLoading);
	}

	ChampionshipState get_championship_state(int season_slot_idx)
	{
		validate_season_slot(season_slot_idx);
		return m_championships[season_slot_idx].championshipState;
	}

	List<ISeasonInfo> get_default_season_slot_list()
	{
		// Read through the delegated game data provider, so the result depends on the current
		// delegate state.
		return ((IGameState)this).GetGameDataProvider().championshipDefaultSeasonSlotList;
	}

	void reset_all_slots_to_default()
	{
		for ( int i = 0; i < m_championships.Length; i++)
		{
			reset_slot_to_default(i);
		}
	}

	void reset_slot_to_default( int season_slot_idx)
	{
		// Slot i always takes the i-th default season; its peek stats start at zero apart from the
		// season info.
		ISeasonInfo default_season_info = get_default_season_slot_list()[season_slot_idx];

		m_championships[season_slot_idx] = new ChampionshipSeasonSlot
		{
			seasonId = default_season_info.id,
			championshipState = null,
			peekableStats = new DORNEMEX.ChampionshipPeekStats
			{
				seasonInfo = default_season_info
			}
		};
	}

	/// <summary>
	/// Requires a selected slot with a championship, because an index of -1 makes the array access
	/// throw. Writes go through the array element so the stored struct changes.
	/// </summary>
	void update_header()
	{
		ISeasonProgress season_progress = m_championships[m_current_season_slot_idx].championshipState.GetSeasonProgress();
		ISeasonProgressPlayerViewModel season_progress_player_view_model =
			m_championships[m_current_season_slot_idx].championshipState.GetSeasonProgressPlayerViewModel();

		ISeasonInfo season_info = season_progress.GetSeasonInfo();
		List<SeasonEvent> season_schedule = season_progress.GetSeasonSchedule();

		// currentEvent counts completed races; for example, 3 finished races in a 10-event
		// schedule give currentEvent 3 and eventCount 10.
		m_championships[m_current_season_slot_idx].peekableStats.currentEvent = DORNEMEX.Utility.SeasonProgressUtil.GetNumRacesCompleted(season_progress);
		m_championships[m_current_season_slot_idx].peekableStats.currentPlace = DORNEMEX.Utility.SeasonProgressUtil.FindBracketAppropriatePlayerPosition(season_progress, season_progress_player_view_model);
		m_championships[m_current_season_slot_idx].peekableStats.currentPoints = DORNEMEX.Utility.SeasonProgressUtil.FindBracketAppropriatePlayerPoints(season_progress, season_progress_player_view_model);
		m_championships[m_current_season_slot_idx].peekableStats.eventCount = season_schedule.Count;
		m_championships[m_current_season_slot_idx].peekableStats.isSeasonFinished = season_progress.IsSeasonFinished();
		m_championships[m_current_season_slot_idx].peekableStats.seasonInfo = season_info;
	}

	void validate_season_slot( int season_slot_idx)
	{
	}

	/// <summary>
	/// Replaced by ResetSaveDataGameYearDependent and filled from the saved trackSettings object on
	/// load.
	/// </summary>
	private TrackSettings m_track_settings = new TrackSettings();
}
