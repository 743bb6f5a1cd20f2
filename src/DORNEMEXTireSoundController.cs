/*
 * Drives tire and suspension sounds for one car from physics packets. Init decides whether the car
 * is handled as AI (every car is in splitscreen). It then builds either one TireSoundPlayer on the
 * car root or four on the wheel locators. UpdateState passes each LCarPacket to the chosen update
 * function, which fills TireSoundParams and hands them to the players. Each player plays only the
 * surface sounds that match the current surface and tracks a decaying suspension impulse that
 * GetTireSuspensionImpulseValue reads back. Pause and mute are stored as flags and take effect on
 * the next player Update; with sound disabled no players exist.
 */
using System;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using PhysType;
using Overlay;
using UnityEngine;

public class DORNEMEXTireSoundController : MonoBehaviour, IPauseListener
{
	private enum TireLocation
	{
		LF,
		RF,
		LR,
		RR,
		MAX
	}

	/// <summary>
	/// Declaration order matters: the AI update keeps the highest value across wheels, so DIRT
	/// outranks ASPHALT and any ground contact outranks IN_AIR.
	/// </summary>
	private enum Surface
	{
		IN_AIR,
		ASPHALT,
		DIRT,
		RUMBLE_STRIP
	}

	private struct TireSoundParams
	{
		public float vehicle_speed;

		public Surface surface;

		public float wheel_vert_pressure;

		public float wheel_speed_diff;

		public float wheel_slip;

		public float brake_pressure;

		public override string ToString()
		{
			return "surface: " + surface + "\nvehicle_speed: " + vehicle_speed.ToString("0.00") + "\nwheel_vert_pressure: " + wheel_vert_pressure.ToString("0.00") + "\nwheel_speed_diff: " + wheel_speed_diff.ToString("0.00") + "\nwheel_slip: " + wheel_slip.ToString("0.00") + "\nbrake_pressure: " + brake_pressure.ToString("0.00");
		}
	}

	private class TireSoundPlayer
	{
		/// <summary>
		/// Decay rate for the suspension impulse: each update subtracts deltaTime / 0.16 from its
		/// magnitude, so an impulse of 1 reaches 0 after 0.16 seconds.
		/// </summary>
		public const float SUSPENSION_DECAY = 0.16f;

		public const string WHEEL_VERT_PRESSURE = "wheel_vert_pressure";

		public const string WHEEL_SPEED_DIFF = "wheel_speed_dif";

		public const string WHEEL_SPEED_DIFF_ABS = "wheel_speed_dif2";

		public const string WHEEL_SLIP = "wheel_slip";

		public const string BRAKE_PRESSURE = "brake_pressure";

		public const string VEHICLE_SPEED = "vehicle_speed";

		public const string SUSP_COMP_EXP = "susp_compexp_impulse";

		private bool m_is_paused;

		private bool m_is_muted;

		private DORNEMEXAudioEvent[] m_per_surface_audio;

		private DORNEMEXAudioEvent m_susp_audio;

		private float m_last_wheel_pressure;

		/// <summary>
		/// Signed suspension impulse that is held at its peak, decayed on each update, and returned
		/// by GetSuspensionValue.
		/// </summary>
		private float m_last_susp_val;

