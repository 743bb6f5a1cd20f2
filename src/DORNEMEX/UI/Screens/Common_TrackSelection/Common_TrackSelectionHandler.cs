/*
 * Runs the track-selection flow and tells its screen what to show through named messages. On
 * transition on it builds the track list and picks the starting track: the track just raced when
 * race results are given, otherwise the first. In split screen it may first ask the player to
 * assign a controller. After a single-player race it shows pre-race counts from the cached record,
 * an optional new-medal animation, and win and race count-ups, then clears the cache. mach_update
 * turns input into a return value and exits, and mach_transition_off fades out when that value
 * leads into a race.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.Debug;
using DORNEMEX.Game;
using DORNEMEX.GameState;
using DORNEMEX.TrackData;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using UnityEngine;
using DORNEMEX.Input;
using DORNEMEX.UI.Screens.Common_TrackSelection;

namespace DORNEMEX.UI.Screens.Common_TrackSelection
{
	/// <summary>
	/// Result returned when the screen closes. next_state says where the flow goes, and eventID
	/// names the selected track's event for the accept, competition and store exits.
	/// </summary>
	public class Common_TrackSelectionReturn : HandlerReturn
	{
		public enum STATE
		{
			NONE,
			BACK,
			ACCEPT,
			SETTINGS,
			TIME,
			CHALLENGE,
			OPTIONS,
			COMPETITION,
			GOTO_STORE,
		}

		/// <summary>
		/// Only ACCEPT and COMPETITION count as going to a race; mach_transition_off uses this to
		/// decide whether to fade.
		/// </summary>
		static public bool IsGoingToRace(STATE s)
		{
			if (s == STATE.ACCEPT || s == STATE.COMPETITION)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Defaults to BACK, so a return built without next_state, such as GetExitValue's, means
		/// going back.
		/// </summary>
		public STATE next_state = STATE.BACK;
		public int scenarioIdx = -1;

		public Common_TrackSelectionReturn(HandlerAction action_to_exit):base(action_to_exit)
		{
		}

		public EventId eventID;
	}
	
	public class Common_TrackSelectionHandler : AMachScreenHandler<Common_TrackSelectionReturn>
	{
		/// <summary>
		/// Highest per_difficulty index the medal check reads. One more than this value stands for
		/// missing track settings and skips the check.
		/// </summary>
		private const int MAX_TROPHY_DIFFICULTY_LEVEL = 4;

		/// <summary>
		/// Set only by the constructors that take race results. When it is null the screen opens
		/// without the results sequence.
		/// </summary>
		private RaceResultsHandler m_race_return;

		private enum UpdateState
		{
			UPDATE,
			EXIT
		};

		/// <summary>
		/// Starts as UPDATE, the enum default. Setting EXIT ends mach_update's loop.
		/// </summary>
		private UpdateState m_update_state;

		private List<TrackSelectionInfo> m_track_list = new List<TrackSelectionInfo>();

		/// <summary>
		/// Reads the live record for the current league at difficulty slot 0.
		/// </summary>
		private static TrackRecord get_current_track_record(TrackId track_id)
		{
			var current_league_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
			var track_record = GSProxy.playerState.GetTrackRecord(current_league_id, track_id, 0);
			return track_record;
		}

		/// <summary>
		/// Prefers the record GSProxy has cached; the results sequence counts up from its values.
		/// Once the cache is cleared, the live record is returned.
		/// </summary>
		private static TrackRecord get_cached_or_current_track_record(TrackId track_id)
		{
			var cached_race_record = GSProxy.GetCachedTrackRecord();
			if (cached_race_record != null)
			{
				return cached_race_record;
			}

			return get_current_track_record(track_id);
		}

		/// <summary>
		/// True when the live record has more win badges than the cached one, for example cached 2
		/// against live 3.
		/// </summary>
		private bool should_show_win_badge_popup()
		{
			return get_cached_or_current_track_record(m_race_return.TrackId).win_badge_count < get_current_track_record(m_race_return.TrackId).	win_badge_count; 
		}

		private bool m_is_split_screen;
		private int m_player_idx;
		
		public Common_TrackSelectionHandler() : base(typeof(Common_TrackSelection).ToString(), HandlerAction.HA_PRESENT)
		{
		}

		public Common_TrackSelectionHandler(RaceResultsHandler race_return) : base(typeof(Common_TrackSelection).ToString(), HandlerAction.HA_PRESENT)
		{
			m_race_return = race_return;
		}

		public Common_TrackSelectionHandler(bool is_split_screen) : base(typeof(Common_TrackSelection).ToString(), HandlerAction.HA_PRESENT)
		{
			m_is_split_screen = is_split_screen;
		}

		public Common_TrackSelectionHandler(RaceResultsHandler race_return, bool is_split_screen, int player_idx) : base(typeof(Common_TrackSelection).ToString(), HandlerAction.HA_PRESENT)
		{
			m_race_return = race_return;
			m_is_split_screen = is_split_screen;
			m_player_idx = player_idx;
		}

		/// <summary>
		/// Sets competition prompt visibility and split-screen text once, before any transition.
		/// </summary>
		protected override void mach_init()
		{
			base.mach_init();
			
			m_screen.DoImmediateAction("ShowCompetitionButton", CompetitionMode.IsCompetitionButtonAllowed());
			m_screen.DoImmediateAction("ShowSplitScreen", m_is_split_screen);
		}

		protected override IEnumerator mach_transition_on()
		{
			// Rebuilt on every transition on. Its first entry supplies the default selected track.
			m_track_list = TrackSelectionInfo.ConstructTrackList(GSProxy.gameState.GetGameDataProvider().eventList, true);

			var sel_track = m_track_list[0].trackInfo.id;
			if (m_race_return != null)
			{
				sel_track = m_race_return.TrackId;
			}
			
			var tbc = new TrackButtonCreationParams(m_track_list, sel_track);
			// A split-screen player without a primary device is asked to assign one. Declining
			// sets a BACK return and EXIT, so mach_update's loop does not run; the rest of this
			// transition still runs.
			if (m_is_split_screen)
			{
				m_screen.DoImmediateAction("SetPlayerNumber", m_player_idx);
				var player_controls = InputSys.Global().GetPlayerControls(m_player_idx);

				if (!player_controls.HasPrimaryDevice())
				{
					var controllerPopup = new BasicPopup_ControllerAssignmentHandler(HandlerAction.HA_PRESENT, m_player_idx);
					yield return MachUIWindowManager.DoScreen(controllerPopup);
					MachUIWindowManager.SetFocusPlayer(m_player_idx);
					yield return null;

					if (!controllerPopup.GetReturnValue().accept)
					{
						Common_TrackSelectionReturn rv = new Common_TrackSelectionReturn(HandlerAction.HA_ACCEPT)
						{
							next_state = Common_TrackSelectionReturn.STATE.BACK
						};
						SetReturnValue(rv);
						m_update_state = UpdateState.EXIT;
					}
				}
				else
				{
					// Discards pending button hits for this player before giving them input focus.
					player_controls.ClearButtonHits();
					MachUIWindowManager.SetFocusPlayer(m_player_idx);
				}
			}

			// Buttons are built before find_and_display_event, which reads the menu's selection
			// when no previous event is given.
			m_screen.DoImmediateAction("SetTrackButtons", tbc);

			if (m_race_return != null)
			{
				// Prompts stay hidden for the whole results sequence and are shown again after it.
				m_screen.DoImmediateAction("ShowButtonPrompts", false);

				if (!m_is_split_screen)
				{
					PlayerRaceResult pr = m_race_return.GetPlayerResult();
					// Track buttons are dimmed when any rating, race or win count changed, and
					// restored after the count-ups.
					bool need_to_hide_track_buttons = pr.GetRatingIncrease() > 0 || pr.GetRacesIncrease() > 0 || pr.GetWinsIncrease() > 0;
					bool needs_to_show_new_medal = false;
					TrackId track_id = m_race_return.TrackId;
					// Read while the cache still holds, so its wins and races are the values the
					// count-ups start from.
					var track_record = get_cached_or_current_track_record(track_id);

					if (need_to_hide_track_buttons)
					{
						m_screen.DoImmediateAction("HideTrackButtons");
					}

					// Shows the event just raced, with cached counts, before the screen
					// transitions on.
					find_and_display_event(false, false, m_race_return.EventId);

					TrackSettings.Data track_settings = GSProxy.gameState.GetTrackSettingsData();
					// Missing track settings give a level above the maximum, which fails the medal
					// check below.
					var current_difficulty_level = track_settings != null ? (int)TrackSettingsConfig.GetTrophyDifficultyLevel(track_settings.aiFactor, track_settings.custom_ai) : MAX_TROPHY_DIFFICULTY_LEVEL + 1;

					// A new medal needs a trophy difficulty, at least one new win, and this race's
					// wins equal to all live wins at that level. Example: at level 2 with one new
					// win and live per_difficulty[2].wins of 1, the loop checks cached levels 3
					// and 4. If neither has wins, the medal is new.
					if (current_difficulty_level <= MAX_TROPHY_DIFFICULTY_LEVEL && pr.GetWinsIncrease() > 0 && pr.GetWinsIncrease() == get_current_track_record(track_id).per_difficulty[current_difficulty_level].wins)
					{
						var first_win_for_difficulty = true;
						for(int idx = current_difficulty_level + 1; idx <= MAX_TROPHY_DIFFICULTY_LEVEL; ++idx)
						{
							if (track_record.per_difficulty[idx].wins > 0)
							{
								first_win_for_difficulty = false;
							}
						}
						
						if (first_win_for_difficulty)
						{
							needs_to_show_new_medal = true;
							// The medal is hidden before TransitionOn so ShowNewMedalWon can
							// reveal it afterwards.
							m_screen.DoImmediateAction("HideMedal");
						}
					}

					yield return m_screen.DoAction("TransitionOn");

					if (needs_to_show_new_medal)
					{
						yield return m_screen.DoAction("ShowNewMedalWon");
					}

					if (pr.GetWinsIncrease() > 0)
					{
						// Counts from the cached total to the cached total plus the increase; for
						// example, 4 wins plus 1 counts from 4 to 5.
						var current_wins = track_record.wins;
						var wins_to_count_up = current_wins + pr.GetWinsIncrease();

						yield return m_screen.DoAction("CountUpWins", new CountUpParams(current_wins, wins_to_count_up));
					}

					if (pr.GetRacesIncrease() > 0)
					{
						var current_reps = track_record.races;
						var reps_to_count_up = current_reps + pr.GetRacesIncrease();
						yield return m_screen.DoAction("CountUpRaces", new CountUpParams(current_reps, reps_to_count_up));
					}

					if (need_to_hide_track_buttons)
					{
						m_screen.DoImmediateAction("ShowTrackButtons");
					}

					// Cleared last, so every read above saw the cached values.
					GSProxy.ClearCacheWinsAtCurrentTrack();
				}
				else
				{
					// Split screen skips the count-ups. The cache is cleared first so the panel
					// shows live counts, then a popup names the player who picks next.
					GSProxy.ClearCacheWinsAtCurrentTrack();
					find_and_display_event(false, false, m_race_return.EventId);
					yield return m_screen.DoAction("TransitionOn");
					// player_idx is zero-based, so index 1 reads "Player 2".
					var human_number = (m_player_idx + 1).ToString();

					var title = "Player " + human_number + "'s Choice";
					var body = "Player " + human_number + " gets to choose the next race.";
					BasicPopupHandler message = new BasicPopupHandler(HandlerAction.HA_PRESENT, title, body, true);
					yield return MachUIWindowManager.DoScreen(message);
				}

				m_screen.DoImmediateAction("ShowButtonPrompts", true);
			}
			else
			{
				find_and_display_event(false, false);
				yield return m_screen.DoAction("TransitionOn");
			}
		}

		protected override IEnumerator mach_transition_off()
		{
			// The fader is pushed before the base transition off and awaited after it, so leaving
			// for a race waits until the fade is complete.
			var m_fader = BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenFaderAttachPoint().GetComponent<ScreenFader>();
			var rv = GetReturnValue();
			var should_fade = Common_TrackSelectionReturn.IsGoingToRace(rv.next_state);
			
			if (should_fade)
			{
				m_fader.PushFader("PreRace_Fade");
			}

			yield return base.mach_transition_off();

			if (should_fade)
			{
				while (!m_fader.IsFadedIn())
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Each frame handles at most one input, checked in this order: accept or start, ALT1,
		/// ALT2, cancel, up, down. Every exit sets a return value and EXIT.
		/// </summary>
		protected override IEnumerator mach_update()
		{
			while (m_update_state != UpdateState.EXIT)
			{
				bool did_yield = false;
				switch (m_update_state)
				{
					case UpdateState.UPDATE:
						if (m_input_state.ACCEPT_BTN || m_input_state.START)
						{
							// A locked track can only lead to the store, and only on a platform
							// with a marketplace. Otherwise the press does nothing.
							if (m_screen.GetValue<bool>("GetSelectedTrackIsLocked"))
							{
								if (CommonPlatformUtils.PlatformHasMarketplace())
								{
									var rval = new Common_TrackSelectionReturn(HandlerAction.HA_ACCEPT)
									{
										eventID = find_event(m_screen.GetValue<TrackId>("GetSelectedTrackId")),
										next_state = Common_TrackSelectionReturn.STATE.GOTO_STORE
									};
						
									SetReturnValue(rval);
									m_update_state = UpdateState.EXIT;
								}
							}
							else
							{
								// ACCEPT_BTN without START accepts directly. If START is pressed
								// while competition is allowed, the popup's answer decides. START
								// alone while competition is not allowed leaves accept false.
								bool accept = m_input_state.ACCEPT_BTN;

								if (m_input_state.START && CompetitionMode.IsCompetitionButtonAllowed())
								{
									var popup = new BasicPopupHandler(
										HandlerAction.HA_ACCEPT, 
										"Race in Competition Mode?",
										"Competition Mode is designed to create a specific experience for the most skilled players. Many of your settings will be overridden to present you with the ultimate challenge.\n\nAre you sure you want to race in Competition Mode?",
										"Race",
										"Cancel",
										true);

									yield return MachUIWindowManager.DoScreen(popup);

									accept = popup.retval.Accepted();
								}
					
								if (accept)
								{
									// next_state is ACCEPT when the accept button was pressed,
									// otherwise COMPETITION, reached through a confirmed START.
									var rval = new Common_TrackSelectionReturn(HandlerAction.HA_ACCEPT)
									{
										eventID = find_event(m_screen.GetValue<TrackId>("GetSelectedTrackId")),
										next_state = m_input_state.ACCEPT_BTN ? Common_TrackSelectionReturn.STATE.ACCEPT : Common_TrackSelectionReturn.STATE.COMPETITION
									};
						
									SetReturnValue(rval);
									m_update_state = UpdateState.EXIT;
									m_trans_off_waits_for_next_screen = false;
								}
							}
						}
						else if (m_input_state.ALT1_BTN)
						{
						}
						else if (m_input_state.ALT2_BTN)
						{
							Common_TrackSelectionReturn rval = new Common_TrackSelectionReturn(HandlerAction.HA_OPTION)
							{
								next_state = Common_TrackSelectionReturn.STATE.OPTIONS
							};
							SetReturnValue(rval);
							m_update_state = UpdateState.EXIT;
						}
						else if (m_input_state.CANCEL_BTN)
						{
							Common_TrackSelectionReturn rval = new Common_TrackSelectionReturn(HandlerAction.HA_BACK_ALT)
							{
								next_state = Common_TrackSelectionReturn.STATE.BACK
							};
							SetReturnValue(rval);
							m_update_state = UpdateState.EXIT;
						}
						else if (m_input_state.UP)
						{
							// The selection moves first so the refresh reads the new track,
							// animated with a cross-fade.
							m_screen.DoImmediateAction("SelectUp");
							find_and_display_event(false, true);
						}
						else if (m_input_state.DOWN)
						{
							m_screen.DoImmediateAction("SelectDown");
							find_and_display_event(false, true);
						}
						break;
					default:
						break;
				}

				// yield for it's own sake so a transition handler can return immediately
				if (!did_yield)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// Built with HA_EXIT and the default BACK next_state.
		/// </summary>
		public override Common_TrackSelectionReturn GetExitValue()
		{
			return new Common_TrackSelectionReturn(HandlerAction.HA_EXIT);
		}

		/// <summary>
		/// Takes the track from previous_event when one is given, otherwise from the menu's
		/// selection, and sends that track's event and record counts to the screen. A
		/// previous_event is first set as the track's current event, so that event is shown. If the
		/// track is not in m_track_list, default params are sent, which hide the track panel.
		/// </summary>
		private void find_and_display_event(bool event_increment, bool animate_new_event, EventId previous_event = null)
		{
			var track_id = previous_event != null ? EventListUtil.GetEventInfo(previous_event).track.id : m_screen.GetValue<TrackId>("GetSelectedTrackId");
			var esparams = new EventDisplayParams();
			for (int idx = 0; idx < m_track_list.Count; ++idx)
			{
				if (m_track_list[idx].trackInfo.id == track_id)
				{
					if (event_increment)
					{
						m_track_list[idx].IncrementIndex();
						play_sound(HandlerAction.HA_OPTION);
					}

					TrackRecord track_record = get_cached_or_current_track_record(m_track_list[idx].trackInfo.id);

					if (previous_event != null)
					{
						m_track_list[idx].SetEvent(previous_event);
					}

					// The second argument is true when the track has more than one accessible
					// event.
					esparams = new EventDisplayParams(m_track_list[idx].GetEvent(), m_track_list[idx].GetAccessibleEventCount() > 1, track_record.rating, track_record.races, track_record.wins, animate_new_event);
					break;
				}
			}
			m_screen.DoImmediateAction("SetEventDisplay", esparams);
		}

		private TrackSelectionInfo get_tsi(TrackId track_id)
		{
			foreach (var tsi in m_track_list)
			{
				if (tsi.trackInfo.id == track_id)
				{
					return tsi;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when the track is not in the list, otherwise the id of the track's
		/// currently chosen event.
		/// </summary>
		private EventId find_event(TrackId track_id)
		{
			var tsi = get_tsi(track_id);
			if (tsi == null)
			{
				return null;
			}
			return tsi.GetEvent().id;
		}
		
		/// <summary>
		/// True only with the CUSTOM AI factor and a custom_ai of at least 105; for example, 104
		/// gives false.
		/// </summary>
		private bool competition_button_allowed()
		{
			TrackSettings.Data track_settings = GSProxy.gameState.GetTrackSettingsData();
			return track_settings.aiFactor == TrackSettingsConfig.AIFactorType.CUSTOM && track_settings.custom_ai >= 105;
		}
	}

	/// <summary>
	/// From and to values passed unchanged to the screen's CountBox.CountUp.
	/// </summary>
	public struct CountUpParams
	{
		public int fromCount;
		public int toCount;

		public CountUpParams(int from_count, int to_count)
		{
			fromCount = from_count;
			toCount = to_count;
		}
	}

	public struct CountTrackRatingParams
	{
		public int fromRating;
		public int toRating;

		public CountTrackRatingParams(int from_rating, int to_rating)
		{
			fromRating = from_rating;
			toRating = to_rating;
		}

	}
}
