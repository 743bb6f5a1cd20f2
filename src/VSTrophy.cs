/*
 * Stages the victory-lane scene for a trophy winner and drives the trophy screen's on and off
 * transitions. SetUpVictorySequence places the trophy, crew, car and driver through
 * VictorySequenceManager and shows the set. OnEnable resets the transition flags and mutes
 * engines, and OnDisable destroys the trophy, hides the set and unmutes. Update advances a
 * flag-based state machine: the on transition runs until the animator finishes its present
 * animation. The off transition runs only after PleaseStartTransitionOff is called. Callers poll
 * TransitionOnComplete and TransitionOffComplete to know when each stage is done.
 */
using UnityEngine;
using TMPro;

using System.Collections.Generic;
using System.Collections;
using DORNEMEX.EventData;
using DORNEMEX.AudioSystem;
using DORNEMEX.TrophyManager;
using DORNEMEX.VictorySequenceManager;
using DORNEMEX.CarManager;
using DORNEMEX.CharacterManager;
using DORNEMEX.Utility;
using Overlay;
using DORNEMEX;

public class VSTrophy : MonoBehaviour
{
	private GameObject m_header = null;
	private TextMeshProUGUI m_message_text = null;

	private const bool IS_ANIMATED = false; //True if the trophy uses a non-static preview.

	/// <summary>
	/// The car layers below are applied in init_car, chosen by child name.
	/// </summary>
	private const int TROPHY_LAYER = 31;
	private const int CAR_GFX_LAYER = 29;
	private const int WHEEL_TIRE_GFX_LAYER = 28;
	private const int CAR_SHADOW_LAYER = 27;
	private const int ANIM_BASE_LAYER = 0;
	/// <summary>
	/// Seconds to wait after the reflection probe refresh before the header and present animation
	/// start.
	/// </summary>
	private const float INIT_WAIT_TIME = 0.5f;
	/// <summary>
	/// At zero, transition_off_update completes in the same call that starts it, because deltaTime
	/// added to zero always reaches the threshold.
	/// </summary>
	private const float DOF_CHANGE_TIME = 0f;
	private const string  TROPHY_LAYER_MASK_NAME = "Character";
	private const string ANIM_TRIG_ON_PRESENT = "OnPresent";
	private const string ANIM_STATE_IDLE ="Idle";
	private const string MESSAGE_SEASON_CHAMP = "Season Champion";
	private const string MESSAGE_EVENT_WINNER = "Congratulations!";
	private const string TIRE_NAME_STR = "Tire";
	private const string CAR_SHADOW_NAME_STR = "Shadow";
	private const string VICTORY_CREW_UNIFORM_MAT_NAME = "TeamBody_switch";
	private const string VICTORY_DRIVER_UNIFORM_MAT_NAME = "L_Body";
	private const LightType LIGHT_TYPE = LightType.Point;
	private const float SKYDOME_ROTATION_VEGAS = 105f;
	private const float SKYDOME_HOUR_VEGAS = 16.60f;
	private const float SKYBOX_DAY_DURATION = 0f;

	private Animator m_animator = null;
	private bool m_probe_refreshed = false;
	private bool m_congrats_present_started = false;
	private bool m_transition_on_complete = false;
	private bool m_trophy_unpresent_started = false;
	private bool m_dof_removal_started = false;
	private bool m_transition_off_complete = false;
	private bool m_anim_started = false;
	private float m_time_passed = 0f;

	private GameObject m_trophy = null;

	private Quaternion m_init_skydome_rotation;
	private float m_init_skydome_hour;


	/// <summary>
	/// True only when season progress exists, the season is finished and the player holds bracket
	/// position 0.
	/// </summary>
	private static bool is_season_trophy()
	{
		var sps = DORNEMEX.GameState.GSProxy.gameState.GetSeasonProgress();
		ISeasonStandingState sss = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
		return (sps != null && (sss.IsSeasonFinished() && sss.GetPlayerBracketPos() == 0));
	}