		/// <summary>
		/// Turns the rate of change of vertical wheel pressure into a suspension impulse. It does
		/// nothing without a suspension event, and Init creates that event only for non-AI cars.
		/// </summary>
		private void update_suspension(TireSoundParams tsp)
		{
			if (!(m_susp_audio == null))
			{
				float deltaTime = Time.deltaTime;
				float wheel_vert_pressure = tsp.wheel_vert_pressure;
				// A near-zero frame time would make the rate division blow up, so the sound is
				// stopped instead. The pressure is still recorded below so that the next rate
				// starts from it.
				if (deltaTime > 1E-05f)
				{
					// Pressure change per second, mapped from the band -8..8 onto -1..1.
					float num = (wheel_vert_pressure - m_last_wheel_pressure) / deltaTime;
					float to = DORNEMEXMath.Map(-8f, 8f, -1f, 1f, num);
					float num2 = DORNEMEXMath.Abs(m_last_susp_val);
					// Peak hold: a new reading replaces the stored value only when its magnitude
					// is larger, so a sharp hit is not cut short by a smaller reading on the next
					// frame.
					if (DORNEMEXMath.Abs(to) > num2)
					{
						m_last_susp_val = to;
					}
					m_susp_audio.Play();
					m_susp_audio.SetParameter("susp_compexp_impulse", m_last_susp_val);
					m_susp_audio.SetParameter("vehicle_speed", tsp.vehicle_speed);
					m_susp_audio.FlushParameters();
					// Shrinks the magnitude toward 0 and then restores the sign. Example: 0.5 with
					// deltaTime 0.02 loses 0.02 / 0.16 = 0.125 and leaves 0.375. The event already
					// received the value from before this decay.
					float num3 = ((m_last_susp_val > 0f) ? 1f : (-1f));
					float suspension_DECAY = SUSPENSION_DECAY;
					m_last_susp_val = DORNEMEXMath.Max(DORNEMEXMath.Abs(m_last_susp_val) - deltaTime / suspension_DECAY, 0f);
					m_last_susp_val *= num3;
				}
				else
				{
					m_susp_audio.Stop();
				}
				m_last_wheel_pressure = wheel_vert_pressure;
			}
		}

		private void pause_audio(bool p)
		{
			Array.ForEach(m_per_surface_audio, delegate(DORNEMEXAudioEvent x)
			{
				x?.Pause(p);
			});
			m_susp_audio?.Pause(p);
		}

		/// <summary>
		/// Creates one event for each surface-sound index from 0 to 4, keeps a null slot wherever
		/// the audio system returns null, and attaches each event to the given transform and
		/// rigidbody.
		/// </summary>
		public void Init(bool is_ai_car, Transform t, Rigidbody r)
		{
			m_per_surface_audio = new DORNEMEXAudioEvent[5];
			for (int i = 0; i < m_per_surface_audio.Length; i++)
			{
				DORNEMEXAudioEvent dorneMexAudioEvent = DORNEMEXAudio.raceDayAudio.CreateSurfaceSound((SurfaceSound)i, is_ai_car);
				if (dorneMexAudioEvent != null)
				{
					dorneMexAudioEvent.AttachToGameObject(t, r);
					m_per_surface_audio[i] = dorneMexAudioEvent;
				}
			}
			if (!is_ai_car)
			{
				m_susp_audio = DORNEMEXAudio.raceDayAudio.CreateSuspensionSound();
				m_susp_audio.AttachToGameObject(t, r);
			}
		}

		public void Pause(bool p)
		{
			m_is_paused = p;
		}

		public void Mute(bool m)
		{
			m_is_muted = m;
		}

		/// <summary>
		/// Pause or mute takes effect here rather than when it is set: the events are paused and
		/// nothing else runs. Otherwise each surface sound is stopped unless it matches
		/// tsp.surface. IN_AIR matches none, so every surface sound stops while the wheel is in the
		/// air.
		/// </summary>
		public void Update(TireSoundParams tsp, bool is_focus, bool is_player)
		{
			if (m_is_paused || m_is_muted)
			{
				pause_audio(p: true);
				return;
			}
			pause_audio(p: false);
			for (int i = 0; i < m_per_surface_audio.Length; i++)
			{
				SurfaceSound s = (SurfaceSound)i;
				DORNEMEXAudioEvent dorneMexAudioEvent = m_per_surface_audio[i];
				if (dorneMexAudioEvent == null)
				{
					continue;
				}
				if (!sound_matches_surface(s, tsp.surface))
				{
					dorneMexAudioEvent.Stop();
					continue;
				}
				dorneMexAudioEvent.Play();
				dorneMexAudioEvent.SetParameter("vehicle_speed", tsp.vehicle_speed);
				// Brake and vertical pressure are sent only from the player-car path.
				if (is_player)
				{
					dorneMexAudioEvent.SetParameter("brake_pressure", tsp.brake_pressure);
					dorneMexAudioEvent.SetParameter("wheel_vert_pressure", tsp.wheel_vert_pressure);
				}
				// Skid sounds also receive the signed speed difference, its magnitude and the
				// slip.
				if (is_skid(s))
				{
					dorneMexAudioEvent.SetParameter("wheel_speed_dif", tsp.wheel_speed_diff);
					dorneMexAudioEvent.SetParameter("wheel_speed_dif2", DORNEMEXMath.Abs(tsp.wheel_speed_diff));
					dorneMexAudioEvent.SetParameter("wheel_slip", tsp.wheel_slip);
				}
				dorneMexAudioEvent.FlushParameters();
			}
			update_suspension(tsp);
		}

