/*
 * Drives a car's miscellaneous audio: starter, gear shift, front and rear wind, slipstream, cabin
 * rattle and crash hits, plus the AI-ducking and bass-boost snapshots. Init picks AI or player
 * variants, then fills m_misc_events (indexed by MiscSoundEvents) and a ring of CrashSound slots.
 * Collisions keep the strongest scaled impulse seen since the last update in m_crash_event and log
 * each hit for replay; during playback the replay handler writes recorded hits into that same
 * field. Each UpdateState call pushes the pause/mute state to every event, and when not paused it
 * plays the pending crash and refreshes the continuous sounds from the car packet. OnDestroy
 * releases the events and unregisters from the pause controller.
 */
using DORNEMEX;
using DORNEMEX.AudioSystem;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.Types;
using Overlay;
using UnityEngine;

// Misc sounds, aero, engine start and shift, driver chatter.

public class DORNEMEXMiscSoundController : MonoBehaviour, IPauseListener
{
	private const float SPRINT_CAR_MODIFIER	= 2.0f;
	/// <summary>
	/// Raw collision impulse is divided by this for AI cars to get a crash strength near 0..1; the
	/// player car uses PLAYER_IMPACT_DIVISOR and then amplify_crash_impulse.
	/// </summary>
	private const float IMPACT_DIVISOR = 7000.0f;
	private const float PLAYER_IMPACT_DIVISOR = 6000.0f;
	/// <summary>
	/// Length of the CrashSound ring, so up to this many hits can sound at once before the oldest
	/// slot is restarted.
	/// </summary>
	private const int   CRASH_SOUND_CNT_AI = 4;
	private const int   CRASH_SOUND_CNT_PLAYER = 6;
	/// <summary>
	/// Sentinel for m_last_gear meaning no gear has been seen yet, so the first gear reported
	/// records itself without a shift sound.
	/// </summary>
	private const int INVALID_GEAR = -100;
	private const string SPEED = "vehicle_speed";
	private const string IMPACT = "impact_impulse";
	private const string SLIPSTREAM_INTENSITY = "slipstream_intensity";
	private const string SLIPSTREAM_INTENSITY_REAR = "slipstream_intensity_rear";
	private const string AI_DUCKING = "ai_group_ducking";
	private const string FRONT_SUSP = "susp_compexp_impulse_front";

	/// <summary>
	/// Must run before UpdateState, because init sets m_is_enabled and builds every event and the
	/// crash ring.
	/// </summary>
	public void Init(int car_idx)
	{
		// In splitscreen every car uses the AI variants; otherwise only the game master's player
		// car gets player sounds, cabin rattle and the amplified crash curve.
		if(OverlayHelper.IsSplitscreen()) m_is_ai = true;
		else m_is_ai = !DORNEMEXGameMaster.GetGlobal().IsPlayerCar(car_idx);
		// May be null, in which case calc_front_susp_impulse feeds 0 to the cabin rattle.
		m_tire_snd_ctrl = GetComponent<DORNEMEXTireSoundController>();
		init();
	}

	/// <summary>
	/// Takes effect on the next UpdateState, which pauses every event while muted.
	/// </summary>
	public void Mute(bool m){m_muted = m;}

	// Reset the sounds and call when coming back from any transition.
	public void UpdateState(bool is_focus, bool is_in_car, bool is_starting, int car_idx, PhysType.LCarPacket cp)
	{
		if(!m_is_enabled) return;
		bool pause = m_paused || m_muted;
		// Pause state is pushed before the early return below, so events resume on the first call
		// after unpausing or unmuting.
		foreach(DORNEMEXAudioEvent ae in m_misc_events){if(ae != null) ae.Pause(pause);}
		foreach(CrashSound cs in m_crash_sounds){if(cs != null) cs.Pause(pause);}

		if(pause) return;

		// Must run before update_aero_and_cabin_sounds: it sets IMPACT on the cabin rattle, and
		// that method's FlushParameters sends it before resetting IMPACT to 0.
		update_crash_sounds(is_focus);
		update_aero_and_cabin_sounds(is_focus, is_in_car, cp);
		update_starter(is_starting);
		update_shifter(is_focus, cp.gear);
		update_ai_ducking(is_focus, is_in_car, car_idx);
		// Bass boost follows a player setting rather than a car, so only the controller called
		// with car index 0 polls it.
		if(car_idx == 0) update_settings_snapshots();
	}

