using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using DORNEMEX;
using DORNEMEX.TrackSupport;
using DORNEMEX.CarManager;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Types;

using PhysType;

public class DORNEMEXReplayHighlightsController : IReplayableElement, ICarCollisionListener {
	private enum HighlightEventType {
		HET_START,
		HET_FINISH,
		HET_POS_CHANGE,
		HET_INCIDENT,
		HET_YELLOW,
		HET_YELLOW_START,
		HET_YELLOW_STAGE,
		HET_PIT
	}
	
	private struct DriverPacket {
		public int car_idx;
		public IPersona persona;
	}
	
	/// <summary>
	/// A struct stored by value in lists; edits must be written back.
	/// </summary>
	private struct EventPacket {
		public HighlightEventType type;
		/// <summary>
		/// tick when event finished
		/// </summary>
		public int tick;
		public DriverPacket focusDriver; // primary driver, will always be the driver who actually experienced it
		public int lap; /// the lap the event occurred on subject car
		public int focusInitPlace;
		public int focusEndPlace;
		public int involvedInitPlace; // only applicable for incidents
		public int involvedEndPlace; // only applicable for incidents
		public int interestScore;
		public int stage; // only applicable for stage finishes
		public List< DriverPacket > driversInvolved;
		public IncidentPacket incidentPacket;
	}
	
	private class IncidentPacket {
		public int tick;
		public int focusCar;
		public List< int > carsInvolved;
		public bool wasYellow; // did this incident turn into a yellow flag
	}
	private class StagePacket {
		public int stageWinnerCarIdx;
		public int stage;
		public int tick;
	}
	
	private struct CarPacket {
		public int lap;
		public int place;
		public bool isEventEligible;
	}
	
	private struct FlagPacket {
		public RaceFlag flag;
		public int tick;
	}
	
	private struct InterestParams {
		public int carIdx;
		public int placeDelta;
		public int place;
		public bool wasStartOrFinish; // for pass
		public bool wasIncident; // for interesting incident
		public bool wasYellow; // for the incident turning into yellow flag
		public bool wonStage; // for stage win
	}
	
	private int m_current_tick = -1;
	
	private CarPacket[] m_car_data_buffer_2;
	private CarPacket[] m_car_data_buffer_1;
	private CarPacket[] m_car_data_current;
	
	private List< EventPacket > m_highlight_events;
	
	/// <summary>
	/// Ticks span [startTick, endTick).
	/// </summary>
	private struct ReplayClip {
		public int startTick;
		public int endTick;
		public EventPacket eventPacket;
	}
	private List< ReplayClip > m_replay_clips;
	
	// current replay clip index (m_replay_clips[m_current_clip_idx])
	private int m_current_clip_idx = -1;
	
	private List< ReplayClip > m_short_replay;
	private List< ReplayClip > m_medium_replay;
	private List< ReplayClip > m_long_replay;
	
	private List< IncidentPacket > m_recent_incidents;
	
	private List< FlagPacket > m_flags;
	
	private int[] m_participant_interest_values;
	
	private VSReplayFader m_replay_fader;
	private VSReplay m_replay_highlights_overlays;
	
	private bool m_is_skipping = false;
	
	private bool m_is_readonly;
	
	private const int FRAMES_PER_SEC = 60;
	// this is the interval at which we collect data about the current state
	// of the race. I recommend keeping it in an odd range. Don't go lower
	// than 140 ticks. (120 ticks causes various issues (see SKRAPS-181))
	private const int SLEEP_INTERVAL = 450;
	
	// replay system variables
	
	// viewports are always started from 0
	private const int PLAYER_1_VIEWPORT = 0;
	// the use of a minimum tick time of 1 fixes an issue where highlights would load
	// the cockpit camera at a tick of 0 to take control of the player position of the
	// fake car, which would cause a near instant crash
	private const int MIN_TICK = 1;
	// used in calculating the interest score of an arbitrary participant
	private const int AI_CHASE_WEIGHT_DIVISOR = 40;
	// the amount of ticks used to extend a moment
	private const int CLIP_WINDOW = 450;
	// how many ticks after a crash to capture the context clip for
	private const int CRASH_WINDOW_START = 120;
	// how many ticks after a crash to wait before updating the highlight clips
	// NOTE !!! THIS MUST BE A MULTIPLE of 30
	// and must be greater than CRASH_WINDOW_START
	private const int CRASH_WINDOW_END = 570;
	
	// event interest weights
	private const int FIRST_PLACE = 1;
	private const int INTEREST_SCORE_INVOLVED_CAR_DIVISOR = 2;
	private const int INTEREST_SCORE_PLAYOFFS = 20;
	private const int INTEREST_SCORE_PLAYER = 30;
	private const int INTEREST_SCORE_INTERESTING_THRESHOLD = 26;
	private const int INTEREST_SCORE_START_FINISH = 1000;
	private const int INTEREST_SCORE_INCIDENT = 100;
	private const int INTEREST_SCORE_YELLOW = 50;
	private const int INTEREST_SCORE_STAGE_WINNER = 500;
	// these are multipliers to the position delta (current place - last place last awake count)
	private const int INTEREST_POSITION_DELTA_FACTOR = 2;
	private const int INTEREST_POSITION_HIGH = 20;
	private const int INTEREST_POSITION_MED = 10;
	private const int INTEREST_POSITION_LOW = 1;
	private const int INTEREST_POSITION_MED_CUTOFF = 5;
	
	// replay constraints
	
	private enum ReplayHighlightsMode {
		RHM_NONE,
		RHM_SHORT,
		RHM_MEDIUM,
		RHM_LONG,
		/// <summary>
		/// Used as the number of modes, so it must stay last.
		/// </summary>
		LENGTH
	}
	
	private const int SHORT_REPLAY_CLIP_LIMIT = 8;
	private const int MEDIUM_REPLAY_CLIP_LIMIT = 16;
	private const int LONG_REPLAY_CLIP_LIMIT = 32;
	private const int S_LONG_CLIP_LIMIT = 2;
	private const int M_LONG_CLIP_LIMIT = 5;
	private const int L_LONG_CLIP_LIMIT = 10;
	
	// values for live feed, need to match with the ones in the live service
	
	// the real-world impact of a 3 lb leaf of lettuce detaching from a car flying past at 120 MPH
	private const int MIN_IMPACT_MAGNITUDE = 1650;
	
	private const int FADE_FRAME_LENGTH = 20;
	private const int MAX_RECENT_INCIDENTS = 128;
	private const float ELIGIBLE_THRESH = 0.6f;
	
	private ReplayHighlightsMode m_mode;
	
	private void reset() {
		m_highlight_events.Clear();
		m_short_replay.Clear();
		m_medium_replay.Clear();
		m_long_replay.Clear();
		m_flags.Clear();
		m_recent_incidents.Clear();
		// The next analysis raises this to 0, and that analysis only fills buffers.
		m_awake_count = -1;
	}
	
