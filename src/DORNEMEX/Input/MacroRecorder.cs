/*
 * Records and replays controller input, toggled by the MACRO_RECORD and MACRO_PLAY buttons. Update
 * takes the live state each call. While recording, it stores a copy whenever the state changes,
 * timestamped in calls since recording began, up to 256 entries. While playing, it substitutes the
 * stored states in a loop.
 */
using System;
using System.Collections.Generic;
using DORNEMEX.Types;

namespace DORNEMEX.Input
{
	internal class MacroRecorder
	{
		class TimestampedVCS
		{
			public VirtualControllerState vcs;
			public int t;
		}

		enum MacroMode {
			Idle,
			Playback,
			Record
		}

		/// <summary>
		/// Reports true only on the call where the button goes from up to down. Holding a button
		/// therefore toggles a mode once.
		/// </summary>
		struct ButtonEdge {
			bool was_down;
		
			public bool Update(bool is_down)
			{
				bool is_rise_edge = (!was_down) && is_down;
				was_down = is_down;
				return is_rise_edge;
			}
		}

		MacroMode m_mode;
		List<TimestampedVCS> m_list;
		int m_clock;
		int m_start_t;
		int m_playback_idx;
		ButtonEdge m_btn_record;
		ButtonEdge m_btn_play;

		static VirtualControllerState clone(VirtualControllerState v)
		{
			VirtualControllerState result = new VirtualControllerState();
			result.Copy(v);
			return result;
		}

		/// <summary>
		/// Returns false once 256 entries are stored; Update then stops recording.
		/// </summary>
		bool record(VirtualControllerState v)
		{
			if (m_list.Count >= 256)
			{
				return false;
			}

			var t = new TimestampedVCS();
			t.t = m_clock - m_start_t;
			t.vcs = clone(v);
			m_list.Add(t);
			return true;
		}

		public VirtualControllerState Update(VirtualControllerState src)
		{
			bool record_edge = m_btn_record.Update(src.GetButton(ControllerDigitalControlType.MACRO_RECORD));
			bool play_edge = m_btn_play.Update(src.GetButton(ControllerDigitalControlType.MACRO_PLAY));

			m_clock++;

			switch(m_mode)
			{
				case MacroMode.Idle:
					// The first state is stored right away, so the Record branch below always has
					// a last entry to compare against.
					if (record_edge) {
						m_list.Clear();
						m_mode = MacroMode.Record;
						m_start_t = m_clock;
						record(src);
					} else if (play_edge && m_list.Count > 0) {
						m_mode = MacroMode.Playback;
						m_start_t = m_clock;
						m_playback_idx= 0;
					}
					
					break;

				case MacroMode.Record:
					if (! m_list[m_list.Count-1].vcs.IsEqual(src)) {
						if (! record(src)) {
							m_mode = MacroMode.Idle;
						}
					}
					
					if (record_edge) {
						m_mode = MacroMode.Idle;
					}
					
					break;

				case MacroMode.Playback:
					if (play_edge) {
						m_mode = MacroMode.Idle;
						break;
					}

					// A recorded state replaces the live input from the call its timestamp is
					// reached until the next entry. After the last entry the clock restarts, so the macro loops.
					if (m_clock - m_start_t >= m_list[m_playback_idx].t) {
						src.Copy(m_list[m_playback_idx].vcs);
						m_playback_idx++;

						if (m_playback_idx == m_list.Count) {
							m_playback_idx = 0;
							m_start_t = m_clock;
						}
					} else if (m_playback_idx > 0) {
						src.Copy(m_list[m_playback_idx - 1].vcs);
					}
					
					break;
			}

			return src;
		}

		public MacroRecorder()
		{
			m_mode = MacroMode.Idle;
			m_list = new List<TimestampedVCS>(256);
			m_clock = 0;
		}
	}
}