	private void OnDestroy()
	{
		if(!m_is_enabled) return;
		foreach(CrashSound cs in m_crash_sounds){if(cs != null) cs.CleanUp();}
		m_crash_sounds = null;
		foreach(DORNEMEXAudioEvent ae in m_misc_events){if(ae != null){ae.Stop(); ae.DestroyInstance();}}
		m_misc_events = null;
		DORNEMEXPauseController pauser = DORNEMEXPauseController.TryGlobal();
		if(pauser != null) pauser.Unregister(this);
	}

	// A 0.25 impulse hit is really not much. Most of the it is "incidental" hits. 0.25
	// to 1.0 is odd. Really weak sauce at 0.25. Should be pretty good louder by
	// 1.0. This formula gets those sort of numbers.
	private static float amplify_crash_impulse(float imp)
	{
		// Maps 0..0.25 onto 0..0.5 and 0.25..1 onto 0.5..1, doubling weak hits while staying
		// continuous at 0.25; e.g. 0.1 gives 0.2 and 0.625 gives 0.75.
		if(imp < 0.25f) return DORNEMEXMath.Map(0.0f, 0.25f, 0.0f, 0.5f, imp);
		return DORNEMEXMath.Map(0.25f, 1.0f, 0.5f, 1.0f, imp);
	}

	private void OnCollisionEnter(Collision c)
	{
		if(!m_is_enabled) return;
		// Hits on objects carrying DORNEMEXCustomCollisionSound produce neither a crash sound nor
		// a replay record.
		if(c.gameObject != null && c.gameObject.GetComponent<DORNEMEXCustomCollisionSound>() != null) return;
		ContactPoint cp = c.contacts[0];
		float imp = c.impulse.magnitude;
		if(Mathf.Approximately(0.0f, imp)) return;

		// Capture the big one that happened this frame. Should only make one sound, but do this
		// just in case.
		float div = m_is_ai ? IMPACT_DIVISOR : PLAYER_IMPACT_DIVISOR;
		// Example: a player impulse of 3000 gives 0.5, which amplify_crash_impulse raises to about
		// 0.667; the same hit on an AI car gives 3000/7000, about 0.43, unamplified.
		float p_imp = imp / div;
		if(!m_is_ai) p_imp = amplify_crash_impulse(p_imp);
		// Clear leaves impulse at -1, so the first positive hit always wins and later ones only
		// replace it when stronger.
		if(p_imp > m_crash_event.impulse)
		{
			m_crash_event.impulse = p_imp;
			m_crash_event.position = cp.point;
		}

		// Every hit is recorded, not only the strongest; nothing is recorded during playback.
		if(!DORNEMEXReplayController.GetGlobal().IsPlaybackMode())
		{
			m_eh.AddEvent(new ReplayCrashEvent(cp.point, p_imp));
		}
	}

	private void init()
	{
		// When sound is disabled nothing is created and every entry point returns early on
		// m_is_enabled.
		m_is_enabled = DORNEMEXProviderManager.GetGlobal().IsSoundEnabled();
		if(!m_is_enabled) return;
		m_paused = false;
		m_muted = false;
	    DORNEMEXCarAudioLocator cal = GetComponentInChildren<DORNEMEXCarAudioLocator>();
	    create_starter_event();
	    create_shift_event();
	    create_wind_events(cal);
		create_slipstream_event();
		create_ai_ducking_event();
		create_bass_boost_snapshot();
		create_crash_sounds();
		// AI cars get no cabin rattle, so their crash impulse reaches only the CrashSound slots.
		if(!m_is_ai) create_cabin_rattle_event();
		// Registration makes the pause controller call NotifyPauseStatus, which drives m_paused.
		DORNEMEXPauseController.GetGlobal().Register(this);
		// Recorded crash events are handed back through set_replay_crash_sound_values.
		m_eh = new DORNEMEXReplayEventHandler<ReplayCrashEvent>(200, set_replay_crash_sound_values);
	}

