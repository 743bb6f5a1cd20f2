/*
 * Singleton that decides whether content ids are unlocked or available. Ids are lowercase
 * "category:id" strings. When DLC loads, it clears the unlocked list and rereads every unlock
 * file, one id per line. Files whose names start with "unlock_" feed the unlocked list, and those
 * starting with "available_" feed the available list. Both lists are sorted, and observers are
 * told about every id. IsUnlocked searches the DLC list, then the player state unlock list, then a
 * static list. IsAvailable also accepts anything in the available list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.GameState;

public class DLCUnlockManager : DORNEMEX.Types.Singleton<DLCUnlockManager>, IDLCLoadable
{
	/// <summary>
	/// Sentinels are compared case-sensitively against the raw id. FORCE_UNAVAILABLE is neither
	/// unlocked nor available; FORCE_LOCKED is never unlocked but always counts as available.
	/// </summary>
	public const string FORCE_UNAVAILABLE_ID = "FORCE_UNAVAILABLE";
    public const string FORCE_LOCKED_ID = "FORCE_LOCKED";

	/// <summary>
	/// Stored entries are lowercased at comparison time, so they can be written in any case.
	/// </summary>
	private static readonly List<string> s_always_unlocked = new List<string>();

	private enum FileType
	{
		UNLOCK,
		AVAILABLE
	};


	private List<string>              m_ids;
	private List<string>              m_available_ids;
	private List<IDLCUnlockObserver> m_observers;
	private IDLCUnlockableRegistry   m_dlc_reg;

	/// <summary>
	/// Prefix test on the lowercased file name; for example, "Unlock_Pack.txt" counts as UNLOCK.
	/// </summary>
	private static bool is_file_type(string filename, FileType t) {
		switch (t) {
			case FileType.UNLOCK:
				return filename.ToLower().StartsWith("unlock_");
			case FileType.AVAILABLE:
				return filename.ToLower().StartsWith("available_");
		}

		return false;
	}

	private void for_all_observers(System.Action<IDLCUnlockObserver> fn) {
		foreach (IDLCUnlockObserver ob in m_observers) {
			fn(ob);
		}
	}

	private void notify_observers_unlock(string key) {
		for_all_observers(ob => ob.OnNewUnlock(key));
	}

	private void notify_observers_available(string key) {
		for_all_observers(ob => ob.OnNewAvailable(key));
	}

	private void notify_observers_of_all_unlocked() {
		foreach (string k in m_ids) {
			notify_observers_unlock(k);
		}
	}

	private void notify_observers_of_all_available() {
		foreach (string k in m_available_ids) {
			notify_observers_available(k);
		}
	}

	private void dump_id_list(List<string> list, string list_name) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendFormat("DLCUnlockManager: {0} ids:\n", list_name);
		foreach (string id in list) {
			sb.AppendLine(id);
		}
	}

	private void dump_unlocked_ids() {
		dump_id_list(m_ids, "Unlocked");
	}

	private void dump_available_ids() {
		dump_id_list(m_available_ids, "Available");
	}


	private void clear_ids() {
		m_ids.Clear();
	}

	/// <summary>
	/// Lowercases before the duplicate check, so "Car:A" and "car:a" are kept once. Adding breaks
	/// sort order, so callers must re-sort before the next BinarySearch.
	/// </summary>
	private void add_id(List<string> m_l, string id) {
		id = id.ToLower();
		if (!m_l.Contains(id)) {
			m_l.Add(id);
		}
	}

	private void add_unlock_id(string id) {
		add_id(m_ids, id);
	}

	private void add_available_id(string id) {
		add_id(m_available_ids, id);
	}

	private void make_unlocked(string id) {
		id = id.ToLower();
		add_unlock_id(id);
	}

	private void make_available(string id) {
		id = id.ToLower();
		add_available_id(id);
	}

	/// <summary>
	/// Each line is stored as written, only lowercased and not prefixed with a category. A line
	/// therefore matches lookups only if it is already in "category:id" form.
	/// </summary>
	private void add_ids_from_dlc() {
		string[] files = DLCManager.GetAllFiles(DLCType.UNLOCK);

		foreach (string file in files) {
			string filename = System.IO.Path.GetFileName(file);

			string[] lines = System.IO.File.ReadAllLines(file);

			foreach (string id in lines) {
				if (is_file_type(filename, FileType.UNLOCK)) {
					make_unlocked(id);
				} else if (is_file_type(filename, FileType.AVAILABLE)) {
					make_available(id);
				}
			}
		}

		// BinarySearch in is_unlocked and IsAvailable depends on these sorts; both use the default
		// string comparer.
		m_ids.Sort();
		m_available_ids.Sort();

		notify_observers_of_all_unlocked();
		notify_observers_of_all_available();
	}

	/// <summary>
	/// After adding, observers are re-notified of every available id, not only the new ones.
	/// </summary>
	private void make_ids_available(string[] ids) {
		for (int i = 0; i < ids.Length; i++) {
			make_available(ids[i]);
		}

		m_available_ids.Sort();

		notify_observers_of_all_available();
	}

	/// <summary>
	/// The sentinel test comes before the empty test. For category "Car" and id "Pack1", the key is
	/// "car:pack1", checked against the DLC list, then player state, then the static list.
	/// </summary>
	private bool is_unlocked(string category, string id) {
		if (id == FORCE_LOCKED_ID || id == FORCE_UNAVAILABLE_ID) {
			return false;
		}

		if (string.IsNullOrEmpty(id)) {
			return true; //Empty IDs mean unlocked by default
		}

		string formatted_id = make_unlock_string(category, id);

		bool found = m_ids.BinarySearch(formatted_id) >= 0;
		if(!found) {
			found = is_unlocked_in_playerstate(formatted_id);
		}

		if(!found) {
			found = is_always_unlocked(formatted_id);
		}

		return found;
	}

	private static string make_unlock_string(string category, string id) {
		return string.Format("{0}:{1}", category, id).ToLower();
	}

	private static bool is_unlocked_in_playerstate(string u) {
		return GSProxy.playerState.GetUnlockList().HasUnlock(u);
	}

	private static bool is_always_unlocked(string u) {
		foreach(string s in s_always_unlocked) {
			if(s.ToLower() == u)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Registers with DLCManager so that LoadDLC is driven by DLC loading.
	/// </summary>
	public DLCUnlockManager()
	{
		m_ids           = new List<string>();
		m_available_ids = new List<string>();
		m_observers     = new List<IDLCUnlockObserver>();

		m_dlc_reg = new DLCUnlockableRegistry();

		DLCManager.AddDLCLoadable(this);
	}

	public IDLCUnlockableRegistry GetUnlockableRegistry() {
		return m_dlc_reg;
	}

	public void RegisterObserver(IDLCUnlockObserver ob) {
		m_observers.Add(ob);
	}

	public void UnregisterObserver(IDLCUnlockObserver ob) {
		m_observers.Remove(ob);
	}

	public bool IsUnlocked(string category, string id) {
		return is_unlocked(category, id);
	}

	/// <summary>
	/// Writes to the player state unlock list, not m_ids, so is_unlocked finds it through its
	/// second check. Observers receive the formatted key.
	/// </summary>
	public void SetUnlocked(string category, string id) {
		PlayerState.UnlockList ul = GSProxy.playerState.GetUnlockList();

		string data = make_unlock_string(category, id);

		ul.AddUnlock(data);

		notify_observers_unlock(data);
	}

	public void SetAvailable(string[] ids) {
		make_ids_available(ids);
	}

	/// <summary>
	/// The forced-id checks must run before IsUnlocked, which would return false for both
	/// sentinels.
	/// </summary>
	public bool IsAvailable(string category, string id) {
		if (id == FORCE_LOCKED_ID) {
			return true;
		}
		if (id == FORCE_UNAVAILABLE_ID) {
			return false;
		}

		if (IsUnlocked(category, id)) {
			return true;
		}

		//Can be unlocked along with other content

		string formatted_id = make_unlock_string(category, id);
		bool found = m_available_ids.BinarySearch(formatted_id) >= 0;

		return found;
	}

	/// <summary>
	/// Clears only unlocked ids. Available ids from earlier loads or SetAvailable remain, and
	/// add_id keeps reloaded ones from duplicating.
	/// </summary>
	IEnumerator IDLCLoadable.LoadDLC() {
		clear_ids();

		add_ids_from_dlc();

		yield break;
	}


}