	/// <summary>
	/// Returns the index of the first player whose race result has pos 0, so with two players where
	/// player 1 won, it returns 1. If no player won the race, it returns 0 for a finished season
	/// led by the player, otherwise -1.
	/// </summary>
	private static int get_winning_player_idx()
	{
		DORNEMEX.Game.RaceResultsHandler rrh = DORNEMEXOptionsHub.GetGlobal().GetRaceResultsHandler();
		DORNEMEXGameMaster m = DORNEMEXGameMaster.GetGlobal();
		CarList l = CarList.GetGlobal();
		for (int i = 0; i < m.GetPlayerCount(); i++)
		{
			DORNEMEX.Game.RaceResultsHandler.RaceFinishResult cr = rrh.GetResultByParticipantId(l[m.GetPlayerCar(i)].passport.participant_id);
			if (cr.pos == 0)
				return i;
		}

		ISeasonStandingState sss = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
		if (sss.HasSeasonProgress() && sss.GetPlayerBracketPos() == 0 && sss.IsSeasonFinished())
			return 0;
		else
			return -1;
	}

	private static bool has_any_player_won_event_trophy()
	{
		int win_idx = get_winning_player_idx();
		return win_idx >= 0;
	}

	/// <summary>
	/// The season trophy takes precedence, so a season-ending race win still yields
	/// TT_SEASON_TROPHY.
	/// </summary>
	private static TrophyType get_trophy_type()
	{
		if (is_season_trophy())
			return TrophyType.TT_SEASON_TROPHY;

		if (has_any_player_won_event_trophy())
			return TrophyType.TT_EVENT_TROPHY;

		return TrophyType.TT_INVALID;
	}

	/// <summary>
	/// A season trophy always features player 0's car, an event trophy the winning player's car,
	/// and any other type falls back to car 0.
	/// </summary>
	private static int get_victory_sequence_subject_car()
	{
		// eligibility for victory sequence is evaluated earlier
		// note though there used to be a function called test_victory_eligibility that maybe should be factored back in

		var gm = DORNEMEXGameMaster.GetGlobal();
		var trophy_type = get_trophy_type();
		switch (trophy_type)
		{
			case TrophyType.TT_SEASON_TROPHY:
				return gm.GetPlayerCar(0);
			case TrophyType.TT_EVENT_TROPHY:
				return gm.GetPlayerCar(get_winning_player_idx());
			default:
				return 0;
		}
	}
	
	private static ISeasonInfo get_season_info()
	{
		var sps = DORNEMEX.GameState.GSProxy.gameState.GetSeasonProgress();
		return sps != null ? sps.GetSeasonInfo() : null;
	}
		
	/// <summary>
	/// With hideStand the trophy snaps to the ground locator and the stand is hidden, otherwise it
	/// snaps onto the stand.
	/// </summary>
	private void init_trophy()
	{
		var trophy_type = get_trophy_type();
		m_trophy = TrophyManager.GetTrophy(trophy_type, false);

		ITrophyInfo ti = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().trophy;
		VictorySequenceManager.VSLocatorType loc = ti.hideStand ? VictorySequenceManager.VSLocatorType.VSL_TROPHY_ON_GROUND : VictorySequenceManager.VSLocatorType.VSL_TROPHY_ON_STAND;
		if( ti.hideStand )
			VictorySequenceManager.SetStandActive( false );
		VictorySequenceManager.SnapToLocator(loc, m_trophy);
	}

	/// <summary>
	/// Positions and shows the set, then yields once per step of the reflection probe refresh so
	/// the refresh spreads over frames. It stops early with no effect if the event has no victory
	/// lane info.
	/// </summary>
	private System.Collections.IEnumerator init_sequence()
	{
		IEventInfo ei = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
		IVictoryLaneInfo vli = ei.victoryLaneInfo;
		if( vli == null )
			yield break;

		VictorySequenceManager.SetPosition(vli.victorySequencePos);
		// The rotation is applied only on this component's first run, because init never resets
		// m_is_first_time.
		if( m_is_first_time )
		{
			VictorySequenceManager.SetEulerAngles(vli.victorySequenceRotation);
			m_is_first_time = false;
		}
		VictorySequenceManager.Show();

		VictorySequenceManager.SetActiveNight(should_use_night_lights(ei.timeOfDay));
		TimeOfDayToggle.GetGlobal().OverrideSunRotationForVictorySequence( vli.sunRotation );
		// Relies on init_trophy having already assigned m_trophy.
		m_trophy.SetActive(true);

		var rr = VictorySequenceManager.RefreshReflectionProbe();
		while( rr.MoveNext() )
			yield return null;
	}

