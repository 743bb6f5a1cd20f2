/*
 * Builds the complete set of named screens and controllers for a race weekend. This covers
 * pre-race menus, the in-game HUD for each splitscreen viewport, pit and yellow-flag flows,
 * post-race results, multiplayer lobby glue and cut scenes. Each overlay has an update function
 * that receives an input or tick message and returns either the overlay to switch to or null to
 * stay. Successors are mostly found lazily through the Library name indexer when a message
 * arrives, so registration order matters only where an overlay is looked up while another is being
 * built. Per-viewport overlays live in cloned sub-libraries and are combined into OverlaySets. The
 * top-level handler of each set counts children that have reached a sentinel name to tell when
 * every player is done.
 */
using Overlay;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no instance state of its own. Shared state lives in the Library passed around and in local
/// variables captured by the update lambdas, which keeps those variables alive between messages.
/// </summary>
public class OverlayFactory {
	/// <summary>
	/// ShouldMPEscMenuConsumeKeys compares against this name, so the idle multiplayer menu overlay
	/// must keep exactly this name.
	/// </summary>
	private const string mp_inactive_escmenu_name = "mp-inactive-escmenu";

	/// <summary>
	/// Calls f once per real race mode, in the order practice, qualify, race. Per-mode overlays are
	/// registered through this, so each mode gets exactly one instance and no name is registered
	/// twice.
	/// </summary>
	private static void for_all_race_modes(Action<PhysType.RaceMode> f) {
		f(PhysType.RaceMode.RM_PRACTICE);
		f(PhysType.RaceMode.RM_QUALIFY);
		f(PhysType.RaceMode.RM_RACE);
	}

	/// <summary>
	/// One race-day menu overlay is registered per mode. Their names must differ per mode because
	/// Library asserts that names are unique.
	/// </summary>
	private static void add_raceday_menus(Library l, Overlay.IVisualLibrary vl) {
		for_all_race_modes(r => {
			// Library's + operator appends to the same instance and returns it. Reassigning the
			// captured parameter therefore still fills the caller's library.
			l += new Overlay.RaceDayOverlay(l, vl, r);
		});
	}

	/// <summary>
	/// Returns a fresh array on each call, so the configs built below never share one right-side
	/// array instance.
	/// </summary>
	private static string[] get_default_right_info_panel_set() {
		return new[] {
			"CarStatusPanel",
		};
	}

	/// <summary>
	/// Practice shows the sponsor panel by default and falls back to the "empty" panel when no
	/// panel is chosen.
	/// </summary>
	private static Overlay.InfoPanelConfig make_practice_info_panel_cfg() {
		var cfg = new Overlay.InfoPanelConfig();
		cfg.default_panel = "PracticeSponsorPanel";
		cfg.nopanel_panel = "empty";
		cfg.left_set = new[] {
			"PracticeSponsorPanel",
			"LapInfoPanel",
		};
		cfg.right_set = get_default_right_info_panel_set();
		return cfg;
	}

	/// <summary>
	/// The race config assigns no nopanel_panel, so that field keeps whatever default
	/// InfoPanelConfig gives it.
	/// </summary>
	private static Overlay.InfoPanelConfig make_race_info_panel_cfg() {
		var cfg = new Overlay.InfoPanelConfig();
		cfg.default_panel = "empty";
		cfg.left_set = new[] {
			"LapInfoPanel",
			"LeaderboardPanel",
		};
		cfg.right_set = get_default_right_info_panel_set();
		return cfg;
	}