    void IPauseListener.NotifyPauseStatus(bool is_paused)
	{
		m_paused = is_paused;
    }

	// These get called about 120 Hz. Grab the max during that 120 Hz sample. A typical
	// 60 Hz rate will thus see the max of two "impacts". This is esp. helpful when drafting
	// nose-to-tail as the eSpeed values can result in impact-ish impulse values.
	private struct CrashEvent
	{
		public Vector3 position;
		public float impulse;
		public bool HasCrash(){return impulse > 0.0f;}
		/// <summary>
		/// -1 rather than 0 keeps HasCrash false and lets any positive impulse replace it.
		/// </summary>
		public void Clear(){impulse = -1.0f;}
	}

	/// <summary>
	/// Indexes m_misc_events; MAX is the array length, and a slot stays null when its create call
	/// returns null or, for CABIN_RATTLE, when the car is AI.
	/// </summary>
	enum MiscSoundEvents { STARTER, SHIFT, WIND_FRONT, WIND_REAR, SLIPSTREAM, CABIN_RATTLE, AI_DUCKING, BASSBOOST, MAX };

	private int m_last_gear = INVALID_GEAR;
	private DORNEMEXAudioEvent[] m_misc_events = new DORNEMEXAudioEvent[(int)MiscSoundEvents.MAX];

	private bool m_is_enabled;
	private bool m_paused;
	private bool m_muted;

	/// <summary>
	/// Grows on every crash played; taken modulo the ring length to pick the slot.
	/// </summary>
	private int m_crash_idx;
	private bool m_is_ai;
	private DORNEMEXTireSoundController m_tire_snd_ctrl;
	private DORNEMEXReplayEventHandler<ReplayCrashEvent> m_eh;
	private CrashSound[] m_crash_sounds;
	private CrashEvent m_crash_event;
	private class ReplayCrashEvent
	{
		public Vector3 position;
		public float impulse;
		public ReplayCrashEvent(Vector3 p, float i){position = p; impulse = i;}
	}

	// playback position/impulse event handler
	private void set_replay_crash_sound_values(ReplayCrashEvent e)
	{
		// Overwrites instead of keeping the maximum, so the last replayed hit before the next
		// UpdateState is the one heard.
		m_crash_event.position = e.position;
		m_crash_event.impulse = e.impulse;
	}

	private void update_crash_sounds(bool is_focus)
	{
		// Update the crash sound
		if(m_crash_event.HasCrash())
		{
			float min_imp = 0.25f;
			float max_imp = 1.0f;
			// A 0.05 hit is raised to 0.25 and a 1.4 hit capped at 1.0, so every played crash is
			// at least moderately loud.
			float imp = Mathf.Clamp(m_crash_event.impulse, min_imp, max_imp);
			DORNEMEXAudioEvent ae = m_misc_events[(int)MiscSoundEvents.CABIN_RATTLE];
			if(ae != null) ae.SetParameter(IMPACT, imp);
			play_crash_sound(m_crash_event.position, imp, is_focus);
			// Cleared after playing so each captured hit sounds once.
			m_crash_event.Clear();
		}
	}