	private static void init_crew(ICarAppearance appearance)
	{	VictorySequenceManager.UpdateCrewUniforms(appearance);  }

	private static void init_driver(ICarAppearance appearance)
	{
		ICharacterInstance driver_instance = CharacterManager.CreateCharacter(CharacterType.CT_VICTORY, get_winning_player_idx());
		VictorySequenceManager.SnapToLocator(VictorySequenceManager.VSLocatorType.VSL_DRIVER, driver_instance.GetGameObject());
		Texture uniform = appearance.uniform;
		if (uniform != null)
		{
			GameObject driver_object = driver_instance.GetGameObject();
			var tex_swapper = driver_object.GetComponent<TextureSwapper>();
			if (tex_swapper == null)
				tex_swapper = driver_object.AddComponent<TextureSwapper>();
			tex_swapper.SetTexture(VICTORY_DRIVER_UNIFORM_MAT_NAME, uniform);
		}
	}

	/// <summary>
	/// Sorts every child transform onto a layer by name. The shadow test comes first, so a name
	/// containing both "Shadow" and "Tire" lands on the shadow layer.
	/// </summary>
	private static void init_car(ICarAppearance appearance)
	{
		CarInstanceUI car = CarManager.CreateUICarForVictorySequence(appearance.manufacturer, appearance.chassis);
		car.SetPaintjob(appearance);
		VictorySequenceManager.SnapToLocator(VictorySequenceManager.VSLocatorType.VSL_CAR, car.gameObject);
		Transform[] all_children = car.transform.GetComponentsInChildren<Transform>(); // all transforms I hope
		for (int i = 0; i < all_children.Length; i++)
		{
			if (all_children[i].name.Contains(CAR_SHADOW_NAME_STR))
				all_children[i].gameObject.layer = CAR_SHADOW_LAYER;
			else if (all_children[i].name.Contains(TIRE_NAME_STR))
				all_children[i].gameObject.layer = WHEEL_TIRE_GFX_LAYER;
			else
				all_children[i].gameObject.layer = CAR_GFX_LAYER;
		}
	}

	/// <summary>
	/// Clears every stage flag so a re-enabled screen replays the whole presentation.
	/// m_is_first_time is deliberately not reset here.
	/// </summary>
	private void init()
	{
		m_time_passed = 0f;
		m_probe_refreshed = false;
		m_congrats_present_started = false;
		m_anim_started = false;
		m_transition_on_complete = false;
		m_trophy_unpresent_started = false;
		m_dof_removal_started = false;
		m_transition_off_complete = false;
		m_header.SetActive(false);
	}
	
	private static bool should_use_night_lights(TimeOfDay tod)
	{return (tod == TimeOfDay.SUNSET || tod == TimeOfDay.NIGHT);}