	/// <summary>
	/// Any net game, or a run outside the game project, disables highlights.
	/// </summary>
	private static bool is_subsystem_enabled() {
		bool isNetGame = DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel() != null;
		if(DORNEMEXGameMaster.GetGlobal().IsSpectatorMode() && isNetGame)
		{
			return false;
		}

		if(isNetGame)
			return false;

		if(!DORNEMEX.Globals.AppManager.AppRunModeIsGameProject()) {
			return false;
		}
		return true;
	}
	
	///
	///  Bulk of constructor happens here so that we can safely grab a few dependencies in proper order
	///
	private void do_late_start() {
		// Read-only blocks recording, flag tracking and collision capture.
		if(!is_subsystem_enabled()) {
			m_mode = ReplayHighlightsMode.RHM_NONE;
			m_is_readonly = true;
			return;
		}
		
		DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
		
		DORNEMEXReplayController replay_controller = DORNEMEXReplayController.GetGlobal();
		replay_controller.StatusListener += notify_replay_status;
		replay_controller.Register(this);
		
		gm.FlagStateChangedEvent += notify_flag_state_changed;
		
		ReplayHighlightsMode default_mode = (Overlay.OverlayPolicy.ShouldDefaultToFullReplay()
			? ReplayHighlightsMode.RHM_NONE
			: ReplayHighlightsMode.RHM_MEDIUM);
		// Marketing builds stay in the full replay, since CycleHighlightMode returns early for
		// them.
		m_mode = Policy.IsMarketingBuild() ? ReplayHighlightsMode.RHM_NONE : default_mode;

		for(int ii = 0; ii < CarList.GetGlobal().GetRacingCarCount(); ii++) {
			CarCollisionNotifier notifier = DORNEMEXPhysXProvider.GetGlobal().GetRigidBody(ii).GetComponent< CarCollisionNotifier >();
			if(notifier != null) {
				notifier.AddListener(this);
			}
		}
	}
	
	private void notify_replay_status(DORNEMEXReplayController.Mode mode) {
		switch(mode) {
			default:
				return;
			case DORNEMEXReplayController.Mode.StartNewRecording:
				reset();
				m_is_readonly = false;
				break;
			case DORNEMEXReplayController.Mode.RetainExistingData:
				m_is_readonly = true;
				break;
			case DORNEMEXReplayController.Mode.Playback:
				// REM: the list isn't meant for use after race
				m_highlight_events.Sort(( EventPacket a, EventPacket b ) => { return b.interestScore - a.interestScore; });
				create_replay(m_short_replay, SHORT_REPLAY_CLIP_LIMIT, S_LONG_CLIP_LIMIT);
				create_replay(m_medium_replay, MEDIUM_REPLAY_CLIP_LIMIT, M_LONG_CLIP_LIMIT);
				create_replay(m_long_replay, LONG_REPLAY_CLIP_LIMIT, L_LONG_CLIP_LIMIT);
				update_replay_clips();
				// Must follow update_replay_clips, which sets 0. -1 sends the first playback tick
				// through the fader into clip 0.
				m_current_clip_idx = -1;
				
				m_highlight_events.Clear();
				break;
		}
	}

	private void notify_flag_state_changed(RaceFlag rf) {
		if(m_is_readonly) {
			return;
		}
		FlagPacket flag = new FlagPacket();
		flag.flag = rf;
		flag.tick = m_current_tick;
		
		m_flags.Add(flag);

		if(rf == RaceFlag.RF_YELLOW_MAYHEM) {
			for(int ii = 0; ii < m_recent_incidents.Count; ii++) {
				// IncidentPacket is a class, so this also marks the same instance held by any
				// event that references it.
				m_recent_incidents[ii].wasYellow = true;
			}

			// Four intervals, 1800 ticks: a yellow at tick 5000 reaches events stamped 3200 or
			// later.
			int min_interest_tick = m_current_tick - SLEEP_INTERVAL * 4;
			// Walks from the newest event and stops at the first one older than the window.
			for(int kk = m_highlight_events.Count - 1; kk >= 0 && m_highlight_events[ kk ].tick >= min_interest_tick; kk--) {
				// EventPacket is a struct, so this is a copy. The change is kept only by writing
				// it back to the list.
				EventPacket epx = m_highlight_events[ kk ];
				if(epx.type != HighlightEventType.HET_INCIDENT) {
					continue;
				}
				// These become long clips in create_replay and get the yellow flag caption with no
				// primary driver.
				epx.type = HighlightEventType.HET_YELLOW;
				epx.interestScore += INTEREST_SCORE_YELLOW;
				m_highlight_events[ kk ] = epx;
			}
		}
	}

	///
	///  Bulk of constructor happens here so that we can safely grab dependencies in preferred order
	///
	public DORNEMEXReplayHighlightsController(bool is_splitscreen, int max_racing_cars) {
		m_highlight_events = new List< EventPacket >();
		
		m_short_replay = new List< ReplayClip > (SHORT_REPLAY_CLIP_LIMIT);
		m_medium_replay = new List< ReplayClip > (MEDIUM_REPLAY_CLIP_LIMIT);
		m_long_replay = new List< ReplayClip > (LONG_REPLAY_CLIP_LIMIT);
		// This capacity is the incident cap checked in NotifyCollision.
		m_recent_incidents = new List< IncidentPacket > (MAX_RECENT_INCIDENTS);
		m_flags = new List< FlagPacket >();

		// Indexed by racing car index. The three arrays are rotated at each analysis.
		m_car_data_current = new CarPacket[ max_racing_cars ];
		m_car_data_buffer_1 = new CarPacket[ max_racing_cars ];
		m_car_data_buffer_2 = new CarPacket[ max_racing_cars ];
		
		init_participant_interest_values();
		
		DORNEMEXRaceMessageRelayer.Instance.e_OnLateStart += do_late_start;
	}
	
	// kept as variables
	private int m_awake_count = -1;
	
	private void create_replay(List< ReplayClip > clips, int clip_limit, int long_clip_limit) {
		clips.Clear();
		
		int clip_count = 0;
		int long_clip_count = 0;
		
		// Events arrive sorted by descending interest, so clips are chosen best first. The budget
		// is in units: incident and yellow clips cost 2, others 1. The short replay takes up to 8
		// units with at most 2 long clips.
		for(int clip_idx = 0; clip_count < clip_limit && clip_idx < m_highlight_events.Count; clip_idx++) {
			bool is_long_clip = (
				m_highlight_events[ clip_idx ].type == HighlightEventType.HET_INCIDENT
					|| m_highlight_events[ clip_idx ].type == HighlightEventType.HET_YELLOW);
			
			int clip_length = is_long_clip ? 2 : 1;
			
			// skip a long clip if it makes us go over limit
			// must not do a break, because an event might come in later on
			// in the list that we can afford to use the length of
			if(clip_length + clip_count > clip_limit) {
				// A skipped event costs nothing, so cheaper events further down can still fill the
				// budget.
				continue;
			}
			// if this is a long clip, skip it if we can't use another long clip
			else if(is_long_clip && long_clip_count >= long_clip_limit) {
				continue;
			}
			
			ReplayClip clip = new ReplayClip();
			
			int c_start = m_highlight_events[ clip_idx ].tick;
			// don't start replay below MIN_TICK because it crashes the thing
			clip.startTick = DORNEMEXMath.iMax(c_start - CLIP_WINDOW * clip_length, MIN_TICK);
			clip.endTick = c_start;
			clip.eventPacket = m_highlight_events[ clip_idx ];
			
			// An overlapping clip is dropped without using budget.
			if(clip_overlaps_others(clips, clip)) {
				continue;
			}
			
			clips.Add(clip);
			clip_count += clip_length;
			
			if(is_long_clip) {
				long_clip_count++;
			}
		}
		
		// This is playback order: by start tick, with higher interest first on a tie.
		clips.Sort((ReplayClip a, ReplayClip b) => 
			       { return a.startTick == b.startTick ? b.eventPacket.interestScore - a.eventPacket.interestScore : a.startTick - b.startTick; });
	}
	