	// Wind
	private static void update_wind_event(DORNEMEXAudioEvent wind_event, string slipstream_rtpc, bool is_focus, float speed, float draft)
	{
		if(wind_event != null)
		{
			if(is_focus)
			{
				wind_event.Play();
				wind_event.SetParameter(SPEED, speed);
				// Draft share in 0..1 is sent as a percentage.
				wind_event.SetParameter(slipstream_rtpc, draft*100.0f);
				wind_event.FlushParameters();
			}
			else wind_event.Stop();

		}
	}
	private static void safe_stop_event(DORNEMEXAudioEvent ev){if(ev != null) ev.Stop();}
	private void update_aero_and_cabin_sounds(bool is_focus,bool is_in_car,PhysType.LCarPacket cp)
	{
		// Absolute speed so reversing also drives the wind, capped at 400.
		float kph = Mathf.Clamp(DORNEMEX.AudioSystem.DORNEMEXRaceDayAudio.KPH(Mathf.Abs(cp.speed)),0.0f,400.0f);
		float slip = Mathf.Clamp01(DORNEMEXRumbleController.GetAero(cp.draft_gauge, cp.speed));
		bool is_playback_mode = DORNEMEXReplayController.GetGlobal().IsPlaybackMode();
		bool is_in_car_view = is_in_car;
		// Aero draft is zeroed under any flag other than green, silencing slipstream and
		// draft-driven wind.
		if(DORNEMEXGameMaster.GetGlobal().GetRaceFlag() != PhysType.RaceFlag.RF_GREEN) slip = 0.0f;

		// In playback outside the car, stop the wind sounds.
		if(is_playback_mode && !is_in_car_view)
		{
			safe_stop_event(m_misc_events[(int)MiscSoundEvents.WIND_FRONT]);
			safe_stop_event(m_misc_events[(int)MiscSoundEvents.WIND_REAR]);
		}
		else
		{
			DORNEMEXAudioEvent fe = m_misc_events[(int)MiscSoundEvents.WIND_FRONT];
			// Attempt to compensate for bad conversion to % units.
			float df = cp.draft_ahead_pct;
			// Shares above 0.5 are stretched so 0.85 reaches 1.0; e.g. 0.675 becomes 0.75.
			if(df > 0.5f) df = DORNEMEXMath.Map(0.5f, 0.85f, 0.5f, 1.0f, df);

			float draft = slip * df;
			update_wind_event(fe, SLIPSTREAM_INTENSITY, is_focus, kph, draft);
			DORNEMEXAudioEvent re = m_misc_events[(int)MiscSoundEvents.WIND_REAR];
			// The rear uses the unadjusted share, so front and rear intensities can sum to more
			// than slip.
			float draft_back = slip * (1.0f - cp.draft_ahead_pct);
			update_wind_event(re, SLIPSTREAM_INTENSITY_REAR, is_focus, kph, draft_back);
		}

		// Slipstream -- not in playback.
		DORNEMEXAudioEvent cr = m_misc_events[(int)MiscSoundEvents.SLIPSTREAM];
		if(cr != null)
		{
			// The slipstream snapshot runs only for the focused car and never in playback.
			if(is_focus && !is_playback_mode)
			{
				cr.Play();
				cr.SetParameter(SLIPSTREAM_INTENSITY, slip*100.0f);
				cr.FlushParameters();
			}
			else cr.Stop();
		}

		// Cabin rattle.
		DORNEMEXAudioEvent cbr = m_misc_events[(int)MiscSoundEvents.CABIN_RATTLE];
		if(cbr != null)
		{
			if(is_focus)
			{
				// Average of the two front wheels' suspension impulse.
				float front_susp = calc_front_susp_impulse(m_tire_snd_ctrl);
				cbr.Play();
				cbr.SetParameter(SPEED, kph);
				cbr.SetParameter(FRONT_SUSP, front_susp);
				cbr.FlushParameters();
				// Just clear the crash impulse.
				cbr.SetParameter(IMPACT, 0.0f);
			}
			else cbr.Stop();
		}
	}

	// Starter -- starting is a one-way street. No need to cancel.
	private void update_starter(bool is_starting)
	{
		DORNEMEXAudioEvent ev = m_misc_events[(int)MiscSoundEvents.STARTER];
		// Acts only when the wanted state differs from isPlaying, so holding the starter does not
		// restart it.
		if(ev != null && is_starting != ev.isPlaying)
		{
			if(is_starting) ev.Play();
			else ev.Stop();
		}
	}

	// Shifter
	private void update_shifter(bool is_focus, int gear)
	{
		if(gear == m_last_gear) return;
		DORNEMEXAudioEvent ev = m_misc_events[(int)MiscSoundEvents.SHIFT];
		// The first gear after creation is only recorded; later changes play at a volume from the
		// new gear and focus.
		if(ev != null && m_last_gear != INVALID_GEAR)
		{
			// Example: shifting into gear 0 on an unfocused car gives 0.5 × 0.2 = 0.1; a focused
			// shift into any other gear gives 0.6.
			float vol = gear == 0 ? 0.5f : 1.0f;
			vol *= is_focus ? 0.6f : 0.2f;
			ev.Play();
			ev.volume = vol;
		}
		m_last_gear = gear;
	}