	/// <summary>
	/// Reads the physics qualify status at the moment of the call. Nothing is cached, so the answer
	/// reflects the current qualify setup.
	/// </summary>
	private static bool are_all_qualify_sessions_apparently_time_limited() {
		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);
		return qs.is_time_limited;
	}

	/// <summary>
	/// Picks the left-side panels from the qualify status. Untimed qualifying shows the sponsor and
	/// lap panels; time-limited qualifying shows the session time panel and the session standings.
	/// The status is read once, when add_info_panels builds the config during library creation, so
	/// a later change in qualify setup does not switch panels.
	/// </summary>
	private static Overlay.InfoPanelConfig make_qualify_info_panel_cfg() {
		var cfg = new Overlay.InfoPanelConfig();
		bool timed = are_all_qualify_sessions_apparently_time_limited();
		const string qualify_leaderboard_name = "QualifyStandingsPanel_Session";
		if (!timed) {
			cfg.default_panel = "QualifySponsorPanel";
			cfg.nopanel_panel = "empty";
			cfg.left_set = new[] {
				"QualifySponsorPanel",
				"LapInfoPanel",
			};
		} else {
			cfg.default_panel = "QualifyTimePanel_Session";
			cfg.nopanel_panel = "empty";
			cfg.left_set = new[] {
				"QualifyTimePanel_Session",
				qualify_leaderboard_name,
			};
		}
		cfg.right_set = get_default_right_info_panel_set();
		return cfg;
	}

	/// <summary>
	/// Any mode other than practice or qualify gets the race layout, including virtual race modes.
	/// </summary>
	private static Overlay.InfoPanelConfig get_cfg_for_racemode(PhysType.RaceMode r) {
		if (r == PhysType.RaceMode.RM_PRACTICE) {
			return make_practice_info_panel_cfg();
		} else if (r == PhysType.RaceMode.RM_QUALIFY) {
			return make_qualify_info_panel_cfg();
		} else { // race
			return make_race_info_panel_cfg();
		}
	}

	/// <summary>
	/// The controller and visual names both come from policy for the mode. The viewport index
	/// selects which player's data the panel follows.
	/// </summary>
	private static Overlay.IOverlay make_lap_panel(Overlay.IVisualLibrary vl, PhysType.RaceMode rm, int viewport_idx) {
		return new Overlay.LapPanelOverlay(vl,
			Overlay.OverlayPolicy.GetLapPanelControllerName(rm),
			Overlay.OverlayPolicy.GetLapPanelVisualName(rm),
			viewport_idx
			);
	}

	/// <summary>
	/// Ordered from intent to leave the track through to driving out of the pit lane.
	/// GetPittingState is the only producer shown, and None means the car is not pitting at all.
	/// </summary>
	public enum PittingState {
		None,
		WantsToPit,
		HasTakenPitFork,
		DrivingToPitStall,
		EnteringPitStall,
		InPitStall,
		Leaving
	}

	/// <summary>
	/// The cast throws InvalidCastException if the looked-up overlay does not implement
	/// IEscMenuOverlay. The return target is the name of the layout that opened the menu; the focus
	/// player decides whose controller drives the menu.
	/// </summary>
	private static Overlay.IOverlay configure_and_return_escmenu(Overlay.IOverlay o, string return_to, int focus_player_idx) {
		var esc_menu = (Overlay.IEscMenuOverlay)o;
		esc_menu.SetReturnToOverlay(return_to);
		esc_menu.SetFocusPlayer(focus_player_idx);
		return o;
	}

	/// <summary>
	/// Multiplayer gets no per-mode esc menus here. Handlers built with a null menu name, as
	/// add_yf_overlays does in multiplayer, never open one.
	/// </summary>
	private static void add_escmenus(Library l, Overlay.IVisualLibrary vl) {
		if (Overlay.OverlayHelper.IsMultiplayer()) {
			return;
		}
		for_all_race_modes(r => {
			l += new Overlay.EscMenuOverlay(l, vl, r);
		});
		// The yellow-flag esc menu is built from a single policy-named visual rather than once per
		// race mode.
		l += new Overlay.EscMenuOverlay(vl[Overlay.OverlayPolicy.GetYFEscMenuName()], l, vl);
	}

	/// <summary>
	/// Splitscreen has no mirror, so null is returned and every caller checks for it. Otherwise the
	/// RearViewMirror component is taken from the race-mode static in-game visual package of the
	/// given visual library.
	/// </summary>
	private static RearViewMirror get_rear_view_mirror(Overlay.IVisualLibrary vl, int viewport_idx) {
		if (Overlay.OverlayHelper.IsSplitscreen()) {
			return null;
		}
		var name = Overlay.OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_RACE);
		return Overlay.OverlayHelper.GetComponentFromVisualPackage<RearViewMirror>(vl[name]);
	}

	/// <summary>
	/// A disconnected-controller index of 0 or more means some player lost a controller. That
	/// counts as a pause request just like the platform's own pause state.
	/// </summary>
	private static bool is_platform_requesting_escmenu() {
		return DORNEMEX.PlatformProxy.platformFeatures.GetPlatformState().ShouldPause() || DORNEMEX.PlatformProxy.platformUserFeatures.GetDisconnectedControllerMonitor().GetDisconnectedControllerPlayerIdx() >= 0;
	}

	/// <summary>
	/// IsSafeToPause is checked first, so neither a Start press nor a platform request can open the
	/// menu while the game master forbids pausing.
	/// </summary>
	private static bool should_bring_up_pause_menu(Overlay.OverlayMessage k) {
		if (!DORNEMEXGameMaster.GetGlobal().IsSafeToPause()) {
			return false;
		}
		return k.msg == Overlay.Message.Start || is_platform_requesting_escmenu();
	}

	/// <summary>
	/// Builds the handler that every in-game top-level set falls back to. Outside Deactivate, a
	/// pause request opens the named esc menu, configured to return to invoking_layout_name. A Back
	/// press may end the race at once or jump to the debug replay, depending on policy; all other
	/// messages return null.
	/// </summary>
	private static Overlay.UpdateFunc make_ingame_key_handler_toplevel(
		Overlay.IOverlayLibrary l,
		Overlay.IVisualLibrary vl,
		string escmenu_name,
		string invoking_layout_name) {
		return k => {
			if (k.msg != Overlay.Message.Deactivate && should_bring_up_pause_menu(k) && escmenu_name != null) {
				// Decides which player owns the menu. A Start press uses the pressing controller;
				// otherwise a disconnected controller's player is used; otherwise player 0. For
				// example, a platform pause with no lost controller gives player 0.
				var invoke_player = 0;
				int ctrl_lost_cand = DORNEMEX.PlatformProxy.platformUserFeatures.GetDisconnectedControllerMonitor().GetDisconnectedControllerPlayerIdx();
				if (k.msg == Overlay.Message.Start) {
					invoke_player = k.controller_idx;
				} else if (ctrl_lost_cand >= 0) {
					invoke_player = ctrl_lost_cand;
				}
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Pause);
				return configure_and_return_escmenu(l[escmenu_name], invoking_layout_name, invoke_player);
			} else if (k.msg == Overlay.Message.Back) {
				// Only one policy branch acts; if neither policy is on, Back does nothing and
				// falls through to null.
				if (Overlay.OverlayPolicy.ShouldQuicklyEndRaceOnBackButton()) {
					PhysDLL.PhysicsForceRaceOver();
				} else if (Overlay.OverlayPolicy.ShouldGoToDebugReplayOnBackButton()) {
					// Debug replay mode is entered on the record provider before physics is told
					// the race is over, and control then passes to the "Replay" overlay.
					DORNEMEXProviderManager.GetGlobal().GetRecordProvider().EnterDebugReplayMode();
					PhysDLL.PhysicsPostRace();
					return l["Replay"];
				}
			}
			return null;
		};
	}

	/// <summary>
	/// True when any bit of f is set in v. A flag value combining several bits matches on any one
	/// of them.
	/// </summary>
	private static bool is_flag_set(PhysType.DriverStatus v, PhysType.DriverStatus f) {
		return (v & f) != 0;
	}

	/// <summary>
	/// With no network connection, pit tasks are on in every mode. With a connection, race mode
	/// enables them, qualify disables them, and any other mode enables them only in splitscreen.
	/// For example, connected practice outside splitscreen gives false.
	/// </summary>
	public static bool ArePitTasksEnabled(PhysType.RaceMode rm) {
		if (get_nc() == null) {
			return true;
		}
		if (rm == PhysType.RaceMode.RM_RACE) {
			return true;
		}
		if (rm == PhysType.RaceMode.RM_QUALIFY) { // (but not multiplayer qualify)
			return false;
		}
		if (Overlay.OverlayHelper.IsSplitscreen()) {
			return true;
		}
		return false;
	}

	private static bool is_pit_garage_enabled(PhysType.RaceMode rm) {
		if (ArePitTasksEnabled(rm)) {
			return false;
		}
		bool is_mp_practice = false;
		safe_nc_op(nc => {
			var info = nc.GetInfo();
			is_mp_practice = info != null && info.purpose == "practice";
		});
		return is_mp_practice && false;
	}

	/// <summary>
	/// A finished car reports None regardless of its flags. When pit tasks are off, only the coarse
	/// states InPitStall, Leaving and None occur, and PIT_DESIRE alone maps to Leaving. When tasks
	/// are on and the driver wants to pit, the furthest stage reached wins: stall, then lane, then
	/// pit-soon. For example, IN_LANE with PIT_DESIRE gives DrivingToPitStall when tasks are on but
	/// Leaving when they are off.
	/// </summary>
	public static PittingState GetPittingState(PhysType.RaceMode rm, PhysType.LCarStats cs, int car) {
		if (DORNEMEXProviderManager.GetGlobal().GetRecordProvider().IsCarFinished(car)) {
			return PittingState.None;
		}
		if (!ArePitTasksEnabled(rm)) {
			if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_PIT_DESIRE)) {
				return PittingState.Leaving;
			} else if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_IN_STALL)) {
				return PittingState.InPitStall;
			} else if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_IN_LANE)) {
				return PittingState.Leaving;
			}
			return PittingState.None;
		}
		if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_PIT_DESIRE)) {
			// closest to stall
			if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_IN_STALL)) {
				return PittingState.EnteringPitStall;
			} else if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_IN_LANE)) {
				return PittingState.DrivingToPitStall;
			} else if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_PIT_SOON)) {
				return PittingState.HasTakenPitFork;
			} else {
				return PittingState.WantsToPit;
			}
		} else {
			// closest to not_pitting
			if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_IN_STALL)) {
				return PittingState.InPitStall;
			} else if (is_flag_set(cs.driver_status, PhysType.DriverStatus.DRIVERSTATUS_IN_LANE)) {
				return PittingState.Leaving;
			}
			return PittingState.None;
		}
	}

	/// <summary>
	/// Uses the car this viewport is currently focused on, which may not be the player's own car.
	/// </summary>
	private static PittingState get_pitting_state_for_viewport(PhysType.RaceMode rm, int viewport_idx) {
		var gm = DORNEMEXGameMaster.GetGlobal();
		var car = gm.GetFocusCar(viewport_idx);
		var cs = gm.GetFocusCarStats(viewport_idx);
		return GetPittingState(rm, cs, car);
	}

	/// <summary>
	/// Any state other than None counts, so WantsToPit, where only the desire flag is set, already
	/// routes the player into the pitting overlays.
	/// </summary>
	private static bool is_car_in_pit_lane(PhysType.RaceMode rm, PhysType.LCarStats cs, int car) {
		var state = GetPittingState(rm, cs, car);
		return state != PittingState.None;
	}

	/// <summary>
	/// In multiplayer, an idle update that counts down 5 seconds by frame time moves on to
	/// followed_by even if nobody answers. The countdown variable is created once per dialog built
	/// here and is never reset. Single player passes no idle update, so only a player's choice
	/// closes the dialog.
	/// </summary>
	private static Overlay.IOverlay make_finish_under_caution_overlay(Overlay.IVisualLibrary vl, Overlay.IOverlay followed_by) {
		float multiplayer_timeout = 5f; // make sure no one stares at screen for forever if they never check in
		var mp_helper = new Overlay.UpdateFunc(k => {
			multiplayer_timeout -= Time.deltaTime;
			if (multiplayer_timeout < 0) {
				return followed_by;
			}
			return null;
		});
		return Overlay.OverlayHelper.MakeLoseprogressDialogWithIdle(vl,
			null,
			followed_by,
			DORNEMEXCautionConfirmPresenter.Mode.OvertimeLineFinish,
			Overlay.OverlayHelper.IsMultiplayer() ? mp_helper : null,
			-1);
	}
	/// <summary>
	/// Shows the advancement screen and counts 1.5 seconds on every message, including Activate. It
	/// then switches to the Continue variant, which waits for PrimarySelect. A new timer is made on
	/// each call, so each use starts from 1.5 seconds.
	/// </summary>
	private static Overlay.IOverlay make_heat_advancement_overlay(Overlay.IVisualLibrary vl, Overlay.IOverlay followed_by) {
		Overlay.UpdateFunc continue_f = k => {
			if (k.msg == Overlay.Message.PrimarySelect) {
				return followed_by;
			}
			return null;
		};
		float no_continue_timeout = 1.5f;
		Overlay.UpdateFunc timeout_f = k => {
			no_continue_timeout -= Time.deltaTime;
			if (no_continue_timeout < 0) {
				return new Overlay.GenericOverlay(vl["PostRace_HeatAdvancement_Continue"], continue_f);
			}
			return null;
		};
		return new Overlay.GenericOverlay(vl["PostRace_HeatAdvancement"], timeout_f);
	}

	/// <summary>
	/// After the policy's final-results delay, the timer hands over to the
	/// "RacePostRace_FinishEvent" overlay. The callback ignores the message it receives.
	/// </summary>
	private static Overlay.IOverlay make_post_race_finish_event_intro_timeout_overlay(
		Library l, Overlay.IVisualLibrary vl) {
		return new Overlay.GenericOverlay(vl["RacePostRace_FinishEvent_Intro"],
				timer_update_func(k => {
					return l["RacePostRace_FinishEvent"];
				}, Overlay.OverlayPolicy.GetPostRaceFinalResultsScreenDelayTime()));
	}

	/// <summary>
	/// Only ChangeView matters, and only when the game master allows cycling; the sound plays just
	/// when the view actually changes.
	/// </summary>
	private static void handle_switch_camera_key(Overlay.OverlayMessage k, int viewport_idx) {
		if (k.msg == Overlay.Message.ChangeView) {
			var gm = DORNEMEXGameMaster.GetGlobal();
			if (gm.CanCycleView()) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);
				gm.NotifyCycleView(viewport_idx);
			}
		}
	}

	/// <summary>
	/// The mirror and player index are fetched once, when the function is built. The returned
	/// handler reads the game master again on every message.
	/// </summary>
	private static Overlay.UpdateFunc ingame_update_func_per_player(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl, PhysType.RaceMode rm, int viewport_idx) {
		var rvm = get_rear_view_mirror(vl, viewport_idx);
		var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
		return k => {
			var gm = DORNEMEXGameMaster.GetGlobal();
			var car = gm.GetFocusCar(viewport_idx);
			// Race-state transitions apply only while the viewport shows its own default car.
			// Watching another car suppresses finish, stage and pit routing. The checks run in
			// this order: race finished, stage finished, then pit lane.
			if (car == gm.GetDefaultFocusCar(viewport_idx)) {
				if (Overlay.OverlayHelper.IsCarFinished(car)) {
					return l[Overlay.OverlayHelper.GetPlayerPostRaceOverlay(rm)];
				}
				var cs = gm.GetFocusCarStats(viewport_idx);
				if (cs.has_finished_stage) {
					return l["SubScreenPostStage"];
				}
				if (is_car_in_pit_lane(rm, cs, car)) {
					return l["Pitting_Entry"];
				}
			}
			// From here on, the filtered message, not the raw one, feeds camera and mirror
			// handling.
			k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
			handle_switch_camera_key(k, viewport_idx);
			// Under the consistent-start policy, the mirror is switched on at each activation
			// instead of relying on its earlier toggle state.
			if (DORNEMEX.Policy.ForceConsistentStart() && k.msg == Overlay.Message.Activate && rvm != null) {
				rvm.RequestMirror(true);
			}
			if (k.msg == Overlay.Message.ToggleMirror && rvm != null) {
				rvm.ToggleMirror();
			}
			return null;
		};
	}

	/// <summary>
	/// All five children are looked up by name now, so they must already be registered in l.
	/// make_ingame_overlay_per_player_subs guarantees this by adding info and lap panels before
	/// calling add_ingame_overlays_per_player.
	/// </summary>
	private static Overlay.IOverlay make_ingame_overlay_per_player(Library l, Overlay.IVisualLibrary vl, PhysType.RaceMode rm, int viewport_idx) {
		var misc = l[Overlay.OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(rm)];
		var info_panel = l[Overlay.OverlayPolicy.GetInfoPanelName(rm)];
		var lap_panel = l[Overlay.OverlayPolicy.GetLapPanelControllerName(rm)];
		var pit_warning = l["PitWarningController"];
		var indicators = l["DamageIndicators"];
		return new Overlay.OverlaySet(
			Overlay.OverlayPolicy.GetInGameOverlayNamePerPlayer(rm),
			ingame_update_func_per_player(l, vl, rm, viewport_idx),
			new[] {
				misc,
				info_panel,
				lap_panel,
				pit_warning,
				indicators,
			}
		);
	}

	/// <summary>
	/// Checks each local player's car with the record provider. With zero players the loop never
	/// runs and the result is true.
	/// </summary>
	private static bool are_all_players_finished() {
		var gm = DORNEMEXGameMaster.GetGlobal();
		var rp = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();
		for (int i = 0; i < gm.GetPlayerCount(); ++i) {
			var player_idx = gm.GetPlayerCar(i);
			if (!rp.IsCarFinished(player_idx)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Registers the per-viewport overlays that a cloned sub-library needs. The damage indicators,
	/// pit warning and static overlays come first because make_ingame_overlay_per_player looks them
	/// up by name later in this method.
	/// </summary>
	private static void add_ingame_overlays_per_player(Library l, Overlay.IVisualLibrary vl, int viewport_idx) {
		l += new Overlay.GenericOverlay(vl["DamageIndicators"], null);
		// A placeholder with empty visuals whose update does nothing. It exists so the name is
		// registered and can be resolved.
		l += new Overlay.GenericOverlay("CoursePenaltyWarning", vl["empty"].GetVisuals(),
				k => {
					return null;
				});
		l += new Overlay.PitWarningOverlay(vl, "PitWarningController", viewport_idx);
		for_all_race_modes(r => {
			l += new Overlay.GenericOverlay(vl[Overlay.OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(r)], null);
		});
		for_all_race_modes(r => {
			l += make_ingame_overlay_per_player(l, vl, r, viewport_idx);
		});
		{ //319Go
			var gm = DORNEMEXGameMaster.GetGlobal();
			// Shows the post-stage screen for 3 seconds. It then goes to the live results unless
			// the race flag is already the stage yellow, in which case it goes straight to the
			// final results.
			l += new Overlay.GenericOverlay(vl["SubScreenPostStage"], timer_update_func(k => {
				return gm.GetRaceFlag() != PhysType.RaceFlag.RF_YELLOW_STAGE ? l["SubScreenPostStageLiveResults"] : l["SubScreenPostStageFinalResults"];
			}, 3));
			// This countdown is shared by the live and final results handlers in this block. Each
			// handler overwrites it on Activate, so the two handlers never run their countdowns at
			// the same time.
			float time_to_move_on = 0;
			{ //319Go Live
				var live_leaderboard = Overlay.OverlayHelper.GetComponentFromVisualPackage < VSStageResults > (vl["SubScreenPostStageLiveResults"]);
				l += new Overlay.GenericOverlay(vl["SubScreenPostStageLiveResults"], k => {
					var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
					k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
					if (live_leaderboard.isActiveAndEnabled) {
						live_leaderboard.ButtonPress(k);
					}
					// Activate starts a 3-second hold. After the hold, this overlay stays on the
					// live results until the race flag turns to stage yellow and then moves to the
					// final results.
					if (k.msg == Overlay.Message.Activate) {
						time_to_move_on = 3;
					} else if (time_to_move_on > 0) {
						time_to_move_on -= Time.deltaTime;
					} else if (gm.GetRaceFlag() == PhysType.RaceFlag.RF_YELLOW_STAGE) { // fallback
						return l["SubScreenPostStageFinalResults"];
					}
					return null;
				});
			}
			{ //319Go VY
				var leaderboard = Overlay.OverlayHelper.GetComponentFromVisualPackage < VSStageResults > (vl["SubScreenPostStageFinalResults"]);
				l += new Overlay.GenericOverlay(vl["SubScreenPostStageFinalResults"], k => {
					var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
					k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
					if (leaderboard.isActiveAndEnabled) {
						leaderboard.ButtonPress(k);
					}
					// Activate sets 5 seconds. The tick that first brings the countdown to zero or
					// below switches to the post-stage sentinel. At 60 frames per second, that is
					// about 300 ticks after activation.
					if (k.msg == Overlay.Message.Activate) {
						time_to_move_on = 5;
					} else if (time_to_move_on > 0) {
						time_to_move_on -= Time.deltaTime;
						if (time_to_move_on <= 0) {
							return l[Overlay.OverlayPolicy.GetSentinelSubscreenPostStageIsCompleteName()];
						}
					}
					return null;
				});
				// The sentinel reuses the final-results visuals so the leaderboard stays visible
				// and responsive. Its name is what the top-level in-game handler counts to tell
				// when all viewports are done with the stage.
				l += new Overlay.GenericOverlay(Overlay.OverlayPolicy.GetSentinelSubscreenPostStageIsCompleteName(), vl["SubScreenPostStageFinalResults"].GetVisuals(),
					k => {
						var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
						k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
						if (leaderboard.isActiveAndEnabled) {
							leaderboard.ButtonPress(k);
						}
						return null;
					});
			}
		}
		// Practice has no post-race subscreen here. Its sentinel is empty and inert and only has
		// to exist under the policy name.
		l += new Overlay.GenericOverlay(Overlay.OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(PhysType.RaceMode.RM_PRACTICE), vl["empty"].GetVisuals(), null);
		{ //RM_RACE
			// Race flow: the post-race screen shows for 3 seconds, then the time-killer results.
			// The time killer switches to the race sentinel 5 seconds after its own activation.
			var leaderboard = Overlay.OverlayHelper.GetComponentFromVisualPackage < VSMultiplayerResults > (vl["SubScreenPostRaceTimeKiller"]);
			l += new Overlay.GenericOverlay(vl["SubScreenPostRace"], timer_update_func(k => {
				return l["SubScreenPostRaceTimeKiller"];
			}, 3));
			float time_to_move_on = 0;
			l += new Overlay.GenericOverlay(vl["SubScreenPostRaceTimeKiller"], k => {
				var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
				k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
				if (leaderboard.isActiveAndEnabled) {
					leaderboard.ButtonPress(k);
				}
				if (k.msg == Overlay.Message.Activate) {
					time_to_move_on = 5;
				} else if (time_to_move_on > 0) {
					time_to_move_on -= Time.deltaTime;
					if (time_to_move_on <= 0) {
						return l[Overlay.OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(PhysType.RaceMode.RM_RACE)];
					}
				}
				return null;
			});
			l += new Overlay.GenericOverlay(Overlay.OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(PhysType.RaceMode.RM_RACE), vl["SubScreenPostRaceTimeKiller"].GetVisuals(),
				k => {
					var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
					k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
					if (leaderboard.isActiveAndEnabled) {
						leaderboard.ButtonPress(k);
					}
					return null;
				});
		}
		// Routes on the first message, to the waiting screen while any local player is still
		// racing and to the results once all are finished.
		l += new Overlay.GenericOverlay("SubScreenPostQualify", vl["empty"].GetVisuals(), k => {
			return !are_all_players_finished() ? l["SubScreenPostQualify_Waiting"] : l["SubScreenPostQualify_Result"];
		});
		// After the 2-second minimum, timer_update_func passes each message to this callback. It
		// keeps polling until every player has finished.
		l += new Overlay.GenericOverlay(vl["SubScreenPostQualify_Waiting"], timer_update_func(k => {
			if (are_all_players_finished()) {
				return l["SubScreenPostQualify_Result"];
			}
			return null;
		}, 2));
		// The results show for the policy's qualify delay before the qualify sentinel takes over.
		// The sentinel keeps the same visuals on screen.
		l += new Overlay.GenericOverlay(vl["SubScreenPostQualify_Result"], timer_update_func(k => {
			return l[Overlay.OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(PhysType.RaceMode.RM_QUALIFY)];
		}, Overlay.OverlayPolicy.GetPostRaceQualifyResultsScreenDelayTime()));
		l += new Overlay.GenericOverlay(Overlay.OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(PhysType.RaceMode.RM_QUALIFY), vl["SubScreenPostQualify_Result"].GetVisuals(), null);
	}

	/// <summary>
	/// One lap panel per race mode, all bound to the same viewport.
	/// </summary>
	private static void add_lap_panels(Library l, Overlay.IVisualLibrary vl, int viewport_idx) {
		for_all_race_modes(r => {
			l += make_lap_panel(vl, r, viewport_idx);
		});
	}
	/// <summary>
	/// The config for each mode is built here, so qualify's timed or untimed choice is fixed at
	/// library creation.
	/// </summary>
	private static void add_info_panels(Library l, Overlay.IVisualLibrary vl, int viewport_idx) {
		for_all_race_modes(r => {
			l += new Overlay.GenericInfoPanelOverlay(vl, r, get_cfg_for_racemode(r), viewport_idx);
		});
	}

	/// <summary>
	/// Every pitting overlay forces its camera and then defers to this shared router. The router
	/// recomputes the pitting state on each message and returns the overlay for that state. A None
	/// state releases the forced camera and returns to the viewport's in-game overlay for the
	/// current race mode.
	/// </summary>
	private static void add_pitting_overlays(Library l, Overlay.IVisualLibrary vl, int viewport_idx) {
		Overlay.UpdateFunc shared_update_func = k => {
			var rm = get_race_mode();
			var state = get_pitting_state_for_viewport(rm, viewport_idx);
			if (state == PittingState.None) {
				DORNEMEXGameMaster.GetGlobal().UnforceCamera(viewport_idx, DORNEMEXGameMaster.UnforceType.ReturnToPlayerCamera);
				return l[Overlay.OverlayPolicy.GetInGameOverlayNamePerPlayer(rm)];
			}
			if (state == PittingState.InPitStall && is_pit_garage_enabled(rm)) {
				return l[Overlay.OverlayHelper.GetPlayerPostRaceOverlay(rm)];
			}
			// The state checks run in this order, so Leaving wins over the stall states and
			// anything unmatched, such as WantsToPit, lands on the pit options.
			if (state == PittingState.Leaving) {
				return l["Pitting_Exit"];
			}
			if (state == PittingState.InPitStall || state == PittingState.EnteringPitStall) {
				return l["Pitting_AtPitStall"];
			}
			return l["PittingOptions"];
		};
		{
			l += new Overlay.GenericOverlay("Pitting_Entry", vl["empty"].GetVisuals(),
				k => {
					var gm = DORNEMEXGameMaster.GetGlobal();
					gm.ForceCamera(viewport_idx, PhysType.CameraTypeEnum.CAMERA_NEAR_CHASE);
					return shared_update_func(k);
				});
		}
		{
			var next_overlay_name = "Pitting_AtPitStall";
			l += new Overlay.GenericOverlay(next_overlay_name, vl["Pitting_AtPitStall"].GetVisuals(),
				k => {
					var gm = DORNEMEXGameMaster.GetGlobal();
					// Camera package mode 0 selects the chase camera; any other mode selects the
					// previous pit-lane camera.
					var cam_type = (PhysType.CameraTypeEnum)(DORNEMEX.Types.BaseMonoSingleton<RaceCameras.RaceCameraPackage, RaceCameras.RaceCameraPackage>.Instance.GetMode() == 0 ? PhysType.CameraTypeEnum.CAMERA_CHASE : PhysType.CameraTypeEnum.CAMERA_PITLANE_PREVIOUS);
					gm.ForceCamera(viewport_idx, cam_type);
					return shared_update_func(k);
				});
		}
		{
			var next_overlay_name = "PittingOptions";
			// The options controller is fetched once from this sub-library's visual package. Each
			// viewport therefore drives its own cloned controller.
			var pit_opt = Overlay.OverlayHelper.GetComponentFromVisualPackage<CautionPittingOptionsController>(vl[next_overlay_name]);
			l += new Overlay.GenericOverlay(vl[next_overlay_name],
				k => {
					// Deactivate goes straight to routing without feeding the message to the
					// controller.
					if (k.msg == Overlay.Message.Deactivate) {
						return shared_update_func(k);
					}
					// Each activation puts the controller back into the no-cancel, no-advance mode
					// for this viewport's player before any button is forwarded.
					if (k.msg == Overlay.Message.Activate) {
						pit_opt.SetMode(CautionPittingOptionsController.Mode.NoCancelNoAdvance);
						pit_opt.SetPlayerIndex(Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx));

					}
					if (pit_opt.isActiveAndEnabled) {
						pit_opt.ButtonPress(k);
					}
					// A None message is a tick. Affirming on every tick keeps the chosen pit
					// options applied without a confirm press.
					if (k.msg == Overlay.Message.None) { // tick
						pit_opt.AffirmPitOptions();
					}
					return shared_update_func(k);
				});
		}
		// Exiting reuses the stall visuals but switches the camera back to near chase.
		l += new Overlay.GenericOverlay("Pitting_Exit", vl["Pitting_AtPitStall"].GetVisuals(),
				k => {
					var gm = DORNEMEXGameMaster.GetGlobal();
					gm.ForceCamera(viewport_idx, PhysType.CameraTypeEnum.CAMERA_NEAR_CHASE);
					return shared_update_func(k);
				});
	}

	/// <summary>
	/// Clones the listed visual packages once per viewport; get_max_viewports gives at least one.
	/// Each viewport's overlays are then registered into its cloned library. In-game overlays come
	/// last because they look up the info and lap panels by name.
	/// </summary>
	private static List<SplitscreenCloner.LibraryPair> make_ingame_overlay_per_player_subs(Overlay.IVisualLibrary vl) {
		var reusable_names = new[] {
			// gamemaster
			"empty",
			"SubScreenPostQualify_Result",
			"SubScreenPostQualify_Waiting",
			"SubScreenPostRace",
			"SubScreenPostRaceTimeKiller",
			"SubScreenPostStage",
			"SubScreenPostStageLiveResults",
			"SubScreenPostStageFinalResults",
			"DamageIndicators",
			"CoursePenaltyWarning",
			// infopanel
			"CurrentLapPanel",
			"QualifySponsorPanel",
			"PracticeSponsorPanel",
			"LapInfoPanel",
			"LeaderboardPanel",
			"CarStatusPanel",
			"QualifyTimePanel_Session",
			"QualifyStandingsPanel_Session",
			// lappanel
			Overlay.OverlayPolicy.GetLapPanelVisualName(PhysType.RaceMode.RM_RACE),
			Overlay.OverlayPolicy.GetLapPanelVisualName(PhysType.RaceMode.RM_QUALIFY),
			Overlay.OverlayPolicy.GetLapPanelVisualName(PhysType.RaceMode.RM_PRACTICE),
			// misc
			Overlay.OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_RACE),
			Overlay.OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_QUALIFY),
			Overlay.OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_PRACTICE),
			// pit warning controller
			"Pitting_SpeedWarning",
			"Pitting_WrongLaneWarning",
			// pit cam layout
			"Pitting_AtPitStall",
			"PittingOptions",
		};
		int num_viewports = get_max_viewports();
		var libs = SplitscreenCloner.MakeClonedLibrary(vl, reusable_names, num_viewports);
		for (int i = 0; i < libs.Count; ++i) {
			int idx = i;
			var lp = libs[i];
			add_pitting_overlays(lp.ol, lp.vl, idx);
			add_info_panels(lp.ol, lp.vl, idx);
			add_lap_panels(lp.ol, lp.vl, idx);
			add_ingame_overlays_per_player(lp.ol, lp.vl, idx);
		}
		return libs;
	}

	/// <summary>
	/// Array.Clone makes a shallow copy: a new array that holds the same overlay objects.
	/// </summary>
	private static Overlay.IOverlay[] clone_ioverlay_array(Overlay.IOverlay[] src) {
		return (Overlay.IOverlay[])src.Clone();
	}

	/// <summary>
	/// Builds "InGameTopLevel&lt;mode&gt;", which runs each viewport's per-player in-game overlay
	/// next to the mode's top-level static overlay. Its handler checks the race flag and counts
	/// sentinel children. From that it decides when to enter the yellow flag or end the event, and
	/// otherwise defers to the shared key handler.
	/// </summary>
	private static void make_ingame_overlay_toplevel(Library l, Overlay.IVisualLibrary vl,
		List<SplitscreenCloner.LibraryPair> sub_libs, PhysType.RaceMode rm) {
		string name = "InGameTopLevel" + rm.ToString();
		var default_keyhandler = make_ingame_key_handler_toplevel(l, vl,
			Overlay.OverlayPolicy.GetEscMenuName(rm), name);
		// Stays null until the set is constructed below. The handler reads it only when a message
		// arrives, after construction.
		Overlay.OverlaySet ingame_main = null;
		// Never reset, so the track profiler's race start fires only on the first activation of
		// this mode's set during the library's lifetime.
		bool activated_once = false;
		Overlay.UpdateFunc keyhandler = k => {
			if (k.msg == Overlay.Message.Activate && !activated_once) {
				activated_once = true;
				if (DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.TrackProfiler, DORNEMEX.TrackProfiler>.isInstantiated) {
					DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.TrackProfiler, DORNEMEX.TrackProfiler>.Instance.StartRace();
				}
			}
			if (k.msg == Overlay.Message.Deactivate) {
				return null;
			}
			// note that these sub-states that can happen below can bypass the neighboring sub-states in the ingame_main operating versions
			var gm = DORNEMEXGameMaster.GetGlobal();
			var gm_rf = gm.GetRaceFlag();
			// A mayhem yellow leaves the in-game screens at once, even if players are
			// mid-subscreen.
			if (gm_rf == PhysType.RaceFlag.RF_YELLOW_MAYHEM) {
				return l["YellowFlag_Entry"];
			} else if (gm_rf == PhysType.RaceFlag.RF_YELLOW_STAGE &&
				count_matching_overlays(ingame_main.GetChildren(), Overlay.OverlayPolicy.GetSentinelSubscreenPostStageIsCompleteName()) == sub_libs.Count) {
				return l["YellowFlag_Entry"];
			} else { // normal stuff (may be default if above skips are missing)
				var sentinel = Overlay.OverlayPolicy.GetSentinelSubscreenPostRaceIsCompleteName(rm);
				// Ends the event only when the count of post-race sentinels equals the number of
				// viewports. Single-player overlay flow notifies the game master that the contest
				// is over; multiplayer does not.
				if (count_matching_overlays(ingame_main.GetChildren(), sentinel) == sub_libs.Count) {
					if (DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.TrackProfiler, DORNEMEX.TrackProfiler>.isInstantiated) {
						DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.TrackProfiler, DORNEMEX.TrackProfiler>.Instance.EndRace();
					}
					DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader, DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader>.Instance.NotifyPostRace();
					if (!Overlay.OverlayHelper.IsMultiplayer()) {
						gm.NotifyContestOver("toplevel overlay update: all players are finished", false);
					}
					Overlay.IOverlay retval = l[Overlay.OverlayPolicy.GetEventEndOverlay(rm)];
					// Splitscreen qualify fades in from the empty overlay rather than cutting
					// straight to the event-end overlay.
					if (rm == PhysType.RaceMode.RM_QUALIFY && Overlay.OverlayHelper.IsSplitscreen()) {
						retval = new Overlay.FadeTransitionOverlay(l["empty"], null, retval, vl["fade"]);
					}
					// A race that ends under caution shows the finish-under-caution dialog first,
					// which then leads to the same destination.
					if (gm_rf == PhysType.RaceFlag.RF_YELLOW_END_OF_RACE) {
						return make_finish_under_caution_overlay(vl, retval);
					} else {
						return retval;
					}
				}
				return default_keyhandler(k);
			}
		};
		var concat = new List<Overlay.IOverlay>();
		for (int i = 0; i < sub_libs.Count; ++i) {
			var lp = sub_libs[i];
			concat.Add(lp.ol[Overlay.OverlayPolicy.GetInGameOverlayNamePerPlayer(rm)]);
		}
		concat.Add(l[Overlay.OverlayPolicy.GetStaticInGameOverlaysNameTopLevel(rm)]);
		var sub_array = concat.ToArray();
		// The set starts with its own copy of the initial children. The entry overlay below
		// replaces the children with a fresh copy on every Activate, so a new entry restarts every
		// viewport at its in-game overlay instead of where it last was.
		ingame_main = new Overlay.OverlaySet(name, keyhandler, clone_ioverlay_array(sub_array));
		l += ingame_main;
		// Returns the set on every message, so the entry is a one-step redirect that also resets
		// the children.
		l += new Overlay.GenericOverlay(Overlay.OverlayPolicy.GetInGameOverlayNameTopLevelEntry(rm), vl["empty"].GetVisuals(), k => {
			if (k.msg == Overlay.Message.Activate) {
				ingame_main.KlonkInitialOverlays(clone_ioverlay_array(sub_array));
			}
			return ingame_main;
		});
	}

	/// <summary>
	/// Controls the countdown screen. Activate enters splitscreen mode. Once the countdown visual
	/// says to show all overlays, or the physics mode is not race, the handler notifies the network
	/// that local users started and moves to the in-game entry for the current mode.
	/// </summary>
	private static Overlay.UpdateFunc handle_321go_toplevel(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl) {
		Overlay.UpdateFunc default_keyhandler = make_ingame_key_handler_toplevel(l, vl,
			Overlay.OverlayPolicy.GetEscMenuName(PhysType.RaceMode.RM_RACE), "321Go");
		var vs = Overlay.OverlayHelper.GetComponentFromVisualPackage<VS321Go>(vl["321Go"]);
		return k => {
			if (k.msg == Overlay.Message.Activate) {
				Overlay.OverlayHelper.EnterSplitscreenMode();
			}
			bool race_start = vs.IsTimeToShowAllOverlays() || !(PhysDLL.GetRaceMode() == PhysType.RaceMode.RM_RACE);
			// Deactivate skips the network notice but still routes to the in-game entry when the
			// start condition holds.
			if (race_start && k.msg != Overlay.Message.Deactivate) {
				safe_nc_op(nc => {
					nc.NotifyLocalUsersStartedRace();
				});
			}
			if (race_start) {
				return l[Overlay.OverlayPolicy.GetInGameOverlayNameTopLevelEntry(PhysDLL.GetRaceMode())];
			}
			return default_keyhandler(k);
		};
	}

	/// <summary>
	/// Runs inside the fade after the intro movie. It undoes the pause that handle_raceIntro holds
	/// and resets the movie player for the next showing.
	/// </summary>
	private static IEnumerator handle_intro_to_race_start(Overlay.IVisualLibrary vl) {
		var vs = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSMoviePlayer>(vl["RaceIntro"]);
		if (DORNEMEXPauseController.GetGlobal().IsPaused()) {
			DORNEMEXPauseController.GetGlobal().Unpause();
		}
		vs.Reset();
		yield break;
	}

	/// <summary>
	/// Keeps the game paused for as long as the intro movie overlay receives messages. Once the
	/// movie reports it is time to start, the fade is forced black and the next overlay is chosen:
	/// the race-intro cut scene if policy wants it, otherwise the countdown.
	/// </summary>
	private static Overlay.UpdateFunc handle_raceIntro(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl) {
		var vs = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSMoviePlayer>(vl["RaceIntro"]);
		var vp = vl["fade"];

		return k => {
			if (DORNEMEXPauseController.GetGlobal().IsPaused() == false) {
				DORNEMEXPauseController.GetGlobal().Pause();
			}
			// Activate and Deactivate never trigger the transition, so the start check happens
			// only on ordinary input or tick messages.
			if (k.msg != Overlay.Message.Activate && k.msg != Overlay.Message.Deactivate && vs.IsTimeToStartEvent()) {
				Overlay.OverlayHelper.GetComponentFromVisualPackage<VSFade>(vp).ForceBlack();
				Overlay.IOverlay race_start_overlay = null;
				if (Overlay.OverlayHelper.ShouldPlayRaceIntro()) {
					race_start_overlay = l[Overlay.OverlayHelper.GetCutSceneOverlay(Overlay.CutSceneOverlay.CutSceneType.RACE_INTRO)];
				} else {
					race_start_overlay = l["321Go"];
				}

				return new Overlay.FadeTransitionOverlay(l["empty"], handle_intro_to_race_start(vl), race_start_overlay, vl["fade"]);
			}
			return null; //we're not done yet waiting for race start
		};
	}

	/// <summary>
	/// During the countdown each viewport only handles camera switching for its own player.
	/// </summary>
	private static Overlay.UpdateFunc handle_321go_perplayer(int viewport_idx) {
		return k => {
			var player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
			k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
			handle_switch_camera_key(k, viewport_idx);
			return null;
		};
	}

	/// <summary>
	/// One empty per-viewport child per viewport, plus the countdown visual, which has no update of
	/// its own.
	/// </summary>
	private static void add_321go(Library l, Overlay.IVisualLibrary vl) {
		var sub_list = new List<Overlay.IOverlay>();
		var num_viewports = get_max_viewports();
		for (int i = 0; i < num_viewports; ++i) {
			sub_list.Add(new Overlay.GenericOverlay(vl["empty"], handle_321go_perplayer(i)));
		}
		sub_list.Add(new Overlay.GenericOverlay(vl["321Go"], null));
		l += new Overlay.OverlaySet("321Go", handle_321go_toplevel(l, vl), sub_list.ToArray());
	}

	/// <summary>
	/// Registers the countdown, the race-intro movie and the top-level static overlays per mode.
	/// CreateOverlayLibrary calls this before make_ingame_overlay_toplevel, which looks these names
	/// up at construction.
	/// </summary>
	private static void add_ingame_overlays(Library l, Overlay.IVisualLibrary vl) {
		add_321go(l, vl);
		l += new Overlay.GenericOverlay(vl["RaceIntro"], handle_raceIntro(l, vl));

		for_all_race_modes(r => {
			l += new Overlay.GenericOverlay(vl[Overlay.OverlayPolicy.GetStaticInGameOverlaysNameTopLevel(r)], null);
		});
	}

	/// <summary>
	/// Each returned handler has its own countdown starting at 0. Activate loads duration. Later
	/// messages count down by frame time, and the message that crosses zero calls on_timeout_f with
	/// a synthetic Activate. After that, or if a message arrives before any Activate, every message
	/// goes straight to on_timeout_f. For example, a duration of 3 at 60 frames per second fires on
	/// about the 180th tick, and a duration of 0 forwards every message after the first Activate.
	/// Overlays built once and revisited reuse the handler, and each Activate restarts the
	/// countdown.
	/// </summary>
	private static Overlay.UpdateFunc timer_update_func(Overlay.UpdateFunc on_timeout_f, float duration) {
		float time_remaining = 0f;
		return k => {
			if (k.msg == Overlay.Message.Activate) {
				time_remaining = duration;
			} else if (time_remaining > 0) {
				time_remaining -= Time.deltaTime;
				if (time_remaining <= 0) {
					return on_timeout_f(Overlay.OverlayMessage.Activate);
				}
			} else {
				return on_timeout_f(k);
			}
			return null;
		};
	}

	/// <summary>
	/// While heats are active and some remain, this returns a fade restart to the race-day menu in
	/// sleepy-practice mode, using the pending heat's time of day, instead of dst. The caller
	/// builds dst before this check, even when it goes unused.
	/// </summary>
	private static Overlay.IOverlay start_new_heat_or_go_to(Overlay.IOverlayLibrary l,
		Overlay.IVisualLibrary vl, Overlay.IOverlay dst) {
		var gm = DORNEMEXGameMaster.GetGlobal();
		if (gm.AreHeatsActive() && gm.AreAnyHeatsRemaining()) {
			var time_on_screen = TimeOfDayToggle.GetTimeSlotForHeatType(DORNEMEX.HeatHelper.GetPendingSimpleStageType());
			var policy_raceday_screen = Overlay.OverlayPolicy.GetRaceDayMenuOverlay(PhysType.RaceMode.RM_RACE);
			return Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl, "empty", policy_raceday_screen, PhysType.RaceMode.VRM_SLEEPY_PRACTICE, time_on_screen, Overlay.OverlayHelper.RestartType.ToRaceday);
		}
		return dst;
	}

	/// <summary>
	/// Runs the event-over notice only when the fade advances this coroutine.
	/// </summary>
	private static IEnumerator notify_event_over_cort() {
		DORNEMEXGameMaster.GetGlobal().NotifyEventOver();
		yield break;
	}

	/// <summary>
	/// A trophy sends the player to the trophy transition; otherwise to the finish-event intro. The
	/// time of day comes from the current heat when heats are enabled, or from the last race
	/// otherwise. Both paths restart physics in sleepy-practice mode toward the race-day screen.
	/// Only the non-trophy path runs the event-over notice as its custom action.
	/// </summary>
	private static Overlay.IOverlay make_fade_transition_to_finishevent(Overlay.IOverlayLibrary l,
		Overlay.IVisualLibrary vl, string src_overlay) {
		const string intro_vis = "RacePostRace_FinishEvent_Intro";
		const string trophy_vis = "RacePostRace_TrophyTransitionOn";
		var dst_overlay = (VSTrophy.PlayerGotTrophy()) ? trophy_vis : intro_vis;

		var new_rm = PhysType.RaceMode.VRM_SLEEPY_PRACTICE;
		var gm = DORNEMEXGameMaster.GetGlobal();
		TimeOfDayToggle.EventTimeSlot time_on_screen;
		if (gm.AreHeatsEnabled()) {
			time_on_screen = TimeOfDayToggle.GetTimeSlotForHeatType(DORNEMEX.HeatHelper.GetCurrentSimpleStageType());
		} else {
			time_on_screen = TimeOfDayToggle.GetLastRaceTimeSlot();
		}
		var rt = Overlay.OverlayHelper.RestartType.ToRaceday;
		if (VSTrophy.PlayerGotTrophy()) {
			return new Overlay.FadeTransitionOverlay(l[src_overlay],
				Overlay.OverlayHelper.SetupVictorySequenceAndRestartNewRaceMode(vl, new_rm, rt, time_on_screen),
				l[dst_overlay], vl["fade"]);
		} else {
			return Overlay.OverlayHelper.MakeFadeRestartOverlayWithCustomAction(l, vl, src_overlay, dst_overlay, new_rm, time_on_screen, rt, notify_event_over_cort());
		}
	}

	/// <summary>
	/// PrimarySelect asks the payout presenter to skip its animation. Once the animation is
	/// complete, the Continue screen takes over and waits for PrimarySelect before ending the
	/// event.
	/// </summary>
	private static void add_career_post_race(Library l, Overlay.IVisualLibrary vl) {
		var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSCareerPayout>(vl["RacePostRace_CareerPayout"]);
		DORNEMEXDebug.Assert(presenter != null);
		l += new Overlay.GenericOverlay(vl["RacePostRace_CareerPayout"],
			k => {
				if (k.msg == Overlay.Message.PrimarySelect) {
					presenter.PleaseSkipAnimation();
				}
				if (presenter.AnimationComplete()) {
					return l["RacePostRace_CareerPayout_Continue"];
				}
				return null;
			});
		l += new Overlay.GenericOverlay(vl["RacePostRace_CareerPayout_Continue"],
			k => {
				if (k.msg == Overlay.Message.PrimarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					return l["RacePostRace_EventEnd"];
				}
				return null;
			});
	}

	/// <summary>
	/// PresenterT must implement the season-standings interface, which is asserted at build time.
	/// The first screen stays until the player has been sorted into the standings. The completed
	/// screen forwards buttons to its standings helper and returns to the final race results on
	/// Cancel.
	/// </summary>
	private static void add_season_or_chase_postrace<PresenterT>(Library l, Overlay.IVisualLibrary vl,
		string first_screen, string completed_screen)
		where PresenterT : UnityEngine.Component {
		PresenterT first_comp = Overlay.OverlayHelper.GetComponentFromVisualPackage<PresenterT>(vl[first_screen]);
		DORNEMEX.UI.ISeasonStandingsVisualElement ve = first_comp as DORNEMEX.UI.ISeasonStandingsVisualElement;
		DORNEMEXDebug.Assert(ve != null);
		l += new Overlay.GenericOverlay(vl[first_screen],
				k => {
					if (k.msg == Overlay.Message.PrimarySelect) {
						ve.PleaseSkipAnimation();
					}
					if (ve.IsPlayerSortedIntoStandings()) {
						return l[completed_screen];
					}
					return null;
				});
		l += new Overlay.GenericOverlay(vl[completed_screen],
				k => {
					var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<DORNEMEXStandingsHelper>(vl[completed_screen]);
					if (presenter.isActiveAndEnabled) {
						presenter.ButtonPress(k);
					}
					if (k.msg == Overlay.Message.Cancel) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
						presenter.TurnOffScrollButton();

						return l["RacePostRace_FinishEvent_RaceResults"];
					}
					return null;
				});
	}

	/// <summary>
	/// Activate copies the playback mode from the highlights controller and releases forced cameras
	/// while keeping the current view. Deactivate returns playback to background mode. Toggling the
	/// UI is refused during a highlight replay; otherwise it switches overlays and tells the replay
	/// view not to restart highlights when shown again. Cancel returns to the overlay given by
	/// get_return_to_overlay.
	/// </summary>
	private static Overlay.UpdateFunc replay_update_func(Overlay.IOverlayLibrary l, Overlay.IVisualPackage vpkg,
		bool is_minimal_replay_ui, Func<Overlay.IOverlay> get_vis_toggle_overlay, Func<Overlay.IOverlay> get_return_to_overlay) {
		return k => {
			var gm = DORNEMEXGameMaster.GetGlobal();
			if(k.msg == Overlay.Message.Activate) {
				DORNEMEXReplayController.GetGlobal().SetPlaybackMode(gm.GetReplayHighlightsController().GetPlaybackMode());
				gm.UnforceAllCameras(DORNEMEXGameMaster.UnforceType.RetainCurrentCamera);
			}
			if (k.msg == Overlay.Message.Deactivate) {
				DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader, DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader>.Instance.NotifyLeavingReplay();
				DORNEMEXReplayController.GetGlobal().SetPlaybackMode(DORNEMEXReplayController.PlaybackMode.Background);
			}
			if (k.msg == Overlay.Message.ReplayToggleUI &&
				!gm.GetReplayHighlightsController().ReplayIsHighlight()) {
				var replay_cmp = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSReplay>(vpkg);
				if(replay_cmp != null) {
					replay_cmp.PleaseDoNotRestartHighlightsOnNextEnable();
				}
				return get_vis_toggle_overlay();
			}
			if(k.msg == Overlay.Message.ReplayToggleMusic) {
				DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader, DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader>.Instance.NotifyToggleReplayMusic();
			}
			if (k.msg == Overlay.Message.ReplayChangeView) {
				if(gm.CanCycleView()) {
					gm.NotifyCycleView(0);
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);
				}
			}
			// Switching highlight mode needs both the policy and the full UI, so the minimal
			// replay ignores TertiarySelect.
			if (Overlay.OverlayPolicy.AllowSwitchingToHighlightReplay() && !is_minimal_replay_ui &&
				k.msg == Overlay.Message.TertiarySelect) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);
				gm.GetReplayHighlightsController().CycleHighlightMode();
			}
			if (k.msg == Overlay.Message.Cancel) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
				return get_return_to_overlay();
			}
			if (k.msg == Overlay.Message.PrimarySelect) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
			}
			if (k.msg == Overlay.Message.LeftShoulder || k.msg == Overlay.Message.RightShoulder) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);
			}
			return null;
		};
	}

	/// <summary>
	/// Registers the single-player race results chain. It runs from results through the
	/// speed-rating timeout, optional heat advancement or challenge screens, and result details
	/// with replay. It then continues through the trophy and finish-event screens, standings and
	/// payout, and ends at the event-end choices. The presenters fetched here are captured once and
	/// reused on every visit.
	/// </summary>
	private static void add_racemode_postraces(Library l, Overlay.IVisualLibrary vl) {
		var rp = Overlay.OverlayHelper.GetComponentFromVisualPackage<DORNEMEXRaceResultsPresenter>(vl["RacePostRace_RaceResults"]);
		var cp = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSCareerPayout>(vl["RacePostRace_CareerPayout"]);
		var ssp = Overlay.OverlayHelper.GetComponentFromVisualPackage<DORNEMEXSeasonStandingsPresenter>(vl["SeasonStandings"]);
		var csp = Overlay.OverlayHelper.GetComponentFromVisualPackage<DORNEMEXChaseStandingsPresenter>(vl["ChaseStandings"]);

		// Heat races reuse the normal post-race chain without extra screens.
		l += new Overlay.GenericOverlay("RaceHeatPostRace", vl["empty"].GetVisuals(), k => {
			return l["RacePostRace"];
		});
		// Reactivates the four presenters and leaves splitscreen on every message. It immediately
		// hands over to the results, so in practice this runs once per visit.
		l += new Overlay.GenericOverlay("RacePostRace", vl["empty"].GetVisuals(), k => {
			rp.Activate();
			cp.Activate();
			ssp.Activate();
			csp.Activate();
			Overlay.OverlayHelper.LeaveSplitscreenMode();
			return l["RacePostRace_RaceResults"];
		});
		l += new Overlay.GenericOverlay(vl["RacePostRace_RaceResults"],
			k => {
				// Waits for the results slide. Single player then goes to the speed-rating step,
				// and multiplayer to the official results.
				if (!rp.IsSlideComplete()) {
					return null;
				}
				return !Overlay.OverlayHelper.IsMultiplayer() ?
					l["RacePostRace_RaceResults_SkipSpeedRating"] : l["RacePostRace_MultiplayerOfficial"];
			});

		// burnout_duration is shared state: the prompt sets it and BurnoutMode consumes it.
		// burnout_button_t is the prompt's own countdown.
		float burnout_duration = 0;
		float burnout_button_t = 0;
		l += new Overlay.GenericOverlay(vl["RacePostRace_RaceResults_SpeedRating_PromptBurnoutMode"],
			k => {
				// The prompt gives 8 seconds. Cancel zeroes the countdown, and on that same
				// message it goes below zero and skips ahead.
				if (k.msg == Overlay.Message.Activate) {
					burnout_button_t = 8; // flashing burnout
				}
				if (k.msg == Overlay.Message.PrimarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);

					// Caps burnout at 300 seconds of frame time, counted by BurnoutMode.
					burnout_duration = 300; // could go forever, but this is a good stopping point
					return Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl,
						"RacePostRace_RaceResults_SpeedRating_PromptBurnoutMode",
						"BurnoutMode",
						PhysType.RaceMode.VRM_BURNOUT_MODE,
						TimeOfDayToggle.GetLastRaceTimeSlot(),
						Overlay.OverlayHelper.RestartType.NormalEvent);
				} else if (k.msg == Overlay.Message.Cancel) {
					burnout_button_t = 0;
				}
				if (k.msg != Overlay.Message.Deactivate) {
					burnout_button_t -= Time.deltaTime;
					if (burnout_button_t < 0) {
						return l["RacePostRace_RaceResults_SkipSpeedRating"];
					}
				}
				return null;
			});
		l += new Overlay.GenericOverlay(vl["BurnoutMode"],
			k => {
				if (k.msg == Overlay.Message.Deactivate) {
					return null;
				}
				// Only player 0's input counts here. The run ends when the 300 seconds run out or
				// on Cancel, fading back into sleepy practice at the speed-rating step.
				burnout_duration -= Time.deltaTime;
				k = Overlay.OverlayMessage.FilterForPlayer(k, 0);
				handle_switch_camera_key(k, 0);
				if (burnout_duration < 0 ||
					k.msg == Overlay.Message.Cancel) {
					return Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl,
						"empty",
						"RacePostRace_RaceResults_SkipSpeedRating",
						PhysType.RaceMode.VRM_SLEEPY_PRACTICE,
						TimeOfDayToggle.GetLastRaceTimeSlot(),
						Overlay.OverlayHelper.RestartType.NormalEvent);
				}
				return null;
			});
		l += new Overlay.GenericOverlay(vl["RacePostRace_RaceResults_SkipSpeedRating"],
			k => {
				// On Activate the replay is started in background playback with TV cameras.
				// Control then moves to the timeout overlay, which reuses these visuals.
				if (k.msg == Overlay.Message.Activate) {
					var rc = DORNEMEXOptionsHub.GetGlobal().GetTrackRatingController();
					int speedRateSeconds = rc.GetRecentSpeedRating();
					DORNEMEXSpeedRatingPresenter.TryStartReplay();
					DORNEMEXReplayController.GetGlobal().SetPlaybackMode(DORNEMEXReplayController.PlaybackMode.Background);
					DORNEMEXGameMaster.GetGlobal().ForceAllCameras(PhysType.CameraTypeEnum.CAMERA_TV);
					return l["RacePostRace_RaceResults_SkipSpeedRating_Timeout"];
				}
				return null;
			});
		// After the policy delay, challenge events go to success or failure. Otherwise, remaining
		// heats show the advancement screen before the details, and everything else goes straight
		// to the details.
		l += new Overlay.GenericOverlay("RacePostRace_RaceResults_SkipSpeedRating_Timeout", vl["RacePostRace_RaceResults_SkipSpeedRating"].GetVisuals(),
			timer_update_func(k => {
				if (Overlay.OverlayHelper.ShouldUseChallengeFlow()) {
					if (!VSChallenge.DidPassChallenge()) {
						return l["RacePostRace_ChallengeFail"];
					} else {
						return l["RacePostRace_ChallengeSuccess"];
					}
				}
				var gm = DORNEMEXGameMaster.GetGlobal();
				if (gm.AreHeatsActive() && gm.AreAnyHeatsRemaining()) {
					return make_heat_advancement_overlay(vl, l["RacePostRace_RaceResults_Details"]);
				}
				return l["RacePostRace_RaceResults_Details"];
			}, Overlay.OverlayPolicy.GetPostRaceScreenDelayTime()));
		l += new Overlay.GenericOverlay(vl["RacePostRace_RaceResults_Details"],
			k => {
				// The presenter is fetched again on each message rather than being captured at
				// build time.
				var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<DORNEMEXRaceResultsDetailsPresenter>(vl["RacePostRace_RaceResults_Details"]);
				if (presenter.isActiveAndEnabled) {
					presenter.ButtonPress(k);
				}
				if (k.msg == Overlay.Message.PrimarySelect) {
					DORNEMEX.AudioSystem.DORNEMEXAudio.PlayUISound(DORNEMEX.AudioSystem.UISound.Action);
					// Continuing either starts the next heat or fades toward the finish event.
					return start_new_heat_or_go_to(l, vl, make_fade_transition_to_finishevent(l, vl, "empty"));
				} else if (k.msg == Overlay.Message.TertiarySelect) {
					return l["Replay"];
				}
				return null;
			});
		// Both choices leave the contest; only the sound differs.
		l += new Overlay.GenericOverlay(vl["RacePostRace_ChallengeSuccess"],
			k => {
				if (k.msg == Overlay.Message.PrimarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					return l["LeaveContest"];
				} else if (k.msg == Overlay.Message.Cancel) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
					return l["LeaveContest"];
				}
				return null;
			});
		l += new Overlay.GenericOverlay(vl["RacePostRace_ChallengeFail"],
			k => {
				if (k.msg == Overlay.Message.PrimarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					// Retry restarts the same physics race mode at its event-start overlay, with
					// that mode's starting time of day.
					var rm = PhysDLL.GetRaceMode();
					var time_on_screen = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(rm);
					return Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl, "empty",
						Overlay.OverlayPolicy.GetEventStartOverlay(rm, false, false),
						rm, time_on_screen, Overlay.OverlayHelper.RestartType.NormalEvent);
				} else if (k.msg == Overlay.Message.Cancel) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
					return l["LeaveContest"];
				}
				return null;
			});

		add_career_post_race(l, vl);
		add_season_or_chase_postrace<DORNEMEXChaseStandingsPresenter>(l, vl, "ChaseStandings", "ChaseStandings_Continue");
		add_season_or_chase_postrace<DORNEMEXSeasonStandingsPresenter>(l, vl, "SeasonStandings", "SeasonStandings_Continue");

		// The full and minimal replays switch to each other. Cancel from the full replay returns
		// to the details; Cancel from the minimal replay returns to the full replay.
		l += new Overlay.GenericOverlay(vl["Replay"], replay_update_func(l, vl["Replay"], false, () => l["ReplayMinimal"],
				() => l["RacePostRace_RaceResults_Details"]));
		l += new Overlay.GenericOverlay(vl["ReplayMinimal"], replay_update_func(l, vl["ReplayMinimal"], true, 
				() => l["Replay"], () => l["Replay"]));
		// The trophy sequence runs: transition on, then the trophy screen until PrimarySelect,
		// then transition off with a fade to the finish-event intro.
		l += new Overlay.GenericOverlay(vl["RacePostRace_TrophyTransitionOn"],
				k => {
					var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSTrophy>(vl["RacePostRace_TrophyTransitionOn"]);
					if (k.msg == Overlay.Message.Activate) {
						Overlay.OverlayHelper.ForceToFinishEventCamera(0);
					}
					if (presenter.TransitionOnComplete()) {
						return l["RacePostRace_Trophy"];
					}
					return null;
				});
		l += new Overlay.GenericOverlay(vl["RacePostRace_Trophy"],
				k => {
					if (k.msg == Overlay.Message.PrimarySelect) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
						return l["RacePostRace_TrophyTransitionOff"];
					}
					return null;
				});
		l += new Overlay.GenericOverlay(vl["RacePostRace_TrophyTransitionOff"],
				k => {
					if (k.msg == Overlay.Message.Activate) {
						Overlay.OverlayHelper.GetComponentFromVisualPackage<VSTrophy>(vl["RacePostRace_TrophyTransitionOff"]).PleaseStartTransitionOff();
						// Starts the transition-off animation and fades from this overlay in the
						// same message, so the animation plays under the fade.
						return new Overlay.FadeTransitionOverlay(l["RacePostRace_TrophyTransitionOff"],
							null, l["RacePostRace_FinishEvent_Intro"], vl["fade"]);
					}
					return null;
				});
		l += new Overlay.GenericOverlay(vl["RacePostRace_FinishEvent_Intro"],
				k => {
					if (k.msg == Overlay.Message.Activate) {
						Overlay.OverlayHelper.ForceToFinishEventCamera(0);
					}
					// A new timer overlay is returned on every message, so this registered overlay
					// acts as a one-message entry. It forces the finish camera on Activate and
					// then hands over to a fresh intro timer with the policy delay.
					return make_post_race_finish_event_intro_timeout_overlay(l, vl);
				});
		l += new Overlay.GenericOverlay(vl["RacePostRace_FinishEvent"],
				k => {
					if (k.msg == Overlay.Message.Activate) {
						Overlay.OverlayHelper.ForceToFinishEventCamera(0);
					}
					if (k.msg == Overlay.Message.PrimarySelect) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
						return l["RacePostRace_FinishEvent_RaceResults"];
					}
					return null;
				});
		l += new Overlay.GenericOverlay(vl["RacePostRace_FinishEvent_RaceResults"],
				k => {
					// Button presses go to the presenter in the final-results details package.
					var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<DORNEMEXRaceResultsDetailsPresenter>(vl["RacePostRace_FinalResults_Details"]);
					if (presenter.isActiveAndEnabled) {
						presenter.ButtonPress(k);
					}
					// Standings are offered only when season standings exist; chase mode picks the
					// chase screen.
					if (k.msg == Overlay.Message.SecondarySelect && DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState().HasSeasonStandings()) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);
						return l[Overlay.OverlayHelper.IsChaseMode() ? "ChaseStandings" : "SeasonStandings"];
					}
					if (k.msg == Overlay.Message.PrimarySelect) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
						// The payout screen appears only when there is a sponsor payout and this
						// is not the intro race.
						if (DORNEMEXGameMaster.GetGlobal().GetCareerStatus().HasSponsorPayout() &&
						   !DORNEMEXGameMaster.GetGlobal().GetCareerStatus().IsIntroRace()) {
							return l["RacePostRace_CareerPayout"];
						}
						return l["RacePostRace_EventEnd"];
					}

					return null;
				});
		l += new Overlay.GenericOverlay(vl["RacePostRace_EventEnd"],
			k => {
				if (k.msg == Overlay.Message.PrimarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					// The leave-track dialog returns here if dismissed and goes to LeaveContest if
					// confirmed.
					return Overlay.OverlayHelper.MakeLeaveTrackDialog(vl, l["RacePostRace_EventEnd"], l["LeaveContest"], null, k.controller_idx);
				} else if (k.msg == Overlay.Message.Cancel) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
					return l["RacePostRace_FinishEvent_RaceResults"];
				} else if (k.msg == Overlay.Message.TertiarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.AltAction);
					// Restarting the weekend goes to the race-day menu for the policy start mode.
					// Physics restarts in practice if that mode is practice, otherwise in sleepy
					// practice. The confirmation dialog appears only when season progress or a
					// sponsor payout would be lost.
					var policy_raceday_rm = Overlay.OverlayPolicy.GetRaceDayStartMode();
					var policy_raceday_screen = Overlay.OverlayPolicy.GetRaceDayMenuOverlay(policy_raceday_rm);
					var policy_raceday_mode = policy_raceday_rm == PhysType.RaceMode.RM_PRACTICE ? policy_raceday_rm : PhysType.RaceMode.VRM_SLEEPY_PRACTICE;
					var policy_raceday_time = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(policy_raceday_rm);
					var no_loss = Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl, "empty",
						policy_raceday_screen, policy_raceday_mode, policy_raceday_time,
						Overlay.OverlayHelper.RestartType.EntireWeekend);
					if (!DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState().HasSeasonProgress() &&
						!DORNEMEXGameMaster.GetGlobal().GetCareerStatus().HasSponsorPayout()) {
						return no_loss;
					}
					return Overlay.OverlayHelper.MakeLoseprogressDialog(vl, l["RacePostRace_EventEnd"], no_loss, DORNEMEXCautionConfirmPresenter.Mode.RestartEvent, k.controller_idx);
				}
				return null;
			});
	}
	/// <summary>
	/// Sends the pit-hold debug command, 1 to hold and 0 to release, to player 0's car or, failing
	/// that, any car.
	/// </summary>
	private static void set_hold_player_car_in_pits(bool hold) {
		PhysDLL.AIDebugCommand(DORNEMEXGameMaster.GetGlobal().GetPlayerCarOrAnyCar(0), "pit_hold", hold ? 1 : 0);
	}
	/// <summary>
	/// Practice counts as over once less than 0.1 of the remaining time value is left. This
	/// tolerance covers a countdown that stops just above zero.
	/// </summary>
	private static bool is_practice_mode_actually_over() {
		return DORNEMEXGameMaster.GetGlobal().GetTimeRemaining() < 1e-1f;
	}
	/// <summary>
	/// Registers Return_From_PracticeGarage as a side effect and returns the PracticePostRace
	/// overlay. The garage return applies player setups and releases the pit hold on Activate. It
	/// then waits until viewport 0's car is no longer in its stall before re-entering practice.
	/// </summary>
	private static Overlay.IOverlay make_natural_practice_end_overlay(Library l, Overlay.IVisualLibrary vl) {
		// just an adapter, sending you to PracticePostRace_InRaceday before going to RaceDay
		l += new Overlay.GenericOverlay("Return_From_PracticeGarage", vl["empty"].GetVisuals(), k => {
			if (k.msg == Overlay.Message.Activate) {
				PhysDLL.PhysicsUpdatePlayerSetups();
				set_hold_player_car_in_pits(false);
			}
			if (get_pitting_state_for_viewport(PhysType.RaceMode.RM_PRACTICE, 0) != PittingState.InPitStall) {
				return l[Overlay.OverlayPolicy.GetInGameOverlayNameTopLevelEntry(PhysType.RaceMode.RM_PRACTICE)];
			}
			return null;
		});
		var name = "PracticePostRace"; // used in the fade transition
		// Wrapped by a 1-second timer. When the timer expires, this handler receives a synthetic
		// Activate and decides where to go. Any other message returns this same overlay by name.
		Overlay.UpdateFunc inner_keyhandler = k => {
			if (k.msg == Overlay.Message.Activate) {
				if (is_pit_garage_enabled(PhysType.RaceMode.RM_PRACTICE) && !is_practice_mode_actually_over()) {
					set_hold_player_car_in_pits(true);
					return Overlay.GarageHelper.MakePreGarageSelectPresetOrCustom(vl, l["Return_From_PracticeGarage"], 0);
				} else {
					// The lap times are cached before the fade restart overlay is built.
					Overlay.OverlayHelper.TellPracticePostraceToCacheLaptimes(vl);

					return Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl, name,
						"PracticePostRace_InRaceday", PhysType.RaceMode.RM_PRACTICE,
						TimeOfDayToggle.EventTimeSlot.Practice,
						Overlay.OverlayHelper.RestartType.ToRaceday);
				}
			}
			return l[name];
		};
		return new Overlay.GenericOverlay(name, vl["empty"].GetVisuals(), timer_update_func(inner_keyhandler, 1f));
	}

	/// <summary>
	/// On Activate, awards the practice payout when the career has progress and the race-day
	/// practice goal was achieved, then leaves splitscreen. The screen continues without waiting
	/// for input when its view fails to initialise or in splitscreen; otherwise PrimarySelect
	/// continues. Continuing fades to the practice race-day menu.
	/// </summary>
	private static Overlay.IOverlay make_practice_postrace_in_raceday(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl) {
		var my_name = "PracticePostRace_InRaceday";
		var vspt = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSPracticeTimes>(vl[my_name]);
		Overlay.UpdateFunc keyhandler = k => {
			var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSPracticeTimes>(vl["PracticePostRace_InRaceday"]);
			if (presenter.isActiveAndEnabled) {
				presenter.ButtonPress(k);
			}
			bool do_continue = false;
			if (k.msg == Overlay.Message.Activate) {
				var cs = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
				var vsrd = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSRaceDayFlow>(vl[Overlay.OverlayPolicy.GetRaceDayMenuOverlay(PhysType.RaceMode.RM_PRACTICE)]);
				if (cs.HasCareerProgress() && vsrd.IsPracticeGoalAchieved())
				{
					cs.AwardPracticePayout();
				}
				Overlay.OverlayHelper.LeaveSplitscreenMode();
				if (!vspt.OverlayInit() || Overlay.OverlayHelper.IsSplitscreen()) {
					do_continue = true; // don't wait for a RaceDay action
				}
			}
			if (k.msg == Overlay.Message.PrimarySelect) {
				if (presenter.isActiveAndEnabled) {
					presenter.TurnOffScrollButton();
				}
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
				do_continue = true;
			}
			if (do_continue) {
				return new Overlay.FadeTransitionOverlay(l[my_name], null, l[Overlay.OverlayPolicy.GetRaceDayMenuOverlay(PhysType.RaceMode.RM_PRACTICE)], vl["fade"]);
			}
			return null;
		};
		return new Overlay.GenericOverlay(vl[my_name], keyhandler);
	}

	private static Overlay.UpdateFunc make_qualify_stage2_update_func(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl, string src_overlay_name) {
		return k => {
			// Either results presenter may be missing from the package; each is used only if found
			// and active.
			var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSQualifyResults>(vl[src_overlay_name]);
			var presenter2 = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSQualifySessionResults>(vl[src_overlay_name]);
			if (presenter != null && presenter.isActiveAndEnabled) {
				presenter.ButtonPress(k);
			}
			if (presenter2 != null && presenter2.isActiveAndEnabled) {
				presenter2.ButtonPress(k);
			}
			if (k.msg == Overlay.Message.Activate) {
				Overlay.OverlayHelper.LeaveSplitscreenMode();
			}
			if (k.msg == Overlay.Message.PrimarySelect) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
				bool skip_to_race;
				// Advancing the qualify manager has a side effect. When qualifying is complete,
				// the flow goes to the race. Otherwise pointless stages may still be skipped
				// straight to the race, or qualify runs again.
				if (PhysDLL.QMAdvance() != PhysType.QMAdvanceResult.IS_COMPLETE) {
					skip_to_race = Overlay.OverlayHelper.SkipPointlessQualifyStages();
				} else {
					skip_to_race = true;
				}
				PhysType.RaceMode rm;
				TimeOfDayToggle.EventTimeSlot time_slot;
				if (skip_to_race) {
					rm = PhysType.RaceMode.RM_RACE;
					time_slot = TimeOfDayToggle.GetFirstRaceTimeSlot();
				} else {
					rm = PhysType.RaceMode.RM_QUALIFY;
					time_slot = TimeOfDayToggle.EventTimeSlot.Qualify;
				}
				return Overlay.OverlayHelper.MakeFadeRestartOverlay(l, vl, src_overlay_name,
					Overlay.OverlayPolicy.GetRaceDayMenuOverlay(rm),
					PhysType.RaceMode.VRM_SLEEPY_PRACTICE, time_slot,
					Overlay.OverlayHelper.RestartType.ToRaceday);
			}
			return null;
		};
	}

	private static Overlay.IOverlay make_qualify_stage2_overlay(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl, string visname) {
		return new Overlay.GenericOverlay(vl[visname], make_qualify_stage2_update_func(l, vl, visname));
	}

	/// <summary>
	/// A single round uses the plain stage-2 screen. Any other round count, including 0, uses the
	/// session variant.
	/// </summary>
	private static string get_toplevel_postqualify_name() {
		PhysType.QualifyStatus qs;
		PhysDLL.QMGetQualifyStatus(out qs);
		if (qs.round_cnt == 1) {
			return "QualifyPostRace_Stage2";
		} else {
			return "QualifyPostRace_Stage2_Session";
		}
	}

	private static void add_qualify_postraces(Library l, Overlay.IVisualLibrary vl) {
		l += new Overlay.GenericOverlay("QualifyHeatPostRace", vl["empty"].GetVisuals(), k => {
			// The heat advancement screen is built on the first message and handed over at once,
			// leading on to QualifyPostRace.
			return make_heat_advancement_overlay(vl, l["QualifyPostRace"]);
		});
		// Leaves splitscreen on Activate and routes to the stage-2 screen that matches the round
		// count.
		l += new Overlay.GenericOverlay("QualifyPostRace", vl["empty"].GetVisuals(), k => {
			if (k.msg == Overlay.Message.Activate) {
				Overlay.OverlayHelper.LeaveSplitscreenMode();
			}
			return l[get_toplevel_postqualify_name()];
		});
		l += make_qualify_stage2_overlay(l, vl, "QualifyPostRace_Stage2");
		l += make_qualify_stage2_overlay(l, vl, "QualifyPostRace_Stage2_Session");
	}

	/// <summary>
	/// Wraps an action as a coroutine that runs it on the first MoveNext and then ends.
	/// </summary>
	private static IEnumerator enumify(Action f) {
		f();
		yield break;
	}

	private static void add_splitscreen_postrace_sequence(Library l, Overlay.IVisualLibrary vl) {
		l += new Overlay.GenericOverlay("Splitscreen_RacePostRace", vl["empty"].GetVisuals(), k => {
			// On the first message other than Deactivate, fades from empty to the finish event.
			if (k.msg != Overlay.Message.Deactivate) {
				return make_fade_transition_to_finishevent(l, vl, "empty");
			}
			return null;
		});
	}

	/// <summary>
	/// None of these registrations look up another postrace overlay while being built, so their
	/// order among themselves is free.
	/// </summary>
	private static void add_postraces(Library l, Overlay.IVisualLibrary vl) {
		l += make_natural_practice_end_overlay(l, vl);
		l += make_practice_postrace_in_raceday(l, vl);
		add_qualify_postraces(l, vl);
		add_racemode_postraces(l, vl);
		add_splitscreen_postrace_sequence(l, vl);
	}

	private static PhysType.RaceMode get_race_mode() {
		return (PhysType.RaceMode)PhysDLL.GetRaceMode();
	}

	/// <summary>
	/// Pre-order walk. When f returns false, t's children are not visited, but the walk continues
	/// with t's siblings through the parent's loop.
	/// </summary>
	private static void traverse(Transform t, Func<Transform,bool> f) {
		if (!f(t)) {
			return;
		}
		for (int i = 0; i < t.childCount; ++i) {
			var c = t.GetChild(i);
			traverse(c, f);
		}
	}

	/// <summary>
	/// In splitscreen, every node without the presence marker is deactivated and not descended
	/// into. Marked nodes stay active and are descended into only when traverse_children is set. If
	/// the controller's own root lacks the marker, the whole controller is switched off.
	/// </summary>
	private static void configure_pitting_options_for_splitscreen(Overlay.IVisualLibrary vl, string name) {
		if (!Overlay.OverlayHelper.IsSplitscreen()) {
			return;
		}
		var pit_opt = Overlay.OverlayHelper.GetComponentFromVisualPackage<CautionPittingOptionsController>(vl[name]);
		traverse(pit_opt.transform, t => {
			var cfg = t.GetComponent<VSIsPresentInSplitScreen>();
			if (cfg == null) {
				t.gameObject.SetActive(false);
				return false;
			}
			return cfg.traverse_children;
		});
	}

	private static void maybe_advance_tod_on_yellow_flag() {
		var tod = TimeOfDayToggle.GetGlobal();
		var gm = DORNEMEXGameMaster.GetGlobal();
		var rf = gm.GetRaceFlag();
		var stage = gm.GetStageStatus();
		// Only a stage yellow with stages enabled moves the time of day. For example, finishing
		// stage 1 moves it to stage 2.
		if (stage.cfg.IsEnabled() && rf == PhysType.RaceFlag.RF_YELLOW_STAGE) {
			var advance_to = stage.cur_stage + 1; // we just finished a stage
			tod.AdvanceToStage(advance_to);
		}
	}

	/// <summary>
	/// The spectator path advances the time of day, restarts physics into race mode with the
	/// continue restart type, and reports the skip as complete.
	/// </summary>
	private static IEnumerator spectator_syf_action() {
		maybe_advance_tod_on_yellow_flag();
		PhysDLL.PhysicsRestartNewRaceMode(PhysType.RaceMode.RM_RACE, PhysType.PhysicsRestartType.PHYSRESTART_CONTINUE);
		safe_nc_op(nc => {
			nc.NotifySYFComplete();
		});
		yield break;
	}

	/// <summary>
	/// In multiplayer this first waits, one yield per step, until the connection drops or reports
	/// zero milliseconds until the skip. The skip is then requested with true and polled with false
	/// until physics reports it is done. Finally the network and the game master are notified.
	/// </summary>
	private static IEnumerator syf_action() {
		maybe_advance_tod_on_yellow_flag();
		if (Overlay.OverlayHelper.IsMultiplayer()) {
			DORNEMEX.GameState.INetGameConnection conn;
			do {
				yield return null;
				conn = get_nc();
			} while (conn != null && conn.GetMillisecondsUntilSYF() != 0);
		}
		PhysDLL.DeitySkipYellowFlag(true);
		do {
			yield return null;
		} while (PhysDLL.DeitySkipYellowFlag(false));
		safe_nc_op(nc => {
			nc.NotifySYFComplete();
		});
		DORNEMEXGameMaster.GetGlobal().NotifyCautionSkipped();
	}

	/// <summary>
	/// Returns at least 1, so clone and loop counts never drop to zero even with no registered
	/// players.
	/// </summary>
	private static int get_max_viewports() {
		return DORNEMEXMath.iMax(1, CarList.GetGlobal().CountPlayers());
	}

	/// <summary>
	/// Exact name match; each entry is called, so a null entry would throw.
	/// </summary>
	private static int count_matching_overlays(Overlay.IOverlay[] l, string name) {
		int retval = 0;
		for (int i = 0; i < l.Length; ++i) {
			if (l[i].GetName() == name) {
				++retval;
			}
		}
		return retval;
	}

	/// <summary>
	/// Builds the yellow-flag flow. Each viewport gets a cloned chain of screens: entry, optional
	/// pit options, skip prompt and skip confirmed, each reporting the player's intent to physics.
	/// YellowFlag_Main fades through the skip coroutine to the summary once skipping is possible
	/// and every viewport has confirmed. The summary hands over to the countdown shortly before
	/// green.
	/// </summary>
	private static void add_yf_overlays(Library l, Overlay.IVisualLibrary vl) {
		// A null menu name stops the shared handler from opening an esc menu during a multiplayer
		// yellow.
		string ok = Overlay.OverlayHelper.IsMultiplayer() ? null : Overlay.OverlayPolicy.GetYFEscMenuName();
		// Once physics allows the skip, the screens below move forward on their own without input.
		Func<bool> must_skip_now = () => {
			return PhysDLL.DeityCanSkipYellowFlag();
		};
		var reusable_names = new[] {
			// skip yellow flag cluster
			"YellowFlag_SubEntry",
			"YellowFlag_SubPitOptions",
			"YellowFlag_SubSkipPrompt",
			"YellowFlag_SubSkipConfirmed",
			"YellowFlag_SubSummary",
		};
		int num_viewports = get_max_viewports();
		var libs = SplitscreenCloner.MakeClonedLibrary(vl, reusable_names, num_viewports);
		for (int i = 0; i < libs.Count; ++i) {
			// Declared inside the loop body, so each iteration's closures capture their own player
			// index.
			int player_idx = Overlay.OverlayHelper.GetDefaultPlayerForViewport(i);
			configure_pitting_options_for_splitscreen(libs[i].vl, "YellowFlag_SubPitOptions");
			var lp = libs[i];
			lp.ol += new Overlay.GenericOverlay(lp.vl["YellowFlag_SubEntry"],
				k => {
					k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
					if (k.msg == Overlay.Message.Activate) {
						// Each entry resets the player's intent to unstated, undoing any earlier
						// choice.
						PhysDLL.YF_PlayerCarRequestPit(player_idx, PhysType.YFPitIntent.UNSTATED);
					}
					if (must_skip_now()) {
						return lp.ol["YellowFlag_SubSkipPrompt"];
					}
					// Without pitting under yellow, the entry ignores input and leaves only when
					// the skip becomes possible.
					if (Overlay.OverlayPolicy.AllowPittingUnderYellow()) {
						if (k.msg == Overlay.Message.PrimarySelect) {
							Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
							return lp.ol["YellowFlag_SubPitOptions"];
						} else if (k.msg == Overlay.Message.Cancel) {
							Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
							PhysDLL.YF_PlayerCarRequestPit(player_idx, PhysType.YFPitIntent.NOT_PITTING);
							return lp.ol["YellowFlag_SubSkipPrompt"];
						}
					}
					return null;
				});
			{ //pit options
				var pit_opt = Overlay.OverlayHelper.GetComponentFromVisualPackage<CautionPittingOptionsController>(lp.vl["YellowFlag_SubPitOptions"]);
				lp.ol += new Overlay.GenericOverlay(lp.vl["YellowFlag_SubPitOptions"],
					k => {
						k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
						if (k.msg == Overlay.Message.Activate) {
							pit_opt.SetMode(CautionPittingOptionsController.Mode.All);
							pit_opt.SetPlayerIndex(player_idx);
						}
						if (k.msg == Overlay.Message.PrimarySelect) {
							Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
						}
						// An automatic advance affirms whatever options are selected and reports
						// the car as pitting.
						if (k.msg == Overlay.Message.PrimarySelect || must_skip_now()) {
							pit_opt.AffirmPitOptions();
							PhysDLL.YF_PlayerCarRequestPit(player_idx, PhysType.YFPitIntent.PITTING);
							return lp.ol["YellowFlag_SubSkipPrompt"];
						} else if (k.msg == Overlay.Message.Cancel) {
							Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
							return lp.ol["YellowFlag_SubEntry"];
						}
						if (pit_opt.isActiveAndEnabled) {
							pit_opt.ButtonPress(k);
						}
						return null;
					});
			}
			var nextname0 = "YellowFlag_SubSkipPrompt";
			lp.ol += new Overlay.GenericOverlay(lp.vl[nextname0],
				k => {
					k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
					if (k.msg == Overlay.Message.PrimarySelect) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					}
					if (k.msg == Overlay.Message.PrimarySelect || must_skip_now()) {
						return lp.ol["YellowFlag_SubSkipConfirmed"];
					} else if (k.msg == Overlay.Message.Cancel) {
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
						return lp.ol["YellowFlag_SubEntry"];
					}
					return null;
				});
			var nextname1 = "YellowFlag_SubSkipConfirmed";
			lp.ol += new Overlay.GenericOverlay(lp.vl[nextname1],
				k => {
					k = Overlay.OverlayMessage.FilterForPlayer(k, player_idx);
					if (k.msg == Overlay.Message.Activate) {
						PhysDLL.YF_PlayerCarRequestPit(player_idx, PhysType.YFPitIntent.READY_TO_SKIP);
					}
					// Once the skip is possible, Cancel no longer withdraws readiness.
					if (k.msg == Overlay.Message.Cancel && !must_skip_now()) {
						PhysDLL.YF_PlayerCarRequestPit(player_idx, PhysType.YFPitIntent.NOT_READY_TO_SKIP);
						return lp.ol["YellowFlag_SubSkipPrompt"];
					}
					return null;
				});
			lp.ol += new Overlay.GenericOverlay(lp.vl["YellowFlag_SubSummary"],
				k => {
					return null;
				});
		}

		var list = new List<Overlay.IOverlay>();
		{
			// The shared caution leaderboard goes first in the set, ahead of the per-viewport
			// entries.
			var leaderboard = Overlay.OverlayHelper.GetComponentFromVisualPackage<CautionLeaderboardController>(vl["YellowFlag_BeforeSkip"]);
			list.Add(new Overlay.GenericOverlay(vl["YellowFlag_BeforeSkip"],
				k => {
					if (leaderboard.isActiveAndEnabled) {
						leaderboard.ButtonPress(k);
					}
					return null;
				}));
		}

		// the entry point
		for (int i = 0; i < libs.Count; ++i) {
			var lp = libs[i];
			list.Add(lp.ol["YellowFlag_SubEntry"]);
		}

		{
			var default_keyhandler = make_ingame_key_handler_toplevel(l, vl,
				ok, "YellowFlag_Main");
			Overlay.OverlaySet yfmain = null;
			Overlay.UpdateFunc keyhandler = k => {
				if (k.msg != Overlay.Message.Deactivate) {
					if (must_skip_now()) {
						// Every viewport must be on the confirmed screen. For example, with two
						// players and one still on the prompt, the count is 1 against 2, and the
						// set waits.
						if (count_matching_overlays(yfmain.GetChildren(),
							"YellowFlag_SubSkipConfirmed") == libs.Count) {
							safe_nc_op(nc => {
								nc.NotifySYFStart();
							});
							return new Overlay.FadeTransitionOverlay(l["empty"],
								syf_action(),
								l["YellowFlag_Summary"],
								vl["fade"]);
						}
					}
				}
				return default_keyhandler(k);
			};
			var sub_array = list.ToArray();
			yfmain = new Overlay.OverlaySet("YellowFlag_Main", keyhandler, clone_ioverlay_array(sub_array));
			l += yfmain;
			// Like the in-game entry, this resets every viewport's child to its entry screen on
			// each Activate.
			l += new Overlay.GenericOverlay("YellowFlag_Entry", vl["empty"].GetVisuals(), k => {
				if (k.msg == Overlay.Message.Activate) {
					yfmain.KlonkInitialOverlays(clone_ioverlay_array(sub_array));
				}
				return yfmain;
			});
		}
		{
			var list2 = new List<Overlay.IOverlay>();
			list2.Add(new Overlay.GenericOverlay(vl["YellowFlag_SharedSummary"], null));
			for (int i = 0; i < libs.Count; ++i) {
				var lp = libs[i];
				list2.Add(lp.ol["YellowFlag_SubSummary"]);
			}
			var default_keyhandler = make_ingame_key_handler_toplevel(l, vl,
				ok, "YellowFlag_Summary");
			Overlay.UpdateFunc keyhandler = k => {
				// When the approximate time to green is at most 4, the summary hands over to the
				// countdown; until then it uses the shared key handling.
				if (DORNEMEXGameMaster.GetGlobal().GetApproxTimeToGreen() <= 4) {
					return l["321Go"];
				}
				return default_keyhandler(k);
			};
			l += new Overlay.OverlaySet("YellowFlag_Summary", keyhandler, list2.ToArray());
		}
	}
	/// <summary>
	/// Fetches the net game model from the global game state; it may be null.
	/// </summary>
	private static DORNEMEX.GameState.INetGameModel get_ng() {
		return DORNEMEX.GameState.GSProxy.gameState.GetNetGameModel();
	}

	/// <summary>
	/// Null when there is no net game model or it has no connection.
	/// </summary>
	private static DORNEMEX.GameState.INetGameConnection get_nc() {
		var ng = get_ng();
		if (ng == null) {
			return null;
		}
		return ng.Connection();
	}

	/// <summary>
	/// Runs a only when a net game model exists; otherwise it does nothing.
	/// </summary>
	private static void safe_ng_op(Action<DORNEMEX.GameState.INetGameModel> a) {
		var ng = get_ng();
		if (ng == null) {
			return;
		}
		a(ng);
	}

	/// <summary>
	/// Runs a only when a connection exists, so callers can send network notices without checking
	/// first.
	/// </summary>
	private static void safe_nc_op(Action<DORNEMEX.GameState.INetGameConnection> a) {
		var nc = get_nc();
		if (nc == null) {
			return;
		}
		a(nc);
	}

	public static bool IsMultiplayerConnectionActive() {
		var conn = get_nc();
		return (conn != null);
	}

	/// <summary>
	/// Without a connection or lobby info, the result is race mode. A lobby whose purpose is
	/// "practice" or "qualify" maps to practice; any other purpose maps to race.
	/// </summary>
	private static PhysType.RaceMode get_mp_race_mode() {
		if (get_nc() == null) {
			return PhysType.RaceMode.RM_RACE; // don't crash
		}
		DORNEMEX.GameState.INetLobby info = get_nc().GetInfo();
		if (info == null) {
			return PhysType.RaceMode.RM_RACE; // don't crash
		}
		var purpose = info.purpose;
		if (purpose == "practice" || purpose == "qualify") {
			return PhysType.RaceMode.RM_PRACTICE;
		} else {
			return PhysType.RaceMode.RM_RACE;
		}
	}

	private static IEnumerator spectator_mode_restart_new_race_mode_action() {
		while (true) {
			// The milliseconds are unsigned, so the check ends the wait only at exactly zero or
			// when the connection is gone, which reads as 0.
			var ms = get_nc() == null ? 0u : get_nc().GetMillisecondsUntilRaceStart();
			if (ms <= 0) {
				break;
			}
			yield return null;
		}
		var rm = get_mp_race_mode();
		var time_on_screen = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(rm);
		var e = Overlay.OverlayHelper.RestartNewRaceModeAction(rm, Overlay.OverlayHelper.RestartType.NormalEvent, time_on_screen);
		while (e.MoveNext()) {
			yield return null;
		}
		safe_nc_op(nc => {
			nc.NotifyRaceStart();
		});
		// Holds for 0.5 seconds of frame time after the race-start notice before the coroutine
		// finishes.
		float drop_time = 0.5f;
		while (drop_time > 0) {
			drop_time -= Time.deltaTime;
			yield return null;
		}
	}

	private static IEnumerator multiplayer_restart_new_race_mode_action() {
		var ms_0 = get_nc() == null ? 0u : get_nc().GetMillisecondsUntilRaceStart();
		var rm = get_mp_race_mode();
		var time_on_screen = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(rm);
		var e = Overlay.OverlayHelper.RestartNewRaceModeAction(rm, Overlay.OverlayHelper.RestartType.NormalEvent, time_on_screen);
		while (e.MoveNext()) {
			yield return null;
		}
		// If the connection dropped during the restart, the remaining start notices are skipped.
		if (get_nc() == null) {
			yield break;
		}
		var ms_1 = get_nc().GetMillisecondsUntilRaceStart();
		// When time is still left before the start, the game is paused and polled once per yield
		// until the connection drops or the start arrives, then unpaused.
		if (ms_1 > 0) {
			var pc = DORNEMEXPauseController.GetGlobal();
			pc.Pause();
			while (true) {
				yield return null;
				var conn = get_nc();
				if (conn == null || conn.GetMillisecondsUntilRaceStart() == 0) {
					break;
				}
			}
			pc.Unpause();
		}
		safe_nc_op(nc => {
			nc.NotifyRaceStart();
		});
		safe_nc_op(nc => {
			nc.StartFeedingLiveData();
		});
	}

	/// <summary>
	/// No connection, or the server saying it is time, both mean returning to the lobby.
	/// </summary>
	private static bool should_multiplayer_postrace_return_to_lobby() {
		var nc = get_nc(); // when null, we came here by abandon contest
		if (nc == null) {
			return true;
		}
		if (nc.IsTimeToReturnToLobbyAfterRace()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Registers the multiplayer lobby and results flow. Race day waits on the landing menu until
	/// the start is near, then fades through a restart coroutine into the race or spectator view.
	/// After the race, the flow moves from waiting, to unofficial results, to official results, and
	/// back to the lobby.
	/// </summary>
	private static void add_multiplayer_overlays(Library l, Overlay.IVisualLibrary vl) {
		var empty_vl = vl["empty"].GetVisuals();
		var mpr = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSMultiplayerPostRace>(vl["RacePostRace_MultiplayerPostRace"]);
		var mr = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSMultiplayerResults>(vl["RacePostRace_MultiplayerUnofficial"]);
		Overlay.UpdateFunc maybe_start_race = k => {
			var conn = get_nc(); // when null, we came here by abandon contest
			if (conn == null || conn.IsTimeToReturnToLobbyAfterRace()) {
				safe_nc_op(q => {
					q.NotifyReturningToLobby();
				});
				return l["AbandonContest"];
			}
			// The switch needs time for the fade plus 2500 ms. For example, a 0.5-second fade
			// gives 3000, so the start overlay takes over once fewer than 3000 ms remain.
			int minimum_ms = (int)(1000f * VSFade.FadeDuration()) + 2500;
			if (conn.GetMillisecondsUntilRaceStart() < minimum_ms) {
				return l["StartMultiplayerRace"];
			}
			return null;
		};
		// On Activate, reports loading complete with the ghost line time and activates the global
		// landing cut scene if present. It then moves to the landing menu.
		l += new Overlay.GenericOverlay("EnterMultiplayerRaceday", empty_vl, k => {
			if (k.msg == Overlay.Message.Activate) {
				DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader, DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader>.Instance.NotfiyRacedayEntered();
				float ghostcar_time = DORNEMEXProviderManager.GetGlobal().GetGhostDataProvider().GetGhostLineTime();
				safe_nc_op(nc => {
					nc.NotifyLoadingIsComplete(ghostcar_time);
				});
				var landing = Overlay.CutSceneOverlay.TryGlobalLanding();
				if (landing != null) {
					landing.OV_Activate();
				}
			}
			return l["MultiplayerLandingMenu"];
		});
		l += new Overlay.GenericOverlay(vl["MultiplayerLandingMenu"], k => {
			// Kiosk clients cannot back out. The abandon dialog gets maybe_start_race as its idle
			// update, so the race can still start while the dialog is open.
			if (k.msg == Overlay.Message.Cancel && !DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskClient()) {
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
				return Overlay.OverlayHelper.MakeLoseprogressDialogWithIdle(vl,
					l["MultiplayerLandingMenu"], l["AbandonMultiplayerRace"],
					DORNEMEXCautionConfirmPresenter.Mode.AbandonMultiplayerRace, maybe_start_race, k.controller_idx);
			} else if (k.msg == Overlay.Message.None) {
				// Ticks (None messages) poll for the start or a return to the lobby.
				return maybe_start_race(k);
			}
			return null;
		});
		l += new Overlay.GenericOverlay("StartMultiplayerRace", vl["MultiplayerLandingMenu"].GetVisuals(), k => {
			if (k.msg == Overlay.Message.Activate) {
				bool is_spectator = DORNEMEXGameMaster.GetGlobal().IsSpectatorMode();
				// Spectators wait for the start inside the restart coroutine and go to the
				// spectator view. Players restart first and then pause until the start.
				var f = is_spectator ? spectator_mode_restart_new_race_mode_action() : multiplayer_restart_new_race_mode_action();
				string next_name = is_spectator ? "MultiplayerSpectator" : Overlay.OverlayPolicy.GetEventStartOverlay(PhysType.RaceMode.RM_RACE, false, false);
				return new Overlay.FadeTransitionOverlay(l["StartMultiplayerRace"], f, l[next_name], vl["fade"]);
			} else if (k.msg == Overlay.Message.Deactivate) {
				// Deactivation closes the landing cut scene that race-day entry opened.
				var landing = Overlay.CutSceneOverlay.TryGlobalLanding();
				if (landing != null) {
					landing.OV_Deactivate();
				}
			}
			return null;
		});
		l += new Overlay.GenericOverlay("AbandonMultiplayerRace", empty_vl, k => {
			if (k.msg == Overlay.Message.Activate) {
				DisconnectFromMultiplayerGameSession();
				return l["AbandonContest"];
			}
			return null;
		});
		l += new Overlay.GenericOverlay("MultiplayerPostRace", vl["RacePostRace_MultiplayerPostRace"].GetVisuals(), k => {
			if (k.msg == Overlay.Message.Activate) {
				safe_nc_op(nc => {
					nc.NotifyLocalUsersFinishedRace();
				});
			}
			// When every car is finished, the flow skips straight to the official results;
			// otherwise it waits for the presenter to allow the unofficial screen.
			if (DORNEMEXProviderManager.GetGlobal().GetRecordProvider().AreAllCarsFinished()) {
				return l["MultiplayerBeginOfficialResults"];
			}
			if (!mpr.ShouldGoToUnoffficialResults()) {
				return null;
			}
			return l["RacePostRace_MultiplayerUnofficial"];
		});

		l += new Overlay.GenericOverlay(vl["RacePostRace_MultiplayerUnofficial"], k => {
			var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSMultiplayerResults>(vl["RacePostRace_MultiplayerUnofficial"]);
			if (presenter.isActiveAndEnabled) {
				presenter.ButtonPress(k);
			}
			if (k.msg == Overlay.Message.Deactivate) { // skipped straight to official
				return null;
			}
			// Official results need both every car finished and the presenter's permission to
			// leave the unofficial screen.
			if (DORNEMEXProviderManager.GetGlobal().GetRecordProvider().AreAllCarsFinished() &&
				mr.MayLeaveUnofficialResults()) {
				return l["MultiplayerBeginOfficialResults"];
			}
			if (should_multiplayer_postrace_return_to_lobby()) {
				safe_nc_op(nc => {
					nc.NotifyReturningToLobby();
				});
				return l["LeaveContest"];
			}
			return null;
		});
		l += new Overlay.GenericOverlay("MultiplayerBeginOfficialResults", empty_vl, k => {
			if (k.msg == Overlay.Message.Activate) {
				// The contest-over notice is sent once per activation. Non-race lobby modes use
				// the multiplayer official screen; race mode uses the full post-race chain.
				DORNEMEXGameMaster.GetGlobal().NotifyContestOver("MultiplayerBeginOfficialResults", false);
			}
			if (get_mp_race_mode() != PhysType.RaceMode.RM_RACE) {
				return l["RacePostRace_MultiplayerOfficial"];
			} else {
				return l["RacePostRace"];
			}
		});
		l += new Overlay.GenericOverlay(vl["RacePostRace_MultiplayerOfficial"], k => {
			var presenter = Overlay.OverlayHelper.GetComponentFromVisualPackage<VSMultiplayerResults>(vl["RacePostRace_MultiplayerOfficial"]);
			if (presenter.isActiveAndEnabled) {
				presenter.ButtonPress(k);
			}
			if (should_multiplayer_postrace_return_to_lobby()) {
				safe_nc_op(nc => {
					nc.NotifyReturningToLobby();
				});
				return l["LeaveContest"];
			}

			return null;
		});
		// A command-line option can hide the spectator UI by using the empty visuals instead.
		var mspec_vl = vl["MultiplayerSpectator"];
		if (DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().ShouldHideSpectatorUI()) {
			mspec_vl = vl["empty"];
		}
		l += new Overlay.GenericOverlay("MultiplayerSpectator", mspec_vl.GetVisuals(), k => {
			var conn = get_nc(); // when null, we came here by abandon contest
			// Leaves when the connection is gone, the server says to return, or everyone else has
			// disconnected.
			if (conn == null || conn.IsTimeToReturnToLobbyAfterRace() || PhysDLL.MultiIsEveryoneElseDisconnected()) {
				if (conn != null) {
					conn.NotifyReturningToLobby();
				}
				return l["LeaveContest"];
			}
			if (k.msg != Overlay.Message.Deactivate && k.msg != Overlay.Message.Activate) {
				int current_fade_duration = (int)(1000 * VSFade.FadeDuration());
				// Once the race start is closer than one fade duration, the view fades to itself
				// while running the spectator skip action.
				if (conn.GetMillisecondsUntilRaceStart() < current_fade_duration) {
					return new Overlay.FadeTransitionOverlay(l["empty"],
						spectator_syf_action(), l["MultiplayerSpectator"], vl["fade"]);
				}
			}
			var gm = DORNEMEXGameMaster.GetGlobal();
			if (k.msg == Overlay.Message.PrimarySelect || k.msg == Overlay.Message.Cancel) {
				// PrimarySelect and Cancel step the focus car forward and back. SecondarySelect
				// and TertiarySelect step the camera type forward and back.
				gm.AdvanceFocusCar(0, k.msg == Overlay.Message.Cancel ? -1 : 1);
			}
			if (k.msg == Overlay.Message.SecondarySelect ||
				k.msg == Overlay.Message.TertiarySelect) {
				gm.AdvanceCameraType(0, k.msg == Overlay.Message.TertiarySelect ? -1 : 1);
			}
			if (k.msg == Overlay.Message.Start) {
				return l["AbandonMultiplayerRace"];
			}
			return null;
		});
	}

	private static Overlay.IOverlay make_leave_contest_fadeout(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl) {
		return Overlay.OverlayHelper.MakeLeaveContestFadeout(vl, l["empty"]);
	}

	/// <summary>
	/// Challenge flow, per-event profiling and automated tests all skip the race-day menus.
	/// </summary>
	private static bool should_jump_directly_into_race() {
		return Overlay.OverlayHelper.ShouldUseChallengeFlow() || DORNEMEX.Policy.ProfileEachEvent() ||
			DORNEMEX.AutomatedTest.TestRunner.ShouldRacedaySkipDirectlyToRaceStart();
	}

	/// <summary>
	/// Yields overlays one message at a time; null means stay. It sets the time of day for the
	/// start mode. For a non-practice start it either jumps into the race after three messages or
	/// restarts physics in sleepy practice. It then waits 0.5 seconds of frame time, removes the
	/// black screen, and yields the destination: multiplayer entry, direct race start, race-day
	/// menu, or landing cut scene.
	/// </summary>
	private static IEnumerator<Overlay.IOverlay> run_begin_seq(Overlay.IOverlayLibrary l, PhysType.RaceMode start_mode) {
		var tod = TimeOfDayToggle.GetGlobal();
		var tod_enum = TimeOfDayToggle.GetTimeSlotForStartOfRaceMode(start_mode);
		tod.Initialize(tod_enum);
		// preconditions
		DORNEMEXDebug.Assert(DORNEMEX.Types.MonoLazySingleton<DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer>.IsInstantiated);
		{
			if (start_mode != PhysType.RaceMode.RM_PRACTICE) {
				if (should_jump_directly_into_race()) {
					// Each yield consumes one message to the begin overlay, so the race restart
					// happens on the fourth message.
					yield return null;
					yield return null;
					yield return null;
					PhysDLL.PhysicsRestartNewRaceMode(PhysType.RaceMode.RM_RACE, PhysType.PhysicsRestartType.PHYSRESTART_CONTINUE);
					DORNEMEXGameMaster.GetGlobal().NotifyNewRaceMode(PhysType.RaceMode.RM_RACE);
					PhysDLL.PhysicsSetRaceday(false);
					DORNEMEXGameMaster.GetGlobal().UnforceAllCameras(DORNEMEXGameMaster.UnforceType.ReturnToPlayerCamera);
				} else {
					PhysDLL.PhysicsRestartNewRaceMode(PhysType.RaceMode.VRM_SLEEPY_PRACTICE,
						PhysType.PhysicsRestartType.PHYSRESTART_CONTINUE);
					DORNEMEXGameMaster.GetGlobal().NotifyNewRaceMode(PhysType.RaceMode.RM_PRACTICE);
				}
			}
		}
		// Counts down by frame time once per message, holding the begin overlay for about half a
		// second.
		float elapsed = 0.5f;
		while (elapsed > 0) {
			elapsed -= Time.deltaTime;
			yield return null;
		}
		DORNEMEX.Types.MonoLazySingleton<DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer>.Instance.KillBlackScreen();

		if (Overlay.OverlayHelper.IsMultiplayer()) {
			yield return l["EnterMultiplayerRaceday"];
		} else if (should_jump_directly_into_race()) {
			yield return l[Overlay.OverlayPolicy.GetEventStartOverlay(PhysType.RaceMode.RM_RACE, false, false)];
		} else {
			// With the intro cut scene disabled or in a track project, the race-day menu is used
			// directly.
			if (!Overlay.OverlayPolicy.ShouldPlayTrackIntroCutscene() || Overlay.OverlayHelper.IsTrackProject()) {
				yield return l[Overlay.OverlayPolicy.GetRaceDayMenuOverlay(start_mode)];
			} else {
				yield return l[Overlay.OverlayHelper.GetCutSceneOverlay(Overlay.CutSceneOverlay.CutSceneType.LANDING)];
			}
		}
	}

	/// <summary>
	/// The sequence is created once, so the begin overlay runs it a single time. Deactivate does
	/// not advance it, and after the last yield it returns null.
	/// </summary>
	private static Overlay.UpdateFunc begin_func(Overlay.IOverlayLibrary l, PhysType.RaceMode start_mode) {
		var e = run_begin_seq(l, start_mode);
		return k => {
			if (k.msg == Overlay.Message.Deactivate) {
				return null;
			}
			if (e.MoveNext()) {
				return e.Current;
			}
			return null;
		};
	}

	private static void add_end_glue(Library l, Overlay.IVisualLibrary vl) {
		var empty_vp = vl["empty"];
		// Every message builds the leave-contest fadeout from the empty overlay.
		l += new Overlay.GenericOverlay("LeaveContest", empty_vp.GetVisuals(), k => {
			return make_leave_contest_fadeout(l, vl);
		});
		l += new Overlay.GenericOverlay("AbandonContest", empty_vp.GetVisuals(), k => {
			// Abandoning tells the audio fader on Activate before fading out.
			if (k.msg == Overlay.Message.Activate) {
				DORNEMEX.Types.BaseMonoSingleton<DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader, DORNEMEX.AudioSystem.DORNEMEXOverlayAudioFader>.Instance.NotifyAbandonContest();
				return make_leave_contest_fadeout(l, vl);
			}
			return null;
		});
	}

	/// <summary>
	/// In splitscreen the lookup returns null and nothing changes; otherwise the mirror object is
	/// set active.
	/// </summary>
	private static void activate_rear_view_mirror(Overlay.IVisualLibrary vl, int viewport_idx) {
		bool is_TV_mode = !Overlay.OverlayHelper.IsSplitscreen();
		var comp = get_rear_view_mirror(vl, viewport_idx);
		if (comp != null) {
			comp.gameObject.SetActive(is_TV_mode);
		}
	}

	/// <summary>
	/// Restarts physics into race mode using the current heat's time of day, or the first race
	/// slot. Afterwards it waits until the cut scene's fade delay has passed in real time, measured
	/// from the start of this coroutine. If the visuals carry no parameters, it ends right after
	/// the restart.
	/// </summary>
	private static IEnumerator transition_from_race_intro_to_race_action(Overlay.IVisualPackage vis) {
		var start_t = Time.realtimeSinceStartup;
		TimeOfDayToggle.EventTimeSlot time_on_screen;
		if (DORNEMEXGameMaster.GetGlobal().AreHeatsActive()) {
			time_on_screen = TimeOfDayToggle.GetTimeSlotForHeatType(DORNEMEX.HeatHelper.GetCurrentSimpleStageType());
		} else {
			time_on_screen = TimeOfDayToggle.GetFirstRaceTimeSlot();
		}
		yield return Overlay.OverlayHelper.RestartNewRaceModeAction(
			PhysType.RaceMode.RM_RACE, Overlay.OverlayHelper.RestartType.NormalEvent, time_on_screen);
		var p = Overlay.OverlayHelper.GetComponentFromVisuals<VSCutSceneParams>(vis.GetVisuals().GetEnumerator());
		if (p == null)
			yield break;
		while (Time.realtimeSinceStartup - start_t < p.raceIntroToRaceFadeDelay) {
			yield return null;
		}
	}

	private static void add_cutscenes(Library l, Overlay.IVisualLibrary vl) {
		{
			var landing_vis = vl["LandingMenu"].GetVisuals();
			var landing_cs = new Overlay.CutSceneOverlay(Overlay.CutSceneOverlay.CutSceneType.LANDING, vl, landing_vis);
			var overlay_name = Overlay.OverlayHelper.GetCutSceneOverlay(Overlay.CutSceneOverlay.CutSceneType.LANDING);
			l += new Overlay.GenericOverlay(overlay_name, vl["empty"].GetVisuals(), k => {
				if (k.msg == Overlay.Message.Activate) {
					landing_cs.OV_Activate();
				}
				landing_cs.OV_Update();
				// Any active controller input goes through a 0.5-second delay overlay before the
				// final landing screen.
				if (DORNEMEX.Input.DORNEMEX_ControllerInput.IsInputActive()) {
					return new Overlay.GenericOverlay("extra-delay-on-way-to-landing-overlay", vl["empty"].GetVisuals(),
						timer_update_func(k2 => l["final-landing"], 0.5f));
				}
				return null;
			});
			l += new Overlay.GenericOverlay("final-landing", landing_vis, k => {
				// On the final landing, Cancel leaves the contest and PrimarySelect fades to the
				// race-day menu for the policy start mode.
				if (k.msg == Overlay.Message.Cancel) { //allow user to abort before processing
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
					return Overlay.OverlayHelper.MakeLeaveContestFadeout(vl, l["final-landing"]);
				} else if (k.msg == Overlay.Message.PrimarySelect) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					return new Overlay.FadeTransitionOverlay(l["final-landing"], null, l[Overlay.OverlayPolicy.GetRaceDayMenuOverlay(Overlay.OverlayPolicy.GetRaceDayStartMode())], vl["fade"]);
				}
				landing_cs.OV_Update();
				if (k.msg == Overlay.Message.Deactivate) {
					landing_cs.OV_Deactivate();
				}
				return null;
			});
		}
		{
			var raceintro_cut_scene_vis = vl["RaceIntroCutScene"].GetVisuals();
			var raceintro_cs = new Overlay.CutSceneOverlay(Overlay.CutSceneOverlay.CutSceneType.RACE_INTRO, vl, raceintro_cut_scene_vis);
			var overlay_name = Overlay.OverlayHelper.GetCutSceneOverlay(Overlay.CutSceneOverlay.CutSceneType.RACE_INTRO);
			// Stops a second fade from starting after one was requested. It is reset on each
			// Activate.
			bool is_stopping = false;
			l += new Overlay.GenericOverlay(overlay_name, raceintro_cut_scene_vis, k => {
				if (k.msg == Overlay.Message.Activate) {
					raceintro_cs.OV_Activate();
					is_stopping = false;
				}
				raceintro_cs.OV_Update();
				if (k.msg == Overlay.Message.Deactivate) {
					raceintro_cs.OV_Deactivate();
				}
				if (!is_stopping && !DORNEMEX.CutSceneSupport.disableAutoAdvancePastRaceIntro) {
					bool fade_step = k.msg == Overlay.Message.PrimarySelect;
					if (fade_step)
						Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Action);
					// The intro ends when the cut scene says it is ready or the player presses
					// PrimarySelect; pressing also tells the spotter audio the intro was skipped.
					if ((DORNEMEX.Types.BaseSingleton<DORNEMEX.RaceIntroCutScene>.Instance.IntroIsReadyToEnd()) || fade_step) {
						is_stopping = true;
						if (fade_step && DORNEMEX.AudioSystem.DORNEMEXAudio.spotterPlayer != null) {
							DORNEMEX.AudioSystem.DORNEMEXAudio.spotterPlayer.NotifyIntroSkip();
						}
						return new Overlay.FadeTransitionOverlay(l[overlay_name], transition_from_race_intro_to_race_action(vl["RaceIntroCutScene"]), l["321Go"], vl["fade"]);
					}
				}
				return null;
			});
		}
	}

	public static Overlay.IOverlayLibrary CreateEmptyLibrary() {
		return new Library();
	}

	/// <summary>
	/// Registration order matters where overlays are looked up while others are built. "empty"
	/// comes first, and the countdown, intro and static top-level overlays come before the in-game
	/// top-level sets. After the sets exist, each viewport's pit options are trimmed for
	/// splitscreen and its mirror is shown or left alone.
	/// </summary>
	public static Overlay.IOverlayLibrary CreateOverlayLibrary(Overlay.IVisualLibrary vl) {
		var l = new Library();

		l += new Overlay.GenericOverlay(vl["empty"], null);

		add_end_glue(l, vl);
		add_escmenus(l, vl);
		add_postraces(l, vl);
		add_ingame_overlays(l, vl);
		{ // TopLevel sub-libraries, instances of common ones, readjusting payload depending on who you are
			var sub_libs = make_ingame_overlay_per_player_subs(vl);
			for_all_race_modes(rm => {
				make_ingame_overlay_toplevel(l, vl, sub_libs, rm);
			});
			for (int i = 0; i < sub_libs.Count; ++i) {
				configure_pitting_options_for_splitscreen(sub_libs[i].vl, "PittingOptions");
				activate_rear_view_mirror(sub_libs[i].vl, i);
			}
		}
		add_raceday_menus(l, vl);
		add_yf_overlays(l, vl);
		add_multiplayer_overlays(l, vl);
		add_cutscenes(l, vl);
		return l;
	}
	/// <summary>
	/// The fade is forced black before the begin overlay starts, so nothing shows until
	/// run_begin_seq removes the black screen.
	/// </summary>
	public static Overlay.IOverlay MakeBeginOverlay(Overlay.IOverlayLibrary l,
		Overlay.IVisualLibrary vl, PhysType.RaceMode start_mode) {
		var vpkg = vl["fade"];
		Overlay.OverlayHelper.GetComponentFromVisualPackage<VSFade>(vpkg).ForceBlack();
		return new Overlay.GenericOverlay("begin", vpkg.GetVisuals(),
			begin_func(l, start_mode));
	}
	/// <summary>
	/// Returns a two-state multiplayer pause pair. The idle overlay opens the menu on a pause
	/// request. The menu closes on PrimarySelect or Start unless the platform still demands a
	/// pause, and Cancel disconnects and abandons the contest. Each overlay refers to the other
	/// through a captured local that is read only when a message arrives.
	/// </summary>
	public static Overlay.IOverlay GetMPEscMenuOverlay(Overlay.IOverlayLibrary l, Overlay.IVisualLibrary vl) {
		Overlay.IOverlay empty = null;
		Overlay.IOverlay escmenu = null;

		empty = new Overlay.GenericOverlay(mp_inactive_escmenu_name, vl["empty"].GetVisuals(), k => {
			if (k.msg != Overlay.Message.Deactivate) {
				if (should_bring_up_pause_menu(k)) {
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Pause);
					return escmenu;
				}
			}
			return null;
		});
		escmenu = new Overlay.GenericOverlay("mp-escmenu", vl["MultiplayerPauseMenu"].GetVisuals(), k => {
			if (!is_platform_requesting_escmenu()) {
				if (k.msg == Overlay.Message.PrimarySelect || k.msg == Overlay.Message.Start)
				{
					Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Unpause);
					return empty;
				}
			}
			if (k.msg == Overlay.Message.Cancel)
			{
				Overlay.OverlayHelper.PlaySound(DORNEMEX.AudioSystem.UISound.Back);
				DisconnectFromMultiplayerGameSession();
				return l["AbandonContest"];
			}

			return null;
		});

		return empty;
	}

	/// <summary>
	/// Every overlay except the idle one consumes input, including the open menu and anything
	/// reached from it.
	/// </summary>
	public static bool ShouldMPEscMenuConsumeKeys(Overlay.IOverlay o) {
		return o.GetName() != mp_inactive_escmenu_name;
	}

	/// <summary>
	/// Disconnects through the net game model with a user-request reason; nothing happens without a
	/// model.
	/// </summary>
	public static void DisconnectFromMultiplayerGameSession() {
		safe_ng_op(r => {
			r.Disconnect(DORNEMEX.GameState.DisconnectReason.UserRequest);
		});
	}

	/// <summary>
	/// A name-keyed overlay registry backed by a list. Lookups are linear searches, and names are
	/// expected to be unique.
	/// </summary>
	public class Library : Overlay.IOverlayLibrary {
		private List<Overlay.IOverlay> m_list;
		public Library() {
			m_list = new List<Overlay.IOverlay>(32);
		}

		public Overlay.IOverlay this[string name] {
			get {
				// Find returns null when no name matches; the assert flags that case.
				var find_me = m_list.Find(v => v.GetName() == name);
				DORNEMEXDebug.Assert(find_me != null);
				return find_me;
			}
		}

		/// <summary>
		/// Appends in place and returns the same instance, so l += o grows the library the caller
		/// holds. Registering a second overlay under an existing name trips the assert.
		/// </summary>
		public static Library operator +(Library l, Overlay.IOverlay o) {
			DORNEMEXDebug.Assert(l != null && o != null);
			DORNEMEXDebug.Assert(l.m_list.Find(v => v.GetName() == o.GetName()) == null);
			l.m_list.Add(o);
			return l;
		}
	};
};