	private bool clip_overlaps_others(List< ReplayClip > clips, ReplayClip clip) {
		// Clips are half-open [startTick, endTick), so a clip may begin exactly where another
		// ends.
		for(int ii = 0; ii < clips.Count; ii++) {
			ReplayClip c = clips[ ii ];
			if(clip.startTick >= c.startTick && clip.startTick < c.endTick) {
				return true;
			}
			if(clip.endTick > c.startTick && clip.endTick <= c.endTick) {
				return true;
			}
		}
		
		return false;
	}
	
	private void shuttle_to_tick(int tick, int new_tick) {
		// Negative when going back: from tick 2000 to 1100 is -900 ticks, or -15 s.
		float time = (new_tick - tick) * 1.0f/FRAMES_PER_SEC;
		DORNEMEXReplayController.GetGlobal().HighlightModeShuttle(time);
	}
	
	/// <summary>
	/// A player's car (30, no playoffs) moving 5th to 3rd scores 4 + 10 + 30 = 44. An AI car with
	/// chaseWeight 400 (10) moving 7th to 6th scores 2 + 1 + 10 = 13.
	/// </summary>
	private int calc_interest_score(InterestParams interest_params) {
		int start_or_finish_interest = interest_params.wasStartOrFinish ? INTEREST_SCORE_START_FINISH : 0;
		int incident_interest = interest_params.wasIncident ? INTEREST_SCORE_INCIDENT : 0;
		int yellow_interest = interest_params.wasYellow ? INTEREST_SCORE_YELLOW : 0;
		int place_change_interest = calc_interest_for_position_change(interest_params.placeDelta);
		
		int place_interest = calc_interest_for_current_position(interest_params.place);
		
		int participant_interest = m_participant_interest_values[ interest_params.carIdx ];
		
		int stage_win_interest = interest_params.wonStage ? INTEREST_SCORE_STAGE_WINNER : 0;
		
		return place_change_interest + place_interest + participant_interest + start_or_finish_interest + incident_interest + yellow_interest + stage_win_interest;
	}
	
	private void init_participant_interest_values() {
		CarList cl = CarList.GetGlobal();
		int cl_len = cl.Count();
		
		m_participant_interest_values = new int[cl_len];
		
		// Indexed by car index. Cars with an invalid participant id keep 0.
		for(int ii = 0; ii < m_participant_interest_values.Length; ii++) {
			ParticipantId p_id = cl[ ii ].passport.participant_id;
			if(p_id.IsValid()) {
				int skill_notation = calc_participant_skill(cl, ii);
				int playoff_notation = calc_interest_for_playoffs(p_id);
				int value = skill_notation + playoff_notation;
				m_participant_interest_values[ ii ] = value;
			}
		}
	}

	private int calc_participant_skill(CarList cl, int car_idx) {
		// Player cars get a fixed 30; AI cars get chaseWeight / 40, never below 0.
		return DORNEMEXMath.iMax((DORNEMEXGameMaster.GetGlobal().IsPlayerCar(car_idx)
				? INTEREST_SCORE_PLAYER : cl[car_idx].persona.aiSkill.chaseWeight / AI_CHASE_WEIGHT_DIVISOR), 0);
	}
	
	private int calc_interest_for_position_change(int position_delta) {
		// Gains count double: up 3 places scores 6, down 3 scores 3.
		return DORNEMEXMath.iAbs(position_delta) * (position_delta > 0 ? INTEREST_POSITION_DELTA_FACTOR : 1);
	}
	
	/// <summary>
	/// 1st scores 20, 2nd to 5th 10, anything further back 1. Any value up to 5 other than 1,
	/// including 0 or negative, gets 10.
	/// </summary>
	private int calc_interest_for_current_position(int pos) {
		// given pos as the place a driver finished (1 would be 1st place)
		if(FIRST_PLACE == pos) {
			return INTEREST_POSITION_HIGH;
		} else if(pos <= INTEREST_POSITION_MED_CUTOFF) {
			return INTEREST_POSITION_MED;
		}
		
		return INTEREST_POSITION_LOW;
	}
	
	private int calc_interest_for_qualify_pos(int pos) {
		// Half the place score, at least 1: 1st gives 10, 2nd to 5th give 5, others give 1.
		return DORNEMEXMath.iMax(calc_interest_for_current_position(pos) / INTEREST_SCORE_INVOLVED_CAR_DIVISOR, INTEREST_POSITION_LOW);
	}
	
	private int calc_interest_for_playoffs(ParticipantId p_id) {
		Overlay.ISeasonStandingState season_standing = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
		if(!season_standing.HasSeasonProgress()) {
			return 0;
		}
		return ((season_standing.GetPlayerParticipantId() == p_id || season_standing.IsParticipantInPlayoffs(p_id)) ? INTEREST_SCORE_PLAYOFFS : 0);
	}
	
	/// <summary>
	/// Takes the highest value among the drivers and halves it. An empty list gives -1 / 2, which
	/// integer division makes 0.
	/// </summary>
	private int calc_interest_for_involved_drivers(List< DriverPacket > drivers_involved) {
		int involved_driver_interest = -1;
		for(int ii = 0; ii < drivers_involved.Count; ii++) {
			int car_idx = drivers_involved[ ii ].car_idx;
			int interest = m_participant_interest_values[ car_idx ];
			if(interest > involved_driver_interest) {
				involved_driver_interest = interest;
			}
		}
		
		// this is based off full interest, not the car's skill
		return involved_driver_interest / INTEREST_SCORE_INVOLVED_CAR_DIVISOR;
	}
	
	private void reset_car_packets(CarPacket[] car_packets) {
		for(int ii = 0; ii < car_packets.Length; ii++) {
			CarPacket c = car_packets[ ii ];
			// isEventEligible is left as is until the next analysis overwrites it.
			c.lap = -1;
			c.place = -1;
			car_packets[ ii ] = c;
		}
	}
	
	/// <summary>
	/// True while the incident is still inside its crash window at this analysis. The sum reduces
	/// to current tick - 210. At tick 1100, an incident at tick 890 or later is held, while one at
	/// 889 is scored now and then dropped.
	/// </summary>
	private bool should_wait_for_next_awake(int incident_tick) {
		return (m_current_tick - SLEEP_INTERVAL * 2 + CRASH_WINDOW_START + CRASH_WINDOW_END <= incident_tick);
	}
	
