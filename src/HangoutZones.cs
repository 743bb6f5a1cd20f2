using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using UnityEngine;

/// <summary>
/// All of the Hangout Zones.
/// All logic is contained here.
/// </summary>
public class HangoutZones : MonoBehaviour
{
    [Serializable] public class LonRange {
		public float start_lon;
		public float stop_lon;

		public LonRange(float _start_lon, float _stop_lon) {
			start_lon = _start_lon;
			stop_lon = _stop_lon;
		}

		public bool Contains(float f) {
			// When start is above stop, the range wraps past the lap end. For example, 0.9 to 0.1
			// contains 0.95 and 0.05. When start equals stop, every lon is contained.
			if (start_lon < stop_lon)
				return start_lon <= f && f <= stop_lon;
			return start_lon <= f || f <= stop_lon;
		}

		public static bool Overlap(LonRange a, LonRange b) {
			// Both directions are checked so that a range lying fully inside another still counts
			// as overlapping.
			return
			   a.Contains(b.start_lon) ||
			   a.Contains(b.stop_lon) ||
			   b.Contains(a.start_lon) ||
			   b.Contains(a.stop_lon);
		}
	}

	[SerializeField] List<LonRange> m_range = new List<LonRange>();

	/// <summary>
	/// Adds a zone. Returns true if successful
	/// </summary>
	public bool AddZone(LonRange r) {
		// verify no overlap		
		for (int i = 0; i < m_range.Count; i++) {
			if (LonRange.Overlap(r, m_range[i]))
				return false;
		}
		
		// find insertion point
		// this is in start_lon ascending
		for (int i = 0; i < m_range.Count; i++) {
			// Keeps the list sorted by start_lon. A range with the largest start is appended
			// below.
			if (r.start_lon < m_range[i].start_lon) {
				m_range.Insert(i, r);
				return true;
			}
		}
		
		// fall back for robustness
		m_range.Add(r);
		return true;
	}

	/// <summary>
	/// Removes the zone that contains the specified track lon
	/// </summary>
	public bool RemoveZone(float lon) {
		for (int i = 0; i < m_range.Count; i++) {
			if (m_range[i].Contains(lon)) {
				m_range.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public bool MoveStartLon(int idx, float new_lon) {
		// Needs at least one zone, because an empty list makes the modulo divide by zero. With a
		// single zone, prev_idx equals idx and nothing is checked.
		int prev_idx = (idx - 1 + m_range.Count) % m_range.Count;
		if (prev_idx != idx && m_range[prev_idx].Contains(new_lon))
			return false;
		m_range[idx].start_lon = new_lon;
		return true;
	}

	public bool MoveStopLon(int idx, float new_lon) {
		int next_idx = (idx + 1 + m_range.Count) % m_range.Count;
		if (next_idx != idx && m_range[next_idx].Contains(new_lon))
			return false;
		m_range[idx].stop_lon = new_lon;
		return true;
	}

	public ReadOnlyCollection<HangoutZones.LonRange> GetHangoutZones() {
		return m_range.AsReadOnly();
	}
}
