/*
 * Drives a simulated controller that presses random buttons, for automated testing of a player
 * slot. Each GetState call advances a countdown, then holds one randomly chosen button for a short
 * random span before waiting again. The random sequence is seeded from the player index, so each
 * player's run repeats the same way every time. Most of the device interface is answered with
 * no-ops or fixed values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.Input
{
	public class ButtonMashingInputDevice : IMGIInputDevice
	{
		public enum ButtonSet
		{
			ManyButtons,
			OnlyAffirm
		}
		
		int m_press_interval;
		int m_press_duration;
		ControllerDigitalControlType m_dig_t;
		System.Random m_rnd;
		List<ControllerDigitalControlType> m_dig_ctls;

		/// <summary>
		/// Returns a fresh list each call; both known sets are non-empty, which random_button's
		/// modulo relies on.
		/// </summary>
		static List<ControllerDigitalControlType> get_button_set(ButtonSet bs)
		{
			var l = new List<ControllerDigitalControlType>();

			switch(bs)
			{
				case ButtonSet.ManyButtons:
					l.Add(ControllerDigitalControlType.SELECT);
					l.Add(ControllerDigitalControlType.DPAD_UP);
					l.Add(ControllerDigitalControlType.DPAD_DOWN);
					l.Add(ControllerDigitalControlType.DPAD_LEFT);
					l.Add(ControllerDigitalControlType.DPAD_RIGHT);
					l.Add(ControllerDigitalControlType.NORTH);
					l.Add(ControllerDigitalControlType.SOUTH);
					l.Add(ControllerDigitalControlType.EAST);
					l.Add(ControllerDigitalControlType.WEST);
					l.Add(ControllerDigitalControlType.L_BUMPER);
					l.Add(ControllerDigitalControlType.R_BUMPER);
					break;

				case ButtonSet.OnlyAffirm:
					l.Add(ControllerDigitalControlType.SOUTH);
					break;
			}

			return l;
		}

		public ButtonMashingInputDevice(int player_idx, ButtonSet bs)
		{
			// The seed is fixed per player (0 for player 0, 100 for player 1), so two maskers
			// never mirror each other but each replays identically.
			m_rnd = new System.Random(player_idx*100);
			// The first press lands on the tenth GetState call; the initial duration is
			// overwritten before it is ever read.
			m_press_interval = 10;
			m_press_duration = 10;
			m_dig_ctls = get_button_set(bs);
		}

		ControllerDigitalControlType random_button()
		{
			return m_dig_ctls[m_rnd.Next() % m_dig_ctls.Count];
		}

		string IMGIInputDevice.GetName()
		{
			return "Button-Masher";
		}

		string IMGIInputDevice.GetDisplayName()
		{
			return "Button-Masher";
		}

		void IMGIInputDevice.GetState(ref VirtualControllerState s)
		{
			// Counts down to zero while idle; after that the counter keeps going negative to time
			// the hold.
			if (--m_press_interval > 0) {
				return;
			}

			if (m_press_interval == 0) {
				m_dig_t = random_button();
				// Next(2, 7) gives 2 to 6.
				m_press_duration = m_rnd.Next(2, 7);
			}

			s.SetButton(m_dig_t, true);

			// The button is set on calls where the counter is 0 down to -(duration+1), so a
			// duration of 3 holds for 5 calls. The gap that follows is Next(2, 22) less one idle
			// call.
			if (m_press_interval < -m_press_duration) {
				m_press_interval = m_rnd.Next(2, 22);
			}
		}

		void IMGIInputDevice.OnAssociated(int player_idx)
		{
		}

		void IMGIInputDevice.OnUnassociated()
		{
		}

		void IMGIInputDevice.OnEnterTrack()
		{
		}

		void IMGIInputDevice.OnLeaveTrack()
		{
		}
		
		DeviceCaps IMGIInputDevice.GetCaps()
		{
			return DeviceCaps.NONE;
		}

		void IMGIInputDevice.UpdateTelemetry(TelemetryData d)
		{
		}

		bool IMGIInputDevice.IsPrimaryDevice()
		{
			return true;
		}

		void IMGIInputDevice.SetForceFeedback(float force)
		{
		}

		void IMGIInputDevice.SetRumble(float rumble1, float rumble2)
		{
		}

		bool IMGIInputDevice.DoesPersistAssociation()
		{
			return true;
		}

		bool IMGIInputDevice.IsWheel()
		{
			return false;
		}
		
		float IMGIInputDevice.GetWheelSteeringRange()
		{
			return 0.0f;
		}

		IMGIXboxOneController IMGIInputDevice.GetXboxOneController()
		{
			return null;
		}
	}
}