	private string create_clip_message(EventPacket evt_pkt) {
		// Types not listed, such as HET_YELLOW_START, get an empty caption.
		switch(evt_pkt.type) {
			case HighlightEventType.HET_FINISH:
				return string.Format("{0} takes the checkered flag", evt_pkt.focusDriver.persona.driverName);
			case HighlightEventType.HET_INCIDENT:
				// The verb is picked at random on every call, so the same clip's caption can
				// change each time it is built.
				string other_driver = evt_pkt.driversInvolved.Count > 0 ? evt_pkt.driversInvolved[ 0 ].persona.driverName : "";
				string[] trades = { "trade paint", "get into it", "make contact" };
				var trade_to_use = trades[ UnityEngine.Random.Range(0, trades.Length) ];
				return string.Format("{0} and {1} {2}", evt_pkt.focusDriver.persona.driverName, other_driver, trade_to_use);
			case HighlightEventType.HET_PIT:
				return "Pit";
			case HighlightEventType.HET_POS_CHANGE:
				// A change of zero counts as a pass.
				int place_change = evt_pkt.focusInitPlace - evt_pkt.focusEndPlace;
				var place = VSUtil.FormatOrdinal(evt_pkt.focusEndPlace);
				var driver_name = evt_pkt.focusDriver.persona.driverName;
				if(place_change >= 0) {
					return string.Format("{0} makes a pass for {1} place", driver_name, place);
				} else {
					return string.Format("{0} drops back to {1} place", driver_name, place);
				}
			case HighlightEventType.HET_START:
				return string.Format("{0} takes the green flag", evt_pkt.focusDriver.persona.driverName);
			case HighlightEventType.HET_YELLOW:
				return string.Format("The yellow flag flies on lap {0}", evt_pkt.lap);
			case HighlightEventType.HET_YELLOW_STAGE:
				// The stage is shown one higher than stored.
				return string.Format("{0} wins stage {1}", evt_pkt.focusDriver.persona.driverName, evt_pkt.stage + 1);
			default:
				return "";
		}
	}
	
	private VSReplay.HighlightOverlayParams create_prev_clip_overlay_params(int clip_idx, List< ReplayClip > clips, bool should_fade, float delay, bool show_cover_up) {
		return create_step_overlay_params(-1, clip_idx, clips, should_fade, delay, true, true, show_cover_up);
	}
	
	private VSReplay.HighlightOverlayParams create_next_clip_overlay_params(int clip_idx, List< ReplayClip > clips, bool should_fade, float delay, bool show_cover_up) {
		return create_step_overlay_params(+1, clip_idx, clips, should_fade, delay, true, true, show_cover_up);
	}
	
	private VSReplay.HighlightOverlayParams create_step_overlay_params(int dir, int clip_idx, List< ReplayClip > clips, bool should_fade, float delay, bool should_trans_off, bool should_trans_on, bool show_cover_up) {
		// Adding the count keeps a step back from clip 0 non-negative. With 8 clips, 0 - 1 gives
		// 7, and 7 + 1 wraps to 0, which is reported as a restart.
		int target_clip_idx = !we_have_valid_clips() ? 0 : (m_replay_clips.Count + clip_idx + dir) % clips.Count;
		bool is_restart = (target_clip_idx == 0);
		return create_clip_overlay_params(target_clip_idx, clips, should_fade, delay, is_restart, should_trans_off, should_trans_on, show_cover_up);
	}

	private VSReplay.HighlightOverlayParams create_next_start_replay_params(ReplayHighlightsMode prev_mode, bool force_no_trans_off, bool show_cover_up) {
		return create_start_replay_params(prev_mode, m_mode, force_no_trans_off, show_cover_up);
	}
	
	private VSReplay.HighlightOverlayParams create_start_replay_params(ReplayHighlightsMode prev_mode, ReplayHighlightsMode next_mode, bool force_no_trans_off, bool show_cover_up) {
		bool should_trans_off = !force_no_trans_off && replay_is_highlight(prev_mode);
		bool should_trans_on = replay_is_highlight(next_mode);
		float delay = 1.0f / 3.0f;
		// we can assume the restart of the replay is the end of a clip encapsulated by the replay
		return create_clip_overlay_params(0, m_replay_clips, true, delay, true, should_trans_off, should_trans_on, show_cover_up);
	}
	
	/// <summary>
	/// With no list or an index past the end, only the restart, fade, transition-on and hidden-lap
	/// fields are set.
	/// </summary>
	private VSReplay.HighlightOverlayParams create_clip_overlay_params(int clip_idx, List< ReplayClip > clips, bool should_fade, float delay, bool is_restart, bool should_trans_off, bool should_trans_on, bool show_cover_up) {
		VSReplay.HighlightOverlayParams param = new VSReplay.HighlightOverlayParams();
		
		if(clips == null || clip_idx >= clips.Count) {
			param.isRestart = true;
			param.shouldFade = true;
			param.shouldTransitionOn = true;
			param.hideHighlightLapDisplay = true;
		} else {
			ReplayClip r_clip = clips[ clip_idx ];
			param.title = create_clip_message(r_clip.eventPacket);
			param.lap = r_clip.eventPacket.lap;
			param.delay = delay;
			param.shouldFade = should_fade;
			param.isRestart = is_restart;
			param.shouldTransitionOff = should_trans_off;
			param.shouldTransitionOn = should_trans_on;
			param.clipCount = clips.Count;
			param.currentClipIdx = clip_idx;
			param.showCoverUp = show_cover_up;
			param.hideHighlightLapDisplay = false;

			param.usePrimary = should_use_primary_driver(r_clip.eventPacket.type);
			param.primaryHeadShot = PersonaAssetWarehouse.GetHeadshot(r_clip.eventPacket.focusDriver.persona);
			param.primaryCar = r_clip.eventPacket.focusDriver.car_idx;

			param.useSecondary = should_use_secondary_driver(r_clip.eventPacket.type);
			// Reads driversInvolved[0], so incident events need at least one involved driver.
			if(param.useSecondary) {
				param.secondaryHeadShot = PersonaAssetWarehouse.GetHeadshot(r_clip.eventPacket.driversInvolved[ 0 ].persona);
				param.secondaryCar = r_clip.eventPacket.driversInvolved[ 0 ].car_idx;
			}
		}
		return param;
	}
	
	private bool should_use_primary_driver(HighlightEventType type) {
		return type != HighlightEventType.HET_YELLOW;
	}
	
	private bool should_use_secondary_driver(HighlightEventType type) {
		return type == HighlightEventType.HET_INCIDENT;
	}
	
	private void set_to_prev_clip() {
		set_to_step_clip(-1);
	}
	
	private void set_to_next_clip() {
		set_to_step_clip(+1);
	}
	
	private void set_to_step_clip(int dir) {
		int clip_step = (dir >= 0) ? +1 : -1;
		// Same wrap as the overlay step; with no clips the target is 0.
		int target_clip_idx = !we_have_valid_clips() ? 0 : (m_replay_clips.Count + m_current_clip_idx + clip_step) % m_replay_clips.Count;
		set_to_clip(target_clip_idx);
	}
	