		public void Destroy()
		{
			Array.ForEach(m_per_surface_audio, delegate(DORNEMEXAudioEvent x)
			{
				if (x != null)
				{
					x.Stop();
					x.DestroyInstance();
				}
			});
			if (m_susp_audio != null)
			{
				m_susp_audio.Stop();
				m_susp_audio.DestroyInstance();
			}
		}

		public float GetSuspensionValue()
		{
			return m_last_susp_val;
		}

		/// <summary>
		/// Groups roll and skid variants by surface. A sound that belongs to no group never plays.
		/// </summary>
		private static bool sound_matches_surface(SurfaceSound a, Surface b)
		{
			if (is_asphalt(a) && b == Surface.ASPHALT)
			{
				return true;
			}
			if (is_dirt(a) && b == Surface.DIRT)
			{
				return true;
			}
			if (is_rumblestrip(a) && b == Surface.RUMBLE_STRIP)
			{
				return true;
			}
			return false;
		}

		private static bool is_asphalt(SurfaceSound s)
		{
			// True for value 0 or SKID_ASPHALT.
			if (s != 0)
			{
				return s == SurfaceSound.SKID_ASPHALT;
			}
			return true;
		}

		private static bool is_dirt(SurfaceSound s)
		{
			if (s != SurfaceSound.ROLL_DIRT)
			{
				return s == SurfaceSound.SKID_DIRT;
			}
			return true;
		}

		private static bool is_rumblestrip(SurfaceSound s)
		{
			return s == SurfaceSound.ROLL_RUMBLESTRIP;
		}

		private static bool is_skid(SurfaceSound s)
		{
			if (s != SurfaceSound.SKID_DIRT)
			{
				return s == SurfaceSound.SKID_ASPHALT;
			}
			return true;
		}
	}

	private delegate void TireSoundUpdateFunc(TireSoundPlayer[] tsplayers, LCarPacket cp, bool is_focus);

	private TireSoundPlayer[] m_tire_sound_players;

	/// <summary>
	/// Toggled on every UpdateState call. AI cars update only on calls where it turns false.
	/// </summary>
	private bool m_interlace_skip;

	private bool m_is_enabled;

	private bool m_is_ai;

	private TireSoundUpdateFunc m_update_func;

	public void Init(int car_idx)
	{
		m_is_enabled = DORNEMEXProviderManager.GetGlobal().IsSoundEnabled();
		if (!m_is_enabled)
		{
			return;
		}
		// Even car_idx starts true, so its first call toggles to false and updates; odd car_idx
		// skips its first call. Even and odd AI cars therefore update on alternate calls.
		m_interlace_skip = car_idx % 2 == 0;
		// In splitscreen every car is treated as AI and gets one aggregated player.
		m_is_ai = ((!OverlayHelper.IsSplitscreen()) ? (!DORNEMEXGameMaster.GetGlobal().IsPlayerCar(car_idx)) : true);
		Rigidbody component = GetComponent<Rigidbody>();
		// Player cars get four transforms in LF, RF, LR, RR order, which matches the TireLocation
		// indices used for updates.
		Transform[] xfs = ((!m_is_ai) ? find_tire_xforms() : new Transform[1] { base.transform });
		m_tire_sound_players = make_tire_sound_players(xfs, component);
		m_update_func = (m_is_ai ? new TireSoundUpdateFunc(do_update_for_ai_car) : new TireSoundUpdateFunc(do_update_for_player_car));
		DORNEMEXPauseController.GetGlobal().Register(this);
	}