	/// <summary>
	/// Three stages run across frames: refresh the probe and zero the timer, then wait
	/// INIT_WAIT_TIME before showing the header and triggering the animation, then wait for the
	/// animation to finish.
	/// </summary>
	private void transition_on_update()
	{
		if (!m_probe_refreshed)
		{
			VictorySequenceManager.RefreshReflectionProbe();
			m_time_passed = 0f;
			m_probe_refreshed = true;
		}

		if (m_probe_refreshed && !m_congrats_present_started)
		{
			m_time_passed += Time.deltaTime;
			if( m_time_passed >= INIT_WAIT_TIME )
			{
			m_time_passed = 0f;
			m_congrats_present_started = true;
			m_header.SetActive(true);

			bool is_season = is_season_trophy();
			m_message_text.text = is_season ? MESSAGE_SEASON_CHAMP : MESSAGE_EVENT_WINNER;
			m_animator.SetTrigger(ANIM_TRIG_ON_PRESENT);
			OverlayHelper.PlaySound(UISound.PresentBig);
			// Returning here means animation tracking begins on the next frame, after the trigger
			// has had a chance to move the animator.
			return;
			}
		}

		// m_anim_started latches once the animator leaves Idle. Completion therefore needs a full
		// leave-and-return, so the Idle state seen right after the trigger does not count as
		// finished.
		if (m_congrats_present_started && !m_transition_on_complete)
		{
			if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName(ANIM_STATE_IDLE))
				m_anim_started = true;

			if (m_anim_started)
			{
				if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(ANIM_STATE_IDLE))
					m_transition_on_complete = true;
			}
		}
	}

	/// <summary>
	/// Hides the header once, then counts toward DOF_CHANGE_TIME before marking the off transition
	/// complete.
	/// </summary>
	private void transition_off_update()
	{
		if (m_trophy_unpresent_started && !m_dof_removal_started)
		{
			m_time_passed = 0f;
			m_header.SetActive(false);
			m_dof_removal_started = true;
		}

		if (m_dof_removal_started && !m_transition_off_complete)
		{
			m_time_passed += Time.deltaTime;
			if (m_time_passed >= DOF_CHANGE_TIME)
			{
				m_time_passed = 0f;
				m_transition_off_complete = true;
			}
		}
	}
	
	public bool TransitionOnComplete()
	{return m_transition_on_complete;}

	public bool TransitionOffComplete()
	{return m_transition_off_complete;}
	
	/// <summary>
	/// Always false in a track project. Otherwise it requires the overlay policy to allow the
	/// sequence and either a season or an event trophy.
	/// </summary>
	public static bool PlayerGotTrophy()
	{
		if (OverlayHelper.IsTrackProject())
			return false;
		return OverlayPolicy.ShouldPlayVictorySequence() && (is_season_trophy() || has_any_player_won_event_trophy());
	}
	
	/// <summary>
	/// Only sets a flag, and Update starts the off transition on its next call.
	/// </summary>
	public void PleaseStartTransitionOff()
	{	m_trophy_unpresent_started = true;	}
	
	private bool m_is_first_time = true;  // HARD TO ADDRESS due to stateful use of screen

	/// <summary>
	/// Locators are cleared first so each item snaps onto fresh placements. init_trophy must
	/// precede init_sequence, which activates m_trophy. The driver is placed only after the set has
	/// been shown and the probe refreshed.
	/// </summary>
	public System.Collections.IEnumerator SetUpVictorySequence()
	{
		VictorySequenceManager.ClearLocators();

		init_trophy();
		int subject_car = get_victory_sequence_subject_car();
		CarList list = CarList.GetGlobal();
		ICarAppearance appearance = DORNEMEX.CarAppearanceManager.GetCarAppearance(list[subject_car].passport.appearance_id);
		init_crew(appearance);
		init_car(appearance);

		var seq = init_sequence();
		while (seq.MoveNext())
			yield return null;

		init_driver(appearance);
}


	/// <summary>
	/// Both lookups search the whole child hierarchy by object name, including this object itself.
	/// </summary>
	void Awake()
	{
		m_header = VSUtil.FindChildComponent<Transform>(gameObject, "Header").gameObject;
		m_message_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "MessageText");
		m_animator = GetComponent<Animator>();
	}

	/// <summary>
	/// The engine muting here is undone in OnDisable.
	/// </summary>
	void OnEnable()
	{
		init();
		DORNEMEXEngineSoundController.MuteAllEngines(true);
	}

	/// <summary>
	/// The trophy created in init_trophy is owned by this component and destroyed on every disable.
	/// </summary>
	void OnDisable()
	{
		Destroy(m_trophy);
		VictorySequenceManager.Hide();
		DORNEMEXEngineSoundController.MuteAllEngines(false);
	}
	
	/// <summary>
	/// If the off transition is requested before the on transition completes, both updates run in
	/// the same frame.
	/// </summary>
	void Update()
	{
		if (!m_transition_on_complete)
			transition_on_update();

		if (m_trophy_unpresent_started && !m_transition_off_complete)
			transition_off_update();
	}
}