	private bool we_have_valid_clips() {
		return m_replay_clips != null && m_replay_clips.Count > 0;
	}
	
	/// <summary>
	/// With no clips, this jumps to tick 0 and follows player 1's car. The hat is hidden before the
	/// jump and shown on the new focus car after it.
	/// </summary>
	private void set_to_clip(int clip_idx) {
		if(CarHatsReplayController.isInstantiated) {
			CarHatsReplayController.HideHat(0);
		}
		
		m_current_clip_idx = clip_idx;
		int clip_start_tick = we_have_valid_clips() ? m_replay_clips[ m_current_clip_idx ].startTick : 0;
		int focus_car_idx = we_have_valid_clips() ? m_replay_clips[ m_current_clip_idx ].eventPacket.focusDriver.car_idx : CarList.GetGlobal().GetPlayerCarNumber(0);
		shuttle_to_tick(m_current_tick, clip_start_tick);
		if(DORNEMEXGameMaster.GetGlobal().GetFocusCar(PLAYER_1_VIEWPORT) != focus_car_idx) {
			DORNEMEXGameMaster.GetGlobal().SetFocusCar(PLAYER_1_VIEWPORT, focus_car_idx);
		}
		if(CarHatsReplayController.isInstantiated) {
			CarHatsReplayController.ShowHat(0, focus_car_idx);
		}
		
		DORNEMEXReplayController.GetGlobal().SwitchTVCamera();
	}
	
	/// <summary>
	/// m_is_skipping blocks SkipToClip and CycleHighlightMode until this ends. A running overlay
	/// animation is cut to its end showing the target clip, and then only the transition on plays.
	/// </summary>
	private IEnumerator crt_skip_to_clip(int direction) {
		bool should_skip = m_replay_highlights_overlays.IsPlaying();
		float delay = 0.5f;

		// render clip at the end of animation
		if(should_skip) {
			m_is_skipping = true;
			m_replay_highlights_overlays.SkipToAnimComplete(create_step_overlay_params(direction, m_current_clip_idx, m_replay_clips, true, delay, true, true, true));
		}
		
		while(m_replay_highlights_overlays.IsPlaying()) {
			yield return null;
		}
		
		// Built before set_to_step_clip moves the index, so the params and the step target the
		// same clip.
		VSReplay.HighlightOverlayParams param = create_step_overlay_params(direction, m_current_clip_idx, m_replay_clips, true, delay, true, true, true);
		if(should_skip) {
			set_to_step_clip(direction);
			m_replay_highlights_overlays.PlayTransOn(param);
		} else {
			System.Action step = direction >= 0 ? new System.Action(set_to_next_clip) : new System.Action(set_to_prev_clip);
			m_replay_highlights_overlays.TransitionClip(param, step, true, false);
		}
		
		m_is_skipping = false;
	}
	
	private IEnumerator crt_cycle_highlight() {
		bool should_skip = m_replay_highlights_overlays.IsPlaying();
		var prev_mode = m_mode;
		
		// render the active clip immediately, at highest
		// transition out speed
		if(should_skip) {
			m_is_skipping = true;
			m_replay_highlights_overlays.SkipToAnimComplete(create_start_replay_params(prev_mode, m_mode, false, true));
		}
		
		while(m_replay_highlights_overlays.IsPlaying()) {
			yield return null;
		}
		
		// When the new mode is the full replay, the transition off is suppressed.
		prev_mode = m_mode;
		m_mode = get_next_replay_highlight_mode(m_mode);
		update_replay_clips();
		if(should_skip) {
			skip_to_replay_start(prev_mode, replay_is_highlight(m_mode) == false);
		} else {
			start_replay(prev_mode, replay_is_highlight(m_mode) == false);
		}
		m_is_skipping = false;
	}
	
	private void update_replay_clips() {
		m_current_clip_idx = 0;
		switch(m_mode) {
			case ReplayHighlightsMode.RHM_SHORT:
				m_replay_clips = m_short_replay;
				break;
			case ReplayHighlightsMode.RHM_MEDIUM:
				m_replay_clips = m_medium_replay;
				break;
			case ReplayHighlightsMode.RHM_LONG:
				m_replay_clips = m_long_replay;
				break;
			case ReplayHighlightsMode.RHM_NONE:
				m_replay_clips = null;
				break;
			default:
				m_replay_clips = null;
				break;
		}
		
		DORNEMEXReplayController.GetGlobal().SetPlaybackMode(GetPlaybackMode());
	}
	
	private void start_replay(ReplayHighlightsMode prev_mode, bool force_no_trans_off) {
		VSReplay.HighlightOverlayParams param = create_next_start_replay_params(prev_mode, force_no_trans_off, /*show_cover_up=*/true);
		// the cockpit tv camera glitch appears to confuse the overlays
		bool do_cam_swap = !CarHatsReplayController.isInstantiated;
		m_replay_highlights_overlays.TransitionClip(param, () => set_to_clip(0), /*with_fade=*/false, do_cam_swap);
	}
	
	private void skip_to_replay_start(ReplayHighlightsMode prev_mode, bool force_no_trans_off) {
		VSReplay.HighlightOverlayParams param = create_next_start_replay_params(prev_mode, force_no_trans_off, /*show_cover_up=*/true);
		set_to_clip(0);
		m_replay_highlights_overlays.PlayTransOn(param);
	}
	
	private bool replay_is_highlight(ReplayHighlightsMode mode) {
		return mode != ReplayHighlightsMode.RHM_NONE;
	}
	
	private ReplayHighlightsMode get_next_replay_highlight_mode(ReplayHighlightsMode mode) {
		// Cycles NONE, SHORT, MEDIUM, LONG, then back to NONE: from LONG (3), (3 + 4 + 1) % 4
		// gives 0.
		return (ReplayHighlightsMode)(((int)m_mode + (int)ReplayHighlightsMode.LENGTH + 1) % (int)ReplayHighlightsMode.LENGTH);
	}
	
	private static bool is_car_event_eligible(RaceMode rm, int car) {
		LCarStats stats = new LCarStats();
		PhysDLL.LMPhysicsGetCarStats(stats, car);
		OverlayFactory.PittingState ps = OverlayFactory.GetPittingState(rm, stats, car);
		return ps == OverlayFactory.PittingState.None || ps == OverlayFactory.PittingState.WantsToPit;
	}