	// Settings snapshots
	private void update_settings_snapshots()
	{
		// settings
		Data data = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();

		// Bass Boost
		DORNEMEXAudioEvent bb_ev = m_misc_events[(int)MiscSoundEvents.BASSBOOST];
		if(bb_ev != null)
		{
			if (data.sfx_bassBoost) bb_ev.Play();
			else bb_ev.Stop();
		}
	}

	// AI ducking
	private void update_ai_ducking(bool is_focus, bool is_in_car, int car_idx)
	{
		float intensity = 0.0f;
		bool play = false;

		// Update AI ducking
		DORNEMEXAudioEvent ev = m_misc_events[(int)MiscSoundEvents.AI_DUCKING];
		if(ev == null) return;
		// Ducking runs only for the focused car in cockpit view outside playback; otherwise the
		// snapshot is stopped.
		if(!DORNEMEXReplayController.GetGlobal().IsPlaybackMode() && is_focus && is_in_car)
		{
			int count = 0;
			// Squared so it compares directly with sqrMagnitude, giving a 15-unit radius.
			float dst = DORNEMEXMath.Square(15.0f);
			int total = (int)(CarList.GetGlobal().Count());
			DORNEMEXPhysXProvider px = DORNEMEXPhysXProvider.GetGlobal();
			Vector3 car_pos = px.GetCarTransform(car_idx).position;
			for(int i = 0; i < total; ++i)
			{
				if(i == car_idx) continue;
				Vector3 other_car_pos = px.GetCarTransform(i).position;
				float mag = (car_pos-other_car_pos).sqrMagnitude;
				if(mag < dst)
				{
					++count;
					// Counting stops at 8 nearby cars, the value that makes intensity 1.
					if(count >= 8) break;
				}
			}
			// Example: 3 cars within range give 0.375; 8 or more give 1.0.
			intensity = count * (1.0f / 8.0f);
			play = true;
		}

		if(play && ev != null)
		{
			ev.Play();
			ev.SetParameter(AI_DUCKING, intensity);
			ev.FlushParameters();
		}
		else ev.Stop();
	}

	// Audio event instantiations
	private void create_starter_event()
	{
	    DORNEMEX.AudioSystem.DORNEMEXAudioEvent starter_event = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateStarterSound(m_is_ai);
	    if(starter_event == null) return;
	    DORNEMEXCarAudioLocator cal = GetComponentInChildren<DORNEMEXCarAudioLocator>();
	    // The starter plays from the engine locator; the shift and rattle attach to the car root.
	    starter_event.AttachToGameObject(cal.GetLocator(DORNEMEXCarAudioLocator.ComponentType.ENGINE));
	    m_misc_events[(int)MiscSoundEvents.STARTER] = starter_event;
	}

	private void create_shift_event()
	{
	    DORNEMEX.AudioSystem.DORNEMEXAudioEvent shift_event = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateShiftSound(m_is_ai);
	    if(shift_event == null) return;
	    shift_event.AttachToGameObject(gameObject);
		m_misc_events[(int)MiscSoundEvents.SHIFT] = shift_event;
	}

	private static DORNEMEXAudioEvent create_wind_event(bool is_ai, DORNEMEXRaceDayAudio.WindSoundType t, GameObject go)
	{
		DORNEMEXAudioEvent ev = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateWindSound(is_ai, t);
		if(ev == null) return null;
		ev.AttachToGameObject(go);
		// Wind starts with speed 0 so nothing sounds before the first update sends real values.
		ev.SetParameter(SPEED, 0.0f);
		ev.FlushParameters();
		return ev;
	}

	private void create_wind_events(DORNEMEXCarAudioLocator cl)
	{
		GameObject go = cl.GetLocator(DORNEMEXCarAudioLocator.ComponentType.WIND_FRONT);
		m_misc_events[(int)MiscSoundEvents.WIND_FRONT] = create_wind_event(m_is_ai, DORNEMEXRaceDayAudio.WindSoundType.FRONT, go);
		go = cl.GetLocator(DORNEMEXCarAudioLocator.ComponentType.WIND_REAR);
		m_misc_events[(int)MiscSoundEvents.WIND_REAR] = create_wind_event(m_is_ai, DORNEMEXRaceDayAudio.WindSoundType.REAR, go);
	}