	public void UpdateState(bool is_focus, bool is_in_car, LCarPacket cp)
	{
		if (m_is_enabled)
		{
			m_interlace_skip = !m_interlace_skip;
			// Player cars update on every call.
			if (!m_interlace_skip || !m_is_ai)
			{
				m_update_func(m_tire_sound_players, cp, is_focus);
			}
		}
	}

	/// <summary>
	/// Returns 0 when sound is disabled, because no players exist then. For AI cars the array holds
	/// one player, so only index 0 reads a value.
	/// </summary>
	public float GetTireSuspensionImpulseValue(WheelType wt)
	{
		int num = (int)wt;
		if (m_tire_sound_players != null)
		{
			return m_tire_sound_players[num].GetSuspensionValue();
		}
		return 0f;
	}

	public void Mute(bool m)
	{
		if (m_is_enabled)
		{
			set_players_muted(m);
		}
	}

	private void OnDestroy()
	{
		// The players array is null when sound is disabled.
		if (!m_is_enabled)
		{
			return;
		}
		TireSoundPlayer[] tire_sound_players = m_tire_sound_players;
		for (int i = 0; i < tire_sound_players.Length; i++)
		{
			tire_sound_players[i]?.Destroy();
		}
		DORNEMEXPauseController dorneMexPauseController = DORNEMEXPauseController.TryGlobal();
		if (dorneMexPauseController != null)
		{
			dorneMexPauseController.Unregister(this);
		}
	}

	private void set_players_muted(bool m)
	{
		TireSoundPlayer[] tire_sound_players = m_tire_sound_players;
		for (int i = 0; i < tire_sound_players.Length; i++)
		{
			tire_sound_players[i].Mute(m);
		}
	}

	private void set_players_paused(bool p)
	{
		TireSoundPlayer[] tire_sound_players = m_tire_sound_players;
		for (int i = 0; i < tire_sound_players.Length; i++)
		{
			tire_sound_players[i].Pause(p);
		}
	}

	/// <summary>
	/// Only records the flag in each player; the audio is paused on that player's next Update.
	/// </summary>
	void IPauseListener.NotifyPauseStatus(bool paused)
	{
		if (m_is_enabled)
		{
			set_players_paused(paused);
		}
	}

	/// <summary>
	/// Expects a DORNEMEXCarAudioLocator in the children, and the array order must match
	/// TireLocation.
	/// </summary>
	private Transform[] find_tire_xforms()
	{
		DORNEMEXCarAudioLocator componentInChildren = GetComponentInChildren<DORNEMEXCarAudioLocator>();
		return new Transform[4]
		{
			componentInChildren.GetLocator(DORNEMEXCarAudioLocator.ComponentType.WHEEL_LF).transform,
			componentInChildren.GetLocator(DORNEMEXCarAudioLocator.ComponentType.WHEEL_RF).transform,
			componentInChildren.GetLocator(DORNEMEXCarAudioLocator.ComponentType.WHEEL_LR).transform,
			componentInChildren.GetLocator(DORNEMEXCarAudioLocator.ComponentType.WHEEL_RR).transform
		};
	}

	/// <summary>
	/// Folds all four wheels into one parameter set. Surface uses the highest enum value, slip and
	/// speed difference use the largest magnitude with its sign kept, and pressures use a plain
	/// maximum. Example: slips of -0.3 and 0.2 give -0.3. Because it starts from default, surface
	/// starts at IN_AIR and pressures never drop below 0. Speed uses the absolute value here.
	/// </summary>
	private static void do_update_for_ai_car(TireSoundPlayer[] tsplayers, LCarPacket cp, bool is_focus)
	{
		TireSoundParams tireSoundParams = default(TireSoundParams);
		tireSoundParams.vehicle_speed = DORNEMEXRaceDayAudio.KPH(Mathf.Abs(cp.speed));
		for (int i = 0; i < 4; i++)
		{
			LWheelPacket wp = get_wheel_packet((TireLocation)i, cp);
			tireSoundParams.surface = (Surface)Mathf.Max((int)tireSoundParams.surface, (int)get_tire_sound_surface(ref wp));
			tireSoundParams.wheel_slip = absmax(tireSoundParams.wheel_slip, wp.wheel_slip);
			tireSoundParams.wheel_speed_diff = absmax(tireSoundParams.wheel_speed_diff, convert_speed_diff(wp.wheel_speed_diff));
			tireSoundParams.wheel_vert_pressure = Mathf.Max(tireSoundParams.wheel_vert_pressure, wp.wheel_vert_pressure);
			tireSoundParams.brake_pressure = Mathf.Max(tireSoundParams.brake_pressure, wp.brake_pressure);
		}
		tsplayers[0].Update(tireSoundParams, is_focus, false);
	}