	void IReplayableElement.UpdateRecording(int tick) {
		if(m_is_readonly) {
			return;
		}

		// Analysis runs once per SLEEP_INTERVAL, on ticks 200, 650, 1100 and so on, 7.5 s apart at
		// 60 ticks per second. m_current_tick is still set on every recorded tick, so flags,
		// collisions and stage wins get exact ticks.
		bool do_analysis = (tick % SLEEP_INTERVAL) == 200;
		
		m_current_tick = tick;
		if(do_analysis) {
			// this section checks the live feed that comes from m_current_packet and determines the events.
			// events are added to the internal data structures.

			RaceMode rm = PhysDLL.GetRaceMode();
			if(rm != RaceMode.RM_RACE) {
				return;
			}

			m_awake_count++;

			CarList cl = CarList.GetGlobal();
			
			// the current time events are stored, used to check interest and decide if incident gets added
			List< EventPacket > possible_events = new List< EventPacket >();
			// the place to indexes of cars who were at that place, used to populate drivers involved for passes
			int[] car_idxs_by_place = new int[cl.GetRacingCarCount()];

			for(int ii = 0; ii < cl.GetRacingCarCount(); ii++) {
				PhysType.LCarPacket p = DORNEMEXPhysXProvider.GetGlobal().GetCarPacket(ii);
				CarPacket cp = new CarPacket();
				cp.lap = p.cur_lap;
				cp.place = p.place;
				cp.isEventEligible = is_car_event_eligible(rm, ii);
				// the race controller has changed the place it's bad to check
				// just in case we do store it
				m_car_data_current[ ii ] = cp;
				
				CarPacket buffer_1 = cp; // most recent packet in case we never get an incident
				if(m_awake_count > 0) { // we ignore the first awake because there are invalid buffer_2 place values
				int incident_idx = m_recent_incidents.FindIndex(( IncidentPacket x ) => { return x.focusCar == ii; });
				bool was_tracked_incident = incident_idx >= 0;
				bool was_tracked_yellow_incident = was_tracked_incident && m_recent_incidents[ incident_idx ].wasYellow;
					
					// if the incident is currently active then we should do nothing to the buffers yet, but we must stop
					// otherwise we risk storing bad values from the clips
					if(!(was_tracked_incident && should_wait_for_next_awake(m_recent_incidents[ incident_idx ].tick))) {
						// With a tracked incident, the car is compared against the sample two
						// analyses back, so its place from before the crash is used. Otherwise it
						// is compared against one analysis back. carsInvolved always holds the one
						// car added in NotifyCollision.
						CarPacket buffer_2 = was_tracked_incident ? m_car_data_buffer_2[ ii ] : m_car_data_buffer_1[ ii ];
						CarPacket involved_buf2 = was_tracked_incident
							? m_car_data_buffer_2[ m_recent_incidents[ incident_idx ].carsInvolved[ 0 ] ]
							: new CarPacket();

						// While the most recently recorded flag change is RF_NONE, the newer side
						// of the comparison becomes the previous sample. The event is then stamped
						// one tick before that flag change.
						int target_tick = tick;
						if(m_flags.Count > 0) {
							FlagPacket f = m_flags[ m_flags.Count - 1 ];
							if(f.flag == RaceFlag.RF_NONE) {
								buffer_1 = m_car_data_buffer_1[ ii ];
								target_tick = f.tick - 1;
							}
						}

						// Places count from 1, so a positive delta means the car moved up: 5th to
						// 3rd gives 2, and 3rd to 5th gives -2.
						int delta = buffer_2.place - buffer_1.place;
						
						VSCurrentLapPanel.CurrentLapInfo cur_lap_info = VSCurrentLapPanel.CalculateCurrentLapInfo(DORNEMEXGameMaster.GetGlobal(), p.cur_lap);
						// only track the player on the first awake - we will never see mod points before the first awake happens
						bool is_player_car = DORNEMEXGameMaster.GetGlobal().IsPlayerCar(ii);
						// Only player cars get a start event, and only at the first counted awake.
						bool was_start = is_player_car && m_awake_count == 1;
						// A finish is a player car moving from the final lap count to beyond it
						// between samples, e.g. lap 200 then 201 in a 200-lap race.
						bool was_finish = is_player_car && buffer_2.lap == cur_lap_info.num_laps && buffer_1.lap > cur_lap_info.num_laps;
						// Place changes while lap is 0 are ignored.
						bool was_place_change = (delta != 0) && buffer_1.lap != 0;
						bool was_stage_win = m_recent_stage_packet != null && m_recent_stage_packet.stageWinnerCarIdx == ii;
						
						// A car must be eligible (not pitting, or only wanting to pit) in all
						// three samples. A tracked incident alone never raises an event. It only
						// changes the type and score of one raised by a start, finish, stage win
						// or place change.
						bool should_add_event = ((cp.isEventEligible && m_car_data_buffer_1[ii].isEventEligible && m_car_data_buffer_2[ii].isEventEligible) && (was_start || was_finish || was_stage_win || was_place_change));
						
						if(m_awake_count > 1) { // placeholder for start grid - we want to record the driver who started in each place
							// Places are 1-based, so the car in 1st goes in slot 0. This is filled
							// only from the second counted awake on.
							car_idxs_by_place[ buffer_2.place - 1 ] = ii;
						}
						
						// Awake 0 never reaches here, and awake 1 can record only starts.
						if(should_add_event && (m_awake_count > 1 || was_start)) {
							InterestParams interest_params = new InterestParams();
							interest_params.carIdx = ii;
							interest_params.placeDelta = delta;
							interest_params.place = buffer_1.place;
							interest_params.wasStartOrFinish = was_start || was_finish;
							interest_params.wasIncident = was_tracked_incident;
							interest_params.wasYellow = was_tracked_yellow_incident;
							interest_params.wonStage = was_stage_win;
							int interest = calc_interest_score(interest_params);
							
							// A player's car alone scores 30 and always clears this threshold. An
							// AI car must make up the rest from place, movement, playoff status
							// and flags.
							if(interest >= INTEREST_SCORE_INTERESTING_THRESHOLD) {
								EventPacket evt_pkt = new EventPacket();
								// the panel counts laps up until the completion of a lap, thus
								evt_pkt.lap = buffer_2.lap;
								evt_pkt.tick = target_tick;
								evt_pkt.focusInitPlace = buffer_2.place;
								evt_pkt.focusEndPlace = buffer_1.place;
								// -1 marks events that are not stage wins.
								evt_pkt.stage = was_stage_win ? m_recent_stage_packet.stage : -1;
								evt_pkt.interestScore = interest;
								evt_pkt.focusDriver = new DriverPacket { car_idx = ii, persona = cl[ ii ].persona };
								
								evt_pkt.driversInvolved = new List< DriverPacket >();
								// When several apply, this order decides the type: start, finish,
								// stage win, incident, then place change.
								if(was_start) {
									evt_pkt.type = HighlightEventType.HET_START;
								} else if(was_finish) {
									evt_pkt.type = HighlightEventType.HET_FINISH;
								} else if(was_stage_win) {
									evt_pkt.type = HighlightEventType.HET_YELLOW_STAGE;
								} else if(was_tracked_incident) {
									evt_pkt.type = HighlightEventType.HET_INCIDENT;
									
									evt_pkt.incidentPacket = m_recent_incidents[ incident_idx ];
									evt_pkt.involvedInitPlace = involved_buf2.place;
								} else if(was_place_change) {
									evt_pkt.type = HighlightEventType.HET_POS_CHANGE;
								}
								
								possible_events.Add(evt_pkt);
							}
						}
					}
				}
			}
			
			if(m_awake_count > 1) {
				// this section assumes that possible_events is sorted from highest (largest interest value) to lowest and adds involved drivers
				// to possible_events. the reason that we make this assumption is we want the highest value interesting events to get involved
				// drivers without taking from high value interesting events
				for(int possible_event_idx = 0; possible_event_idx < possible_events.Count; possible_event_idx++) {
					EventPacket evt_pkt = possible_events[ possible_event_idx ];
					evt_pkt.driversInvolved = new List< DriverPacket >();
					
					if(evt_pkt.focusInitPlace != evt_pkt.focusEndPlace) {
						bool is_moving_backwards = evt_pkt.focusInitPlace > evt_pkt.focusEndPlace;
						int place_start = is_moving_backwards ? evt_pkt.focusInitPlace : evt_pkt.focusEndPlace;
						int place_end = is_moving_backwards ? evt_pkt.focusEndPlace : evt_pkt.focusInitPlace;
						
						for(int place = place_start; place >= place_end; place--) {
							int other_car_idx = car_idxs_by_place[ place - 1 ];
							
							// focus driver is added later
							if(other_car_idx == evt_pkt.focusDriver.car_idx) {
								continue;
							}
							
							DriverPacket other_driver = new DriverPacket();
							other_driver.car_idx = other_car_idx;
							other_driver.persona = cl[ other_car_idx ].persona;
							
							evt_pkt.driversInvolved.Add(other_driver);
						}
						
						evt_pkt.interestScore += calc_interest_for_involved_drivers(evt_pkt.driversInvolved);
						possible_events[ possible_event_idx ] = evt_pkt;
					}
				}
			}
			
			// this section partially invalidates event packets that are below a minimum involved driver eligibility
			for(int event_packet_idx = possible_events.Count - 1; event_packet_idx >= 0; event_packet_idx--) {
				// An event with no involved drivers divides 0f by 0, which gives NaN. NaN compared
				// with ELIGIBLE_THRESH is false, so such events, for example starts on the first
				// counted awake, are never removed here. Otherwise at least 60% of involved
				// drivers must be eligible in all three samples: 2 of 3 passes (0.67), 1 of 2
				// fails (0.5).
				EventPacket possible_evt = possible_events[ event_packet_idx ];
				
				// at least a majority of involved drivers must be eligible for the clip to be counted
				int driversInvolvedAndEligible = 0;
				for(int ii = 0; ii < possible_evt.driversInvolved.Count; ii++) {
					int car_idx = possible_evt.driversInvolved[ ii ].car_idx;
					if(m_car_data_current[ car_idx ].isEventEligible
						&& m_car_data_buffer_1[ car_idx ].isEventEligible
						&& m_car_data_buffer_2[ car_idx ].isEventEligible) {
						
						driversInvolvedAndEligible++;
					}
				}
				// remove events where not enough drivers are valid
				if((float)driversInvolvedAndEligible / possible_evt.driversInvolved.Count < ELIGIBLE_THRESH) {
					possible_events.RemoveAt(event_packet_idx);
				}
			}
			
			// this section sorts all possible events and filters out ones that have overlapping driversInvolved lists
			possible_events.Sort((EventPacket a, EventPacket b) => { return b.interestScore - a.interestScore; });
			
			// Events are now in descending score order, so the best event claims its places first.
			// Lower events touching a claimed place are skipped.
			List< int > captured_ranges = new List< int >();
			List< int > highlight_drivers = new List< int >();
			
			for(int ii = 0; ii < possible_events.Count; ii++) {
				highlight_drivers.Clear();
				
				bool overlaps = false;
				// The range runs upward from focusInitPlace to focusEndPlace.
				for(int pp = possible_events[ ii ].focusInitPlace; pp <= possible_events[ ii ].focusEndPlace; pp++) {
					if(captured_ranges.Contains(pp)) {
						overlaps = true;
						break;
					}
				}
				
				if(!overlaps) {
					EventPacket evt_pkt = possible_events[ ii ];
					
					// The incident partner goes after any drivers added earlier, and
					// involvedEndPlace comes from the newest sample.
					if(evt_pkt.incidentPacket != null && evt_pkt.incidentPacket.carsInvolved != null && evt_pkt.incidentPacket.carsInvolved.Count > 0) {
						DriverPacket other_driver = new DriverPacket();
						other_driver.car_idx = evt_pkt.incidentPacket.carsInvolved[ 0 ];
						other_driver.persona = CarList.GetGlobal()[ other_driver.car_idx ].persona;
						evt_pkt.driversInvolved.Add(other_driver);
						evt_pkt.involvedEndPlace = m_car_data_current[ other_driver.car_idx ].place;
						
						highlight_drivers.Add(other_driver.car_idx);
					}
					
					// Places are claimed only from the second counted awake on.
					if(m_awake_count > 1) {
						for(int place = evt_pkt.focusInitPlace; place <= evt_pkt.focusEndPlace; place++) {
							captured_ranges.Add(place);
							
							int car_idx = place - 1;
							int other_car_idx = car_idxs_by_place[ car_idx ];
							
							// skip if the other car involved is already here
							if(other_car_idx == evt_pkt.focusDriver.car_idx || highlight_drivers.Contains(other_car_idx)) {
								continue;
							}
							
							DriverPacket other_driver = new DriverPacket();
							other_driver.car_idx = other_car_idx;
							other_driver.persona = CarList.GetGlobal()[ other_car_idx ].persona;
							evt_pkt.driversInvolved.Add(other_driver);
							
							highlight_drivers.Add(other_car_idx);
						}
					}
					
					m_highlight_events.Add(evt_pkt);
				}
			}
			
			// this section invalidates incidents that are still being tracked. we do it here so we don't pick up a dead car in the incident after we scan for events
			for(int ii = m_recent_incidents.Count - 1; ii >= 0; ii--) {
				// Incidents still inside their window stay for a later analysis; the rest were
				// just scored and are dropped.
				if(!should_wait_for_next_awake(m_recent_incidents[ii].tick)) {
					m_recent_incidents.RemoveAt(ii);
				}
			}
			
			// highlight_data has a new value at the front, the other buffer is swapped to the front
			
			CarPacket[] temp_data_packets = m_car_data_buffer_2;
			// Rotates the three arrays without allocating. Current becomes buffer 1, buffer 1
			// becomes buffer 2, and the oldest array is reused as current after its lap and place
			// are set to -1.
			m_car_data_buffer_2 = m_car_data_buffer_1;
			m_car_data_buffer_1 = m_car_data_current;
			m_car_data_current = temp_data_packets;
			reset_car_packets(m_car_data_current);
			// A stage win is seen only by the analysis right after NotifyStageComplete.
			m_recent_stage_packet = null;
		}
	}

