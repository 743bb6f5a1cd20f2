/*
 * Plays the two transmission whine sounds for one car, fed from LCarPacket. Init creates one event
 * per TransmissionSound index on the transmission locator and registers for pause notices.
 * UpdateState sets load, direction and RPM; AI cars update on alternate calls, with the phase set
 * by car_idx parity. Pause and mute are only stored as flags, and cb_update, subscribed to the
 * race message relayer in Awake, applies them to the events. Neutral gear fades the sounds out.
 */
using System;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using PhysType;
using Overlay;
using UnityEngine;

public class DORNEMEXTransmissionSoundController : MonoBehaviour, IPauseListener
{
	private struct TransmissionSoundParams
	{
		public TransmissionSound sound;

		public float trans_load;

		public int trans_dir;

		public float trans_rpm;

		public override string ToString()
		{
			return "transwhine_load: " + trans_load.ToString("0.00").PadRight(5) + "\ntranswhine_direction: " + trans_dir + "\n" + ((sound == TransmissionSound.IN) ? "transwhine_in_RPM" : "transwhine_out_RPM") + ": " + trans_rpm.ToString("0.00").PadRight(8);
		}
	}

	private const string IN_RPM = "transwhine_in_RPM";

	private const string OUT_RPM = "transwhine_out_RPM";

	private const string TRANS_LOAD = "transwhine_load";

	private const string TRANS_DIR = "transwhine_direction";

	private DORNEMEXAudioEvent[] m_audio_events;

	private bool m_is_paused;

	private bool m_is_enabled;

	private bool m_mute;

	private bool m_is_ai;

	private bool m_interlace_skip;

	/// <summary>
	/// Either pause or mute silences the events through cb_update.
	/// </summary>
	private bool m_should_pause => m_is_paused || m_mute;

	public void Init(int car_idx)
	{
		m_is_enabled = DORNEMEXProviderManager.GetGlobal().IsSoundEnabled();
		if (m_is_enabled)
		{
			m_interlace_skip = car_idx % 2 == 0;
			// In splitscreen all cars are treated as AI.
			m_is_ai = ((!OverlayHelper.IsSplitscreen()) ? (!DORNEMEXGameMaster.GetGlobal().IsPlayerCar(car_idx)) : true);
			DORNEMEXCarAudioLocator componentInChildren = GetComponentInChildren<DORNEMEXCarAudioLocator>();
			m_audio_events = new DORNEMEXAudioEvent[2];
			for (int i = 0; i < m_audio_events.Length; i++)
			{
				// The slot index follows TransmissionSound order. A null event leaves a null slot,
				// which set_params and pause skip.
				DORNEMEXAudioEvent dorneMexAudioEvent = DORNEMEXAudio.raceDayAudio.CreateTransmissionSound((TransmissionSound)i, m_is_ai);
				if (dorneMexAudioEvent == null)
				{
					m_audio_events[i] = null;
					continue;
				}
				GameObject locator = componentInChildren.GetLocator(DORNEMEXCarAudioLocator.ComponentType.TRANSMISSION);
				dorneMexAudioEvent.AttachToGameObject(locator.transform, GetComponent<Rigidbody>());
				m_audio_events[i] = dorneMexAudioEvent;
			}
			DORNEMEXPauseController.GetGlobal().Register(this);
		}
	}

	public void Mute(bool mute)
	{
		m_mute = mute;
	}

	public void UpdateState(bool is_focus, LCarPacket cp)
	{
		if (!m_is_enabled)
		{
			return;
		}
		m_interlace_skip = !m_interlace_skip;
		// Player cars update on every call; AI cars skip every other call.
		if (m_interlace_skip && m_is_ai)
		{
			return;
		}
		if (DORNEMEXGameMaster.TryGlobal() == null)
		{
			return;
		}
		// Reduces the gear to a direction: any forward gear gives 1, reverse gives -1 and neutral
		// gives 0. Example: gear 4 becomes 1.
		int gear = Mathf.Clamp(cp.gear, -1, 1);
		for (int i = 0; i < 2; i++)
		{
			TransmissionSound sound = (TransmissionSound)i;
			// Both sounds share load and direction, but each reads its own RPM field.
			TransmissionSoundParams tsp = new TransmissionSoundParams
			{
				sound = sound,
				trans_load = cp.transwhine_load,
				trans_dir = gear,
				trans_rpm = ((sound == TransmissionSound.IN) ? cp.transwhine_in_RPM : cp.transwhine_out_RPM)
			};
			set_params(m_audio_events, tsp);
		}
	}

	private void Awake()
	{
		// Subscribed even when sound is disabled; cb_update checks m_is_enabled because no events
		// exist then.
		MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate += cb_update;
	}

	private void OnDestroy()
	{
		if (MonoLazySingleton<DORNEMEXRaceMessageRelayer>.IsInstantiated)
		{
			MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnUpdate -= cb_update;
		}
		if (m_is_enabled)
		{
			DORNEMEXPauseController dorneMexPauseController = DORNEMEXPauseController.TryGlobal();
			if (dorneMexPauseController != null)
			{
				dorneMexPauseController.Unregister(this);
			}
			if (m_audio_events != null)
			{
				Array.ForEach(m_audio_events, delegate(DORNEMEXAudioEvent x)
				{
					x?.DestroyInstance();
				});
			}
		}
	}

	/// <summary>
	/// Only records the flag; cb_update applies it.
	/// </summary>
	void IPauseListener.NotifyPauseStatus(bool is_paused)
	{
		m_is_paused = is_paused;
	}

	private void pause(bool p)
	{
		for (int i = 0; i < m_audio_events.Length; i++)
		{
			if (m_audio_events[i] != null)
			{
				m_audio_events[i].Pause(p);
			}
		}
	}

	private void cb_update()
	{
		if (m_is_enabled)
		{
			pause(m_should_pause);
		}
	}

	/// <summary>
	/// Direction 0 fades the event out and sets no parameters. Otherwise the event plays, and its
	/// load, direction and matching RPM parameter are set and then flushed together.
	/// </summary>
	private static void set_params(DORNEMEXAudioEvent[] audio_events, TransmissionSoundParams tsp)
	{
		DORNEMEXAudioEvent dorneMexAudioEvent = audio_events[(int)tsp.sound];
		if (dorneMexAudioEvent == null)
		{
			return;
		}
		if (tsp.trans_dir == 0)
		{
			dorneMexAudioEvent.Stop(fade_out: true);
			return;
		}
		dorneMexAudioEvent.Play();
		dorneMexAudioEvent.SetParameter("transwhine_load", tsp.trans_load);
		dorneMexAudioEvent.SetParameter("transwhine_direction", tsp.trans_dir);
		dorneMexAudioEvent.SetParameter((tsp.sound == TransmissionSound.IN) ? "transwhine_in_RPM" : "transwhine_out_RPM", tsp.trans_rpm);
		dorneMexAudioEvent.FlushParameters();
	}
}