	private void create_slipstream_event()
	{
		// Snapshots are stored without attaching to any object.
		DORNEMEXAudioEvent ev = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateSlipstreamSnapshot();
		m_misc_events[(int)MiscSoundEvents.SLIPSTREAM] = ev;
	}

	private void create_ai_ducking_event()
	{
		DORNEMEXAudioEvent ev = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateAIDuckingSnapshot();
		m_misc_events[(int)MiscSoundEvents.AI_DUCKING] = ev;
	}

	private void create_bass_boost_snapshot()
	{
		DORNEMEXAudioEvent ev = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateBassBoostSnapshot();
		m_misc_events[(int)MiscSoundEvents.BASSBOOST] = ev;
	}

	//Cabin rattle line is used for the suspension event
	private void create_cabin_rattle_event()
	{
		DORNEMEXAudioEvent ev = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateCabinRattle();
		if(ev == null) return;
		ev.AttachToGameObject(gameObject);
		m_misc_events[(int)MiscSoundEvents.CABIN_RATTLE] = ev;
	}

	/// <summary>
	/// Each slot owns a child GameObject so its sound can be moved to the hit point while staying
	/// parented to the car.
	/// </summary>
	private class CrashSound
	{
		private DORNEMEXAudioEvent m_ae;
		private GameObject m_obj;

		public void Init(Transform parent, bool is_ai)
		{
			m_ae = DORNEMEX.AudioSystem.DORNEMEXAudio.raceDayAudio.CreateCrashSound(is_ai);
			// If creation fails the slot stays empty and Play, Pause and CleanUp do nothing.
			if(m_ae == null) return;
			m_obj = new GameObject("CrashSound");
			m_obj.transform.SetParent(parent);
			m_obj.transform.localPosition = Vector3.zero;
			m_ae.AttachToGameObject(m_obj.transform, parent.gameObject.GetComponent<Rigidbody>());
		}

		public void Play(Vector3 position, float impulse, bool is_focus = false)
		{
			if(m_ae == null) return;
			// Restart retriggers even if this slot's previous crash is still sounding.
			m_obj.transform.position = position;
            m_ae.Restart();
            m_ae.SetParameter(IMPACT, impulse);
            m_ae.FlushParameters();
		}

		public void Pause(bool p){if(m_ae != null) m_ae.Pause(p);}

		public void CleanUp(){if(m_ae != null) m_ae.DestroyInstance();}
	}

	// Crash
	private void create_crash_sounds()
	{
		m_crash_event = default(CrashEvent);
		m_crash_event.Clear();
		m_crash_sounds = new CrashSound[m_is_ai ? CRASH_SOUND_CNT_AI : CRASH_SOUND_CNT_PLAYER];
		for(int i = 0 ; i < m_crash_sounds.Length ; ++i)
		{
			CrashSound cs = new CrashSound();
			cs.Init(transform, m_is_ai);
			m_crash_sounds[i] = cs;
		}
	}
	private void play_crash_sound(Vector3 location, float impulse, bool is_focus)
	{
		// Example: with 4 slots the 6th crash uses slot 5 % 4 = 1.
		int idx = m_crash_idx++ % m_crash_sounds.Length;
		m_crash_sounds[idx].Play(location, impulse, is_focus);
	}

	// Cabin rattle event logic
	private static float calc_front_susp_impulse(DORNEMEXTireSoundController m_tire_snd_ctrl)
	{
		if(m_tire_snd_ctrl != null)
		{
			float l = m_tire_snd_ctrl.GetTireSuspensionImpulseValue(PhysType.WheelType.WHEEL_LF);
			float r = m_tire_snd_ctrl.GetTireSuspensionImpulseValue(PhysType.WheelType.WHEEL_RF);
			return (l+r)*0.5f;
		}
		// Without a tire controller the rattle gets no suspension input.
		return 0.0f;
	}
}