	void IReplayableElement.UpdatePlayback(int tick) {
		if(ReplayIsHighlight()) {
			update_highlight_tick(tick);
		}

		// Set after the clip logic, so a jump made there is measured from the previous frame's
		// tick.
		m_current_tick = tick;
	}

	/// <summary>
	///  Current tick being replayed by us, globally
	/// </summary>
	public int GetCurrentTick() {
		return m_current_tick;
	}
	
	public string GetCurrentClipDescription() {
		if(m_current_clip_idx < 0 || !we_have_valid_clips()) {
			return "";
		}
		
		EventPacket evt_pkt = m_replay_clips[ m_current_clip_idx ].eventPacket;
		
		return create_clip_message(evt_pkt);
	}

	public int GetCurrentClipInterestScore() {
		if(!we_have_valid_clips()) {
			return 0;
		}

		if(m_current_clip_idx < 0) {
			return 0;
		}

		return m_replay_clips[ m_current_clip_idx ].eventPacket.interestScore;
	}
	
	public void SetReplayFader(VSReplayFader replay_fader) {
		m_replay_fader = replay_fader;
	}
	
	public void SetReplayHighlightsOverlays(VSReplay replay_highlights_overlays) {
		m_replay_highlights_overlays = replay_highlights_overlays;
	}
	