	/// <summary>
	/// Sends each wheel its own parameters to the player at the same TireLocation index.
	/// </summary>
	private static void do_update_for_player_car(TireSoundPlayer[] tsplayers, LCarPacket cp, bool is_focus)
	{
		for (int i = 0; i < 4; i++)
		{
			LWheelPacket wp = get_wheel_packet((TireLocation)i, cp);
			TireSoundParams tsp = new TireSoundParams
			{
				vehicle_speed = DORNEMEXRaceDayAudio.KPH(cp.speed),
				surface = get_tire_sound_surface(ref wp),
				wheel_slip = wp.wheel_slip,
				wheel_speed_diff = convert_speed_diff(wp.wheel_speed_diff),
				wheel_vert_pressure = wp.wheel_vert_pressure,
				brake_pressure = wp.brake_pressure
			};
			tsplayers[i].Update(tsp, is_focus, true);
		}
	}

	/// <summary>
	/// Returns whichever argument has the larger magnitude, keeping its sign; a tie keeps a.
	/// </summary>
	private static float absmax(float a, float b)
	{
		if (!(Mathf.Abs(a) >= Mathf.Abs(b)))
		{
			return b;
		}
		return a;
	}

	/// <summary>
	/// Maps the magnitude band from 1 (0.2 × 5) to 5 onto 0..1 and keeps the sign. Zero counts as
	/// negative, so it uses the -1..-5 band mapped onto 0..-1.
	/// </summary>
	private static float convert_speed_diff(float mps)
	{
		float num = ((mps > 0f) ? 1f : (-1f));
		float num2 = 5f * num;
		float num3 = 0.2f * num2;
		return DORNEMEXMath.Map(num3, num2, 0f, 1f * num, mps);
	}

	/// <summary>
	/// A wheel whose wheel_flags lacks bit value 4 counts as in the air. A grounded wheel is
	/// asphalt for the three listed surface types and dirt for every other type.
	/// </summary>
	private static Surface get_tire_sound_surface(ref LWheelPacket wp)
	{
		if ((wp.wheel_flags & 4) == 0)
		{
			return Surface.IN_AIR;
		}
		switch (wp.surface)
		{
		case SurfaceType._TERRAIN_MIN:
		case SurfaceType.TERRAIN_APRON:
		case SurfaceType.TERRAIN_PENALTY_BERM:
			return Surface.ASPHALT;
		default:
			return Surface.DIRT;
		}
	}

	/// <summary>
	/// Any other location, such as MAX, yields a default packet.
	/// </summary>
	private static LWheelPacket get_wheel_packet(TireLocation tl, LCarPacket cp)
	{
		return tl switch
		{
			TireLocation.LF => cp.wheel_lf, 
			TireLocation.RF => cp.wheel_rf, 
			TireLocation.LR => cp.wheel_lr, 
			TireLocation.RR => cp.wheel_rr, 
			_ => default(LWheelPacket), 
		};
	}

	private static TireSoundPlayer[] make_tire_sound_players(Transform[] xfs, Rigidbody r)
	{
		// AI mode is inferred from a one-element transform array, which is how Init builds it for
		// AI cars.
		bool is_ai_car = xfs.Length == 1;
		TireSoundPlayer[] array = new TireSoundPlayer[xfs.Length];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = new TireSoundPlayer();
			array[i].Init(is_ai_car, xfs[i], r);
		}
		return array;
	}
}