	private bool is_replay_highlight_overlay_active() {
		return m_replay_highlights_overlays != null && m_replay_highlights_overlays.gameObject.activeSelf;
	}
	
	private void inhibit_replay_tv_camera_change(int elapsed_ticks, int ticks_until_end_of_clip) {
		// Keeps the TV camera fixed within 90 ticks (1.5 s) of either end of a clip.
		if(ticks_until_end_of_clip < 90 || elapsed_ticks < 90) {
			DORNEMEXReplayController.GetGlobal().InhibitTVCameraChange();
		}
	}
	
	private void update_highlight_tick(int tick) {
		if(m_replay_clips == null || m_replay_clips.Count <= 0) {
			return;
		}
		
		// if the check passes, we are in a clip, else we are in the replay start frame
		if(m_current_clip_idx >= 0) {
			// clip end frame is exclusive, it has not yet been rendered at this tick
			int time_remaining = m_replay_clips[ m_current_clip_idx ].endTick - FADE_FRAME_LENGTH - tick;
			int elapsed_time = tick - m_replay_clips[ m_current_clip_idx ].startTick;
			inhibit_replay_tv_camera_change(elapsed_time, time_remaining);
			// Reaches 0 FADE_FRAME_LENGTH ticks before endTick, so a clip ending at 5000 starts
			// its transition at tick 4980.
			if(time_remaining <= 0) {
				// After the last clip, set_to_next_clip wraps to clip 0 behind a restart.
				if((m_current_clip_idx + 1) % m_replay_clips.Count == 0) {
					// replay overlay is restarting
					if(is_replay_highlight_overlay_active()) {
						VSReplay.HighlightOverlayParams param = create_next_clip_overlay_params(m_current_clip_idx, m_replay_clips, true, 0f, /*show_cover_up=*/false);
						m_replay_highlights_overlays.TransitionClip(param, set_to_next_clip, true, false);
					} else {
						m_replay_fader.RestartFade(set_to_next_clip);
					}
				} else {
					if(is_replay_highlight_overlay_active()) {
						VSReplay.HighlightOverlayParams param = create_next_clip_overlay_params(m_current_clip_idx, m_replay_clips, true, 0f, /*show_cover_up=*/false);
						m_replay_highlights_overlays.TransitionClip(param, set_to_next_clip, true, false);
					} else {
						set_to_next_clip();
					}
				}
			}
		} else {
			// im not entirely sure if this replayfader hack is necessary anymore but without it
			// the replay starts in the middle of the first event highlight (or near it)
			m_replay_fader.RestartFade( () => set_to_clip( 0 ) );
		}
	}
	
	public void StartHighlights() {
		if(!is_subsystem_enabled()) {
			m_replay_highlights_overlays.DisableHighlightsOverlays();
			return;
		}
		
		start_replay(m_mode, /*force_no_trans_off=*/true);
	}
	
	public DORNEMEXReplayController.PlaybackMode GetPlaybackMode()
	{
		return replay_is_highlight(m_mode) ? DORNEMEXReplayController.PlaybackMode.HighlightMode : DORNEMEXReplayController.PlaybackMode.Interactive;
	}
	
	public void SkipToClip(int direction) {
		bool should_skip = !m_is_skipping;
		if(should_skip) {
			DORNEMEXCoroutine.StartCoroutine(crt_skip_to_clip(direction));
		}
	}
	
	public bool ReplayIsHighlight() {
		return replay_is_highlight(m_mode);
	}
	
	public void CycleHighlightMode() {
		if(!is_subsystem_enabled() || Policy.IsMarketingBuild()) {
			return;
		}
		
		if(!m_is_skipping) {
			DORNEMEXCoroutine.StartCoroutine(crt_cycle_highlight());
		}
	}
	
	public string GetFriendlyModeName()
	{
		switch(m_mode) {
		case ReplayHighlightsMode.RHM_LONG:
			return "Long Replay";
		case ReplayHighlightsMode.RHM_MEDIUM:
			return "Medium Replay";
		case ReplayHighlightsMode.RHM_NONE:
			return "Full Replay";
		case ReplayHighlightsMode.RHM_SHORT:
			return "Short Replay";
		default:
			return "";
		}
	}

	private StagePacket m_recent_stage_packet;

	public void NotifyStageComplete(int stage_winner_car_idx) {
		m_recent_stage_packet = new StagePacket();
		m_recent_stage_packet.stageWinnerCarIdx = stage_winner_car_idx;
		// Kept only until the next analysis; a second stage completion before then replaces it.
		m_recent_stage_packet.tick = m_current_tick;
		// NOTE !!!
		// the stage status hasn't updated at this point
		m_recent_stage_packet.stage = DORNEMEXGameMaster.GetGlobal().GetStageStatus().cur_stage;
	}

	void ICarCollisionListener.NotifyCollision(int car_idx, Rigidbody car_rb, Collision c) {
		if(m_is_readonly) {
			return;
		}
		
		// The list was created with capacity MAX_RECENT_INCIDENTS, so once 128 incidents are
		// waiting, further collisions are ignored until analyses drop some.
		if(m_recent_incidents.Count >= m_recent_incidents.Capacity) { return; }
		
		var other_body = c.rigidbody;
		if(other_body == null) { return; }
		
		var other_notifier = other_body.GetComponent< CarCollisionNotifier >();
		if(other_notifier == null) { return; }
		// Collision.impulse is the total over all contacts; dividing by the contact count makes
		// the threshold apply per contact.
		Vector3 normalized_impulse = c.impulse / (float)c.contacts.Length;
		
		int other_car = other_notifier.GetCarIndex();
		// Contacts with the pace car never count.
		if(CarList.GetGlobal()[ other_car ].IsPaceCar()) {
			return;
		}
		
		if(normalized_impulse.magnitude < MIN_IMPACT_MAGNITUDE) { return; }
		
		int current_car = car_idx;
		IncidentPacket incident_packet = new IncidentPacket();
		// The car reporting the collision is the focus, and the car it hit is the one involved.
		incident_packet.focusCar = current_car;
		incident_packet.tick = m_current_tick;
		incident_packet.carsInvolved = new List< int >();
		incident_packet.carsInvolved.Add(other_car);
		m_recent_incidents.Add(incident_packet);
	}
}
