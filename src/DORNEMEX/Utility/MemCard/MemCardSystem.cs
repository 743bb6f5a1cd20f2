/*
 * Saves registered savable objects to platform memory card storage as one file per blob and
 * game-year dependence, and restores them with header validation. Each savable registers under a
 * name, version and blob index, and the same node is added to both the year-agnostic and
 * year-dependent lists of that blob. Saving walks every blob and dependence in turn. For each file
 * it builds a JSON blob: a system header with versions, per-year serial ticks, required unlockable
 * ids and a CRC-32, followed by one data header per savable, and passes the text to the platform
 * transport. Loading reads the same save ids, checks each header, hands chunk data to each
 * savable's load callback, and resets everything and stops on the first invalid file.
 * MemCardUIUtil supplies the blocking two-screen prompts shown when a save needs a newer patch or
 * locked DLC.
 */
using DORNEMEX.Debug;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.FileIO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DORNEMEX.Utility.MemCard
{
	/// <summary>
	/// Static entry points such as Save, Load and RegisterSavable forward to Instance, so all state
	/// lives in the one singleton object.
	/// </summary>
	public class MemCardSystem : Singleton<MemCardSystem>
	{
		private const int MEMCARD_SYS_VERSION = 24;
		private const int MEMCARD_SYS_PATCH_VERSION = 5;
		/// <summary>
		/// Sizes m_blobs, m_cached_serials and every header's serial array; serial entries are also
		/// indexed by the current year index.
		/// </summary>
		private const int NUM_BLOBS = 2;

		[System.Serializable]
		class MemCardSaveBlob
		{
			/// <summary>
			/// Entry 0 is always the MemCardSystemHeader, followed by one MemCardDataHeader per
			/// savable in chunk-list order; load_impl and validate_and_load_new_list depend on this
			/// layout.
			/// </summary>
			public List<object> objs = new List<object>();
		}

		[System.Serializable]
		protected class MemCardSystemHeader
		{
			public int version { get; set; }
			public int data_version { get; set; }
			public int patch_version { get; set; }
			public string name { get; set; }
			public long[] serial { get; set; }
			public List<string> req_unlockable_ids { get; set; }
			/// <summary>
			/// Holds the CRC computed while this field was 0, so a verifier must zero it again
			/// before recomputing.
			/// </summary>
			public uint checksum { get; set; }

			/// <summary>
			/// Fills in the current versions and the name for this save id; the serial entries
			/// start at 0 and save_impl fills them afterwards.
			/// </summary>
			public MemCardSystemHeader(string save_id)
			{
				version = GetCurVersion();
				data_version = GetCurDataVersion();
				patch_version = GetCurPatchVersion();
				name = GetCurName(save_id);
				serial = new long[NUM_BLOBS];
				req_unlockable_ids = new List<string>();
			}

			/// <summary>
			/// Putting the save id in the name makes a file loaded under a different id fail the
			/// name check, e.g. save id "0_ag" gives "MemCardSystemHeader0_ag".
			/// </summary>
			public static string GetCurName(string save_id) { return $"MemCardSystemHeader{save_id}"; }
			public static int GetCurVersion() { return MEMCARD_SYS_VERSION; }
			public static int GetCurDataVersion() { return 2; }
			public static int GetCurPatchVersion() { return MEMCARD_SYS_PATCH_VERSION; }
		}

		[System.Serializable]
		protected class MemCardDataHeader
		{
			public int version { get; set; }
			public string name { get; set; }
			/// <summary>
			/// Set from the savable only while its file is being saved, then set back to null once
			/// the transport has written it.
			/// </summary>
			public object data { get; set; }
			public override string ToString() { return $"MemCardSavableNode ({name} v{version})"; }
		}

		/// <summary>
		/// The same node object goes into both dependence lists of the blob, so its hdr.data is
		/// reused for each file. The duplicate-name assert covers that blob only and runs only in
		/// debug builds. The savable is reset at once so it starts from defaults until a load
		/// happens.
		/// </summary>
		protected virtual void register_savable_impl(string name, int version, int blob_idx, IMemCardSavable savable)
		{
			MemCardSavableNode the_node = new MemCardSavableNode();
			the_node.savable = savable;
			the_node.hdr.name = name;
			the_node.hdr.version = version;
			the_node.hdr.data = null;

			// Add to both the AGNOSTIC & DEPENDENT blocks
			for (GameYearDependence i = GameYearDependence.AGNOSTIC; i < GameYearDependence.MAX; ++i)
			{
				var chunk_list = get_blob_chunk_list(blob_idx, i);

				for (int j = 0; j < chunk_list.Count; ++j)
				{
					System.Diagnostics.Debug.Assert(chunk_list[j].hdr.name != the_node.hdr.name);
				}

				chunk_list.Add(the_node);
			}

			if (savable != null)
			{
				savable.ResetSaveDataGameYearAgnostic();
				savable.ResetSaveDataGameYearDependent();
			}
		}

		public event Action e_OnLoad = null;
		public event Action e_OnSave = null;
		public event Action e_OnPreSave = null;
		public event Action e_OnPostSave = null;

		private static void do_event(Action _e)
		{
			Action e = _e;

			if (e != null)
				e();
		}

		/// <summary>
		/// Appends without removing duplicates, so two savables that need the same id add it twice.
		/// </summary>
		private static void add_required_unlockables_to_hdr(MemCardSystemHeader hdr, IMemCardSavable savable)
		{
			List<string> ids = savable.GetRequiredUniqueUnlockableIds();

			if (ids != null)
				hdr.req_unlockable_ids.AddRange(ids);
		}

		public static void RegisterSavable(string name, int version, int blob_idx, IMemCardSavable savable) { Instance.register_savable_impl(name, version, blob_idx, savable); }

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled away unless
		/// VERBOSE is defined.
		/// </summary>
		[Conditional("VERBOSE")]
		private void verbose_log(string fmt, params object[] obj)
		{
		}

		private static bool enable_memcard()
		{

			return true;
		}

		private static bool enable_load()
		{
			return enable_memcard();
		}

		/// <summary>
		/// Headless multiplayer test builds never write saves, but enable_load still allows them to
		/// read.
		/// </summary>
		private static bool enable_save()
		{
			bool headless = PlatformProxy.platformFeatures.GetCommandLineParams().IsHeadlessMultiplayerTestBuild();
			return enable_memcard() && !headless;
		}

		// ----------------------------------------------------

		private IStreamSerializer m_serializer = new JsonStreamSerializer();
		/// <summary>
		/// Per-year serial ticks copied from the initial file on load; save_impl writes them back
		/// unchanged for every year except the current one.
		/// </summary>
		private long[] m_cached_serials = new long[NUM_BLOBS];
		/// <summary>
		/// Set for the whole of save_impl; a second save waits on it, and IsSaving reports it.
		/// </summary>
		private bool m_is_saving = false;
		/// <summary>
		/// Current-year serial taken from the initial file; every other file read in the same load
		/// must carry the same value. It is reset to -1 at the start of each load.
		/// </summary>
		private long m_load_ticks = 0L;
		private MemCardBlob[] m_blobs = new MemCardBlob[NUM_BLOBS];

		public MemCardSystem()
		{
			for (int i = 0; i < m_blobs.Length; ++i)
				m_blobs[i] = new MemCardBlob();
		}

		/// <summary>
		/// Returns without doing anything when saving is disabled or a critical save error is set;
		/// otherwise runs save_impl as a nested coroutine and finishes when it does.
		/// </summary>
		public static IEnumerator Save()
		{
			if (!enable_save() || error_state_disallows_memcard_sys())
				yield break;

			yield return DORNEMEXCoroutine.StartCoroutine(Instance.save_impl());
		}

		public static IEnumerator Load()
		{
			if (!enable_load() || error_state_disallows_memcard_sys())
				yield break;

			yield return DORNEMEXCoroutine.StartCoroutine(Instance.load_impl());
		}

		public static void ResetSaveData()
		{
			Instance.reset_all_save_data();
		}

		public static bool IsSaving() { return Instance.m_is_saving; }

		class MemCardSavableNode
		{
			public IMemCardSavable savable { get; set; }
			public MemCardDataHeader hdr = new MemCardDataHeader();
		}

		class MemCardYearDependentBlock
		{
			public List<MemCardSavableNode> chunk_list = new List<MemCardSavableNode>();
		}

		class MemCardBlob
		{
			public MemCardYearDependentBlock[] dep_sets;

			public MemCardBlob()
			{
				dep_sets = new MemCardYearDependentBlock[2]; // 2 b/c we have AGNOSTIC & DEPENDENT

				for (int i = 0; i < dep_sets.Length; ++i)
				{
					dep_sets[i] = new MemCardYearDependentBlock();
				}
			}
		}

		/// <summary>
		/// Returns whether the savable accepted the data; false makes the whole file invalid.
		/// </summary>
		delegate bool load_fn(object o);

		/// <summary>
		/// Every loop in this class runs from AGNOSTIC up to MAX, not including MAX, so only the
		/// two named cases reach these selectors.
		/// </summary>
		private static MemCardSystem.load_fn get_load_fn(IMemCardSavable sav, GameYearDependence dep)
		{
			switch (dep)
			{
				case GameYearDependence.AGNOSTIC: return sav.NotifyLoadGameYearAgnostic;
				case GameYearDependence.DEPENDENT: return sav.NotifyLoadGameYearDependent;
				default: return null;
			}
		}

		delegate void reset_fn(); // -v- Note 0_0 this will ONLY call reset functions for ALL GameYears (may need to be updated in the future!)

		private static MemCardSystem.reset_fn get_reset_fn(IMemCardSavable sav, GameYearDependence dep)
		{
			switch (dep)
			{
				case GameYearDependence.AGNOSTIC: return sav.ResetSaveDataGameYearAgnostic;
				case GameYearDependence.DEPENDENT: return sav.ResetSaveDataGameYearDependent;
				default: return null;
			}
		}

		delegate object save_fn(); // -v- Note 0_0 this will ONLY call save functions with the CURRENT GameYear (may need to be updated in the future!)

		private static MemCardSystem.save_fn get_save_fn(IMemCardSavable sav, GameYearDependence dep)
		{
			switch (dep)
			{
				case GameYearDependence.AGNOSTIC: return sav.GetSaveDataGameYearAgnostic;
				case GameYearDependence.DEPENDENT: return sav.GetSaveDataGameYearDependent;
				default: return null;
			}
		}

		private int get_year_idx()
		{
			return (int)Types.LazySingleton<GameYearManager>.Instance.GetCurrentYear();
		}

		/// <summary>
		/// Example: blob 1 agnostic gives "1_ag"; blob 0 dependent with current year 3 gives
		/// "0_y3", so dependent files are kept separately for each year.
		/// </summary>
		private string get_save_id(int blob_idx, GameYearDependence dep)
		{
			return string.Format("{0}{1}", blob_idx, (dep == GameYearDependence.AGNOSTIC) ? "_ag" : string.Format("_y{0}", get_year_idx()));
		}

		/// <summary>
		/// Uses the dependence value cast to int as the index into dep_sets, which has two entries;
		/// blob_idx must be below NUM_BLOBS.
		/// </summary>
		private List<MemCardSavableNode> get_blob_chunk_list(int blob_idx, GameYearDependence dep)
		{
			return m_blobs[blob_idx].dep_sets[(int)dep].chunk_list;
		}

		/// <summary>
		/// Yields the serializer's work first, then the decoded text as the final value, which
		/// callers read through ProductiveCoroutine&lt;string&gt;.
		/// </summary>
		private IEnumerator serialize_blob_to_string_async(MemCardSaveBlob blob)
		{
			// -v- have to do stream/reader shits b/c Encoding.UTF8 (the only encoding that JsonSerializer works with for whack raisins) prepends 3 no-print wank-fuck-characters to the start of the output and so we have to pass the memory stream around instead >:-c 
			using (MemoryStream mem = new MemoryStream())
			{
				yield return m_serializer.SerializeAsync(mem, blob);
				// Rewinds so the reader starts at the first byte; StreamReader detects and skips a
				// UTF-8 byte-order mark by default.
				mem.Position = 0;

				StreamReader r = new StreamReader(mem, Encoding.UTF8);
				yield return r.ReadToEnd();
			}
		}

		private string serialize_blob_to_string(MemCardSaveBlob blob)
		{
			// -v- have to do stream/reader shits b/c Encoding.UTF8 (the only encoding that JsonSerializer works with for whack raisins) prepends 3 no-print wank-fuck-characters to the start of the output and so we have to pass the memory stream around instead >:-c 
			using (MemoryStream mem = new MemoryStream())
			{
				m_serializer.Serialize(mem, blob);
				mem.Position = 0;

				StreamReader r = new StreamReader(mem, Encoding.UTF8);
				return r.ReadToEnd();
			}
		}

		/// <summary>
		/// A null string yields nothing, so the caller's HasValue is false and its blob stays null.
		/// </summary>
		private IEnumerator deserialize_string_to_blob_async(string data)
		{
			if (data == null)
				yield break;

			using (MemoryStream mem = new MemoryStream())
			{
				// -v- have to do stream/reader shits b/c Encoding.UTF8 (the only encoding that JsonSerializer works with for whack raisins) prepends 3 no-print wank-fuck-characters to the start of the output and so we have to pass the memory stream around instead >:-c 
				StreamWriter w = new StreamWriter(mem, Encoding.UTF8);
				w.Write(data);
				w.Flush();
				// Rewinds after flushing so the deserializer reads the text from its start.
				mem.Position = 0;

				var deser_pc = new ProductiveCoroutine<MemCardSaveBlob>(m_serializer.DeserializeAsync<MemCardSaveBlob>(mem));

				yield return deser_pc;

				if (deser_pc.HasValue())
					yield return deser_pc.Value();
			}
		}

		private MemCardSaveBlob deserialize_string_to_blob(string data)
		{
			if (data == null)
				return null;

			using (MemoryStream mem = new MemoryStream())
			{
				// -v- have to do stream/reader shits b/c Encoding.UTF8 (the only encoding that JsonSerializer works with for whack raisins) prepends 3 no-print wank-fuck-characters to the start of the output and so we have to pass the memory stream around instead >:-c 
				StreamWriter w = new StreamWriter(mem, Encoding.UTF8);
				w.Write(data);
				w.Flush();
				mem.Position = 0;
				return m_serializer.Deserialize<MemCardSaveBlob>(mem);
			}
		}

		/// <summary>
		/// The checksum is the CRC of the UTF-8 bytes of the same JSON text that gets saved, so
		/// save and load must serialize an identical blob with the header checksum at 0.
		/// </summary>
		private IEnumerator calculate_checksum_for_blob_async(MemCardSaveBlob blob)
		{
			var serial_pc = new ProductiveCoroutine<string>(serialize_blob_to_string_async(blob));
			yield return serial_pc;

			string s = serial_pc.Value();

			Crc32 crc = new Crc32();
			yield return crc.ComputeChecksum(Encoding.UTF8.GetBytes(s));
		}

		private uint calculate_checksum_for_blob(MemCardSaveBlob blob)
		{
			string s = serialize_blob_to_string(blob);

			Crc32 crc = new Crc32();
			return crc.ComputeChecksum(Encoding.UTF8.GetBytes(s));
		}

		/// <summary>
		/// Choosing BACK sets a critical save error, after which Save and Load return immediately;
		/// continuing leaves the state alone, and the caller still treats the file as invalid,
		/// which erases the loaded data.
		/// </summary>
		private IEnumerator handle_patch_version_mismatch()
		{
			{
				var e = DORNEMEXCoroutine<MemCardUIUtil.InvalidSaveUIReturnType>.Start("handle_patch_version_mismatch", MemCardUIUtil.DoSavePatchMismatchUI());
				yield return e.theCoroutine;

				if (e.returnValue == MemCardUIUtil.InvalidSaveUIReturnType.BACK)
				{
					ApplicationState.SetErrorState(ApplicationState.ErrorState.CRITICAL_SAVE_ERROR);
				}
			}
		}

		private IEnumerator handle_locked_required_dlc(IDLCUnlockableInfo ui)
		{
			{
				var e = DORNEMEXCoroutine<MemCardUIUtil.InvalidSaveUIReturnType>.Start("handle_req_locked_dlc", MemCardUIUtil.DoMissingRequiredDLCUI(ui));
				yield return e.theCoroutine;

				if (e.returnValue == MemCardUIUtil.InvalidSaveUIReturnType.BACK)
				{
					ApplicationState.SetErrorState(ApplicationState.ErrorState.CRITICAL_SAVE_ERROR);
				}
			}
		}

		/// <summary>
		/// Calls the reset that matches this dependence for every node in that list.
		/// </summary>
		private void reset_save_data(int blob_idx, GameYearDependence dep)
		{
			var list = get_blob_chunk_list(blob_idx, dep);

			for (int i = 0; i < list.Count; ++i)
			{
				get_reset_fn(list[i].savable, dep)();
			}
		}

		/// <summary>
		/// Each savable sits in both lists of its blob, so it gets its agnostic reset and its
		/// dependent reset once each.
		/// </summary>
		private void reset_all_save_data()
		{
			for (int i = 0; i < m_blobs.Length; ++i)
			{
				for (GameYearDependence j = GameYearDependence.AGNOSTIC; j < GameYearDependence.MAX; ++j)
				{
					reset_save_data(i, j);
				}
			}
		}

		private void log_invalid_hdr<T>(string save_id, string name, T val, T expected)
		{
		}

		/// <summary>
		/// In load_impl, VALID lets the chunks load, WRONG_SERIAL skips only this file, and every
		/// other status aborts the load and resets all data.
		/// </summary>
		private enum HeaderStatusType
		{
			VALID,
			VERSION_MISMATCH,
			INVALID,
			INVALID_CHECKSUM,
			PATCH_VER_MISMATCH,
			REQUIRED_DLC_LOCKED,
			WRONG_SERIAL,
		};

		/// <summary>
		/// Yields a status for each failed check, in this order: serial, checksum, name, version,
		/// data version, patch version, required DLC, and finally VALID. The initial file stores
		/// serials instead of being compared.
		/// </summary>
		private IEnumerator check_memcard_hdr(MemCardSystemHeader hdr, MemCardSaveBlob blob, bool is_initial_blob, string save_id)
		{
			int year_idx = get_year_idx();

			if (is_initial_blob)
			{
				for (int i = 0; i < m_cached_serials.Length; ++i)
				{
					if (i >= hdr.serial.Length)
						break;

					m_cached_serials[i] = hdr.serial[i];
				}

				// Later files are compared against this value, so the initial file has to be
				// checked first.
				m_load_ticks = hdr.serial[year_idx];
			}
			else
			{
				// One save pass stamps the same current-year ticks into every file, so a mismatch
				// means this file was not written in the same pass as the initial file.
				if (hdr.serial[year_idx] != m_load_ticks)
				{
					yield return HeaderStatusType.WRONG_SERIAL;
				}
			}

			uint stored_chk = hdr.checksum;
			// hdr is the same object as the blob's first entry, so zeroing it here makes the
			// reserialized JSON match what save_impl checksummed.
			hdr.checksum = 0u; // zero this out for the checksum calculatino crutch

			uint calculated_checksum = 0;

			var chksum_compute_pc = new ProductiveCoroutine<uint>(calculate_checksum_for_blob_async(blob));

			yield return chksum_compute_pc;

			// If the coroutine produces no value, calculated_checksum stays 0 and the comparison
			// below fails unless the stored value is also 0.
			if (chksum_compute_pc.HasValue())
				calculated_checksum = chksum_compute_pc.Value();

			if (stored_chk != calculated_checksum)
			{
				log_invalid_hdr(save_id, "checksum", stored_chk, calculated_checksum);
				yield return HeaderStatusType.INVALID_CHECKSUM;
			}

			string expected_cur_name = MemCardSystemHeader.GetCurName(save_id);
			if (hdr.name != expected_cur_name)
			{
				log_invalid_hdr(save_id, "MemCardSystemHeader name", hdr.name, expected_cur_name);
				yield return HeaderStatusType.INVALID;
			}

			int expected_cur_version = MemCardSystemHeader.GetCurVersion();
			if (hdr.version != expected_cur_version)
			{
				log_invalid_hdr(save_id, "MemCardSystemHeader version", hdr.version, expected_cur_version);
				yield return HeaderStatusType.VERSION_MISMATCH;
			}

			int expected_cur_data_version = MemCardSystemHeader.GetCurDataVersion();
			if (hdr.data_version != expected_cur_data_version)
			{
				log_invalid_hdr(save_id, "MemCardSystemHeader data version", hdr.data_version, expected_cur_data_version);
				yield return HeaderStatusType.VERSION_MISMATCH;
			}

			int expected_cur_patch_version = MemCardSystemHeader.GetCurPatchVersion();
			// Only saves from a newer patch are rejected: with current patch 5, a stored 6 shows
			// the prompt and a stored 4 passes.
			if (hdr.patch_version > expected_cur_patch_version)
			{
				log_invalid_hdr(save_id, "MemCardSystemHeader patch version", hdr.patch_version, expected_cur_patch_version);

				{
					yield return handle_patch_version_mismatch();
					yield return HeaderStatusType.PATCH_VER_MISMATCH;
				}
			}

			// check required unlockables
			{
				// Ids the registry does not know return null and are skipped, so only known and
				// still-locked unlockables trigger the prompt.
				IDLCUnlockableRegistry reg = BaseSingleton<DLCUnlockManager>.Instance.GetUnlockableRegistry();

				foreach (string i in hdr.req_unlockable_ids)
				{
					IDLCUnlockable un = reg.GetUnlockable(i);

					if (un != null)
					{
						IDLCUnlockableInfo info = un.GetInfo();

						// if we don't have this unlockable...
						if (!BaseSingleton<DLCUnlockManager>.Instance.IsUnlocked(info.GetDLCCategory(), info.GetDLCId()))
						{
							// present UI and continue load
							yield return handle_locked_required_dlc(info);
							yield return HeaderStatusType.REQUIRED_DLC_LOCKED;
						}
					}
				}
			}

			yield return HeaderStatusType.VALID;
		}

		/// <summary>
		/// Entry 0 of loaded_list is the system header, so chunk entries start at index 1 and
		/// number Length - 1. Example: 5 entries (4 chunks) with 3 registered savables takes the
		/// first branch. When the counts differ, the first two branches only require one matching
		/// name and return VALID without calling any load function, so those savables keep their
		/// reset data.
		/// </summary>
		private HeaderStatusType validate_and_load_new_list(int blob_idx, GameYearDependence dep, object[] loaded_list)
		{
			var chunk_list = get_blob_chunk_list(blob_idx, dep);

			// we have more things in the blob than we have savables (common when building a demo w/o save items in it)
			if (loaded_list.Length - 1 > chunk_list.Count)
			{
				bool any_hit = false;

				for (int i = 1; i < loaded_list.Length; ++i)
				{
					var hdr = (MemCardDataHeader)loaded_list[i];

					for (int j = 0; j < chunk_list.Count; ++j)
					{
						var cur_hdr = chunk_list[j].hdr;

						if (hdr.name == cur_hdr.name)
						{
							any_hit = true;
							break;
						}
					}

				}

				// -v- no hit whatsoever, bruh! -- we have failed / corrupt blob!
				if (!any_hit)
				{
					return HeaderStatusType.INVALID;
				}
			}
			// we have fewer things in the blob than we have savables (common when adding new save chunks!)
			else if (chunk_list.Count > loaded_list.Length - 1)
			{
				bool any_hit = false;

				for (int i = 0; i < chunk_list.Count; ++i)
				{
					var cur_hdr = chunk_list[i].hdr;

					for (int j = 1; j < loaded_list.Length; ++j)
					{
						var hdr = (MemCardDataHeader)loaded_list[j];

						if (cur_hdr.name == hdr.name)
						{
							any_hit = true;
							break;
						}
					}

				}

				// -v- no hit whatsoever, bruh! -- we have failed / corrupt blob!
				if (!any_hit)
				{
					return HeaderStatusType.INVALID;
				}
			}
			else // standard 1:1 chunk file (and blob data) checking
			{
				// With equal counts, every registered node must find an entry with the same name
				// and version, and its load function must return true.
				for (int i = 0; i < chunk_list.Count; ++i)
				{
					var node = chunk_list[i];

					bool any_hit = false;

					// The !any_hit condition stops the search at the first entry whose name and
					// version match and whose load succeeds.
					for (int j = 1; j < loaded_list.Length && !any_hit; ++j)
					{
						var hdr = (MemCardDataHeader)loaded_list[j];

						if (node.hdr.name == hdr.name)
						{
							if (node.hdr.version == hdr.version)
							{
								if (!get_load_fn(node.savable, dep)(hdr.data))
								{
									return HeaderStatusType.INVALID;
								}
								any_hit = true;
							}
							else
							{
								Log.LogWarningFormat("MemCardSystem: version mismatch on {0}: loaded={1} != expected={2}. Load failed!", hdr.name, hdr.version, node.hdr.version);
								return HeaderStatusType.VERSION_MISMATCH;
							}
						}
					}

					// -v- no hit whatsoever, bruh! -- we have failed / corrupt blob!
					if (!any_hit)
					{
						return HeaderStatusType.INVALID;
					}
				}
			}

			return HeaderStatusType.VALID;
		}

		protected virtual IEnumerator save_impl()
		{
			// Waits one frame at a time until any running save finishes, so two saves never write
			// files at the same time.
			while (m_is_saving)
			{
				yield return null;
			}
			m_is_saving = true;

			// -v- we lock the current year to the current game time (once we save the game time is locked to the current time)
			// (ticks is only updated for the year that we're currently loaded into!)
			long ticks = System.DateTime.Now.Ticks;

			do_event(e_OnPreSave);

			// let MemCardTransport do its platform specific things that it needs to
			yield return PlatformProxy.platformUserFeatures.GetMemCardTransport().Init();

			// Read once for the whole pass, so all dependent files and serials use the same year.
			int year_idx = get_year_idx();

			for (int blob_idx = 0; blob_idx < m_blobs.Length; ++blob_idx)
			{
				for (GameYearDependence gydep = GameYearDependence.AGNOSTIC; gydep < GameYearDependence.MAX; ++gydep)
				{
					var chunk_list = get_blob_chunk_list(blob_idx, gydep);

					string save_id = get_save_id(blob_idx, gydep);

					MemCardSaveBlob blob = new MemCardSaveBlob();
					MemCardSystemHeader the_hdr = new MemCardSystemHeader(save_id);

					// Example: year_idx 1, cached {100, 200}, ticks 900 gives serial {100, 900};
					// other years keep what was last loaded.
					for (int i = 0; i < the_hdr.serial.Length; ++i)
					{
						if (i >= m_cached_serials.Length)
							break;

						if (i == year_idx)
						{
							the_hdr.serial[i] = ticks;
						}
						else
						{
							the_hdr.serial[i] = m_cached_serials[i];
						}
					}

					blob.objs.Add(the_hdr);

					foreach (var it in chunk_list)
					{
						// Fills the shared node's hdr.data with this dependence's data; the
						// reference is added to blob.objs right after.
						var save_fn = get_save_fn(it.savable, gydep);
						it.hdr.data = save_fn();

						#region Add Unlockable ids for savable that need to be loaded before save loaded
						{
							blob.objs.Add(it.hdr);

							// Runs for both dependence files, so each file's header lists every id
							// its savables report.
							add_required_unlockables_to_hdr(the_hdr, it.savable);
						}
						#endregion
					}

					the_hdr.checksum = 0u; // zero this out for the checksum calculatino crutch (this also acts as a member variable flag that the checksum needs calculating upon loading!)

					// The blob is serialized twice: first with checksum 0 to compute the CRC, then
					// again with the real checksum for writing.
					var chksum_pc = new ProductiveCoroutine<uint>(calculate_checksum_for_blob_async(blob));

					yield return chksum_pc;

					uint checksum = chksum_pc.Value();
					the_hdr.checksum = checksum;

					var pc = new ProductiveCoroutine<string>(serialize_blob_to_string_async(blob));
					yield return pc;

					string data = pc.Value();

					yield return PlatformProxy.platformUserFeatures.GetMemCardTransport().Save(save_id, data);

					#region free all hdr data after memory has been written to the card
					foreach (var it in chunk_list)
					{
						// Clearing data here keeps the node ready for the next dependence pass,
						// which refills it.
						it.hdr.data = null;
					}
					#endregion
				}
			}
			
			// let MemCardTransport do its platform specific things that it needs to
			yield return PlatformProxy.platformUserFeatures.GetMemCardTransport().FlushSave();

			// OnSave and then OnPostSave fire only after the flush; OnPreSave fired before the
			// transport Init.
			do_event(e_OnSave);
			do_event(e_OnPostSave);

			m_is_saving = false;
		}

		/// <summary>
		/// This function will export memory card data to the file system (for QA purposes!) if the policies for this build allows it!
		/// </summary>
		private void maybe_export_savegame(string save_id, string data)
		{
			// Only internal QA builds export; any missing locator or folder silently skips it.
			if (!Policy.IsInternalQABuild())
				return;

			// so first find the right folder
			LocalStorageLocator loc = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP);
			if (loc == null)
				return;

			string exp_dir = loc.GetSubdir("ExportedSavegames");
			if (exp_dir == null)
				return;

			// Example: save id "0_ag" is written as savedata0_ag.dat, holding the raw JSON text.
			string path = System.IO.Path.Combine(exp_dir, $"savedata{save_id}.dat");

			using (var fs = new FileStream(path, FileMode.Create))
			{
				// Only write errors are caught and ignored; the stream is still closed by the
				// using block.
				try
				{
					var data_arr = System.Text.Encoding.UTF8.GetBytes(data);
					fs.Write(data_arr, 0, data_arr.Length);
				}
				catch (Exception)
				{
					// Don't care about this exception!
				}
			}
		}

		/// <summary>
		/// Reads every blob and dependence file in the same order as save_impl, starting with blob
		/// 0 agnostic, which sets the serials the other files are checked against.
		/// </summary>
		protected virtual IEnumerator load_impl()
		{
			m_load_ticks = -1;

			bool abort_load = false;

			// A break in the inner loop only leaves the dependence loop; abort_load then stops the
			// outer loop.
			for (int blob_idx = 0; blob_idx < m_blobs.Length && !abort_load; ++blob_idx)
			{
				for (GameYearDependence gydep = GameYearDependence.AGNOSTIC; gydep < GameYearDependence.MAX; ++gydep)
				{
					string save_id = get_save_id(blob_idx, gydep);

					bool is_valid_file = true;
					bool is_valid_checksum = true;
					bool skip_this_file = false;

					// Resets first, so a missing, skipped or unreadable file leaves this list's
					// savables at defaults.
					reset_save_data(blob_idx, gydep);

					var mem_card = PlatformProxy.platformUserFeatures.GetMemCardTransport();

					{
						var load_cort = DORNEMEXCoroutine<string>.Start("MemCardSystem.load_impl", mem_card.Load(save_id));
						yield return load_cort.theCoroutine;

						string data = null;

						// With no return value from the transport, nothing is loaded and the load
						// carries on with defaults; this does not abort.
						if (load_cort.hasReturnValue)
						{
							data = load_cort.returnValue;

							maybe_export_savegame(save_id, data);

							MemCardSaveBlob blob = null;

							{
								var deserialize_pc = new ProductiveCoroutine<MemCardSaveBlob>(deserialize_string_to_blob_async(data));
								yield return deserialize_pc;

								if (deserialize_pc.HasValue())
									blob = deserialize_pc.Value();
							}

							object[] loaded_list = null;

							if (blob != null)
								loaded_list = blob.objs.ToArray();

							// A blob that cannot be deserialized, or whose first entry is not a
							// system header, counts as invalid.
							if (loaded_list == null)
							{
								is_valid_file = false;
							}
							else if (loaded_list[0] is MemCardSystemHeader)
							{
								var hdr = (MemCardSystemHeader)loaded_list[0];
								// Only this file caches serials in check_memcard_hdr; every other
								// file is compared with them.
								bool is_initial_blob = blob_idx == 0 && gydep == GameYearDependence.AGNOSTIC;

								HeaderStatusType hdr_status = HeaderStatusType.INVALID;

								var check_hdr_pc = new ProductiveCoroutine<HeaderStatusType>(check_memcard_hdr(hdr, blob, is_initial_blob, save_id));
								yield return check_hdr_pc;

								if (check_hdr_pc.HasValue())
									hdr_status = check_hdr_pc.Value();

								switch (hdr_status)
								{
									case HeaderStatusType.VALID:
										break;

									case HeaderStatusType.VERSION_MISMATCH:
										is_valid_file = false;
										break;

									case HeaderStatusType.INVALID:
										is_valid_file = false;
										break;

									case HeaderStatusType.INVALID_CHECKSUM:
										is_valid_file = false;
										is_valid_checksum = false;
										break;

									case HeaderStatusType.PATCH_VER_MISMATCH:
										is_valid_file = false;
										break;

									case HeaderStatusType.REQUIRED_DLC_LOCKED:
										is_valid_file = false;
										break;

									// A serial mismatch ignores just this file, keeps the defaults
									// set earlier, and goes on to the next file.
									case HeaderStatusType.WRONG_SERIAL:
										skip_this_file = true;
										break;

									default:
										break;
								}
							}
							else
							{
								is_valid_file = false;
							}

							if (!skip_this_file)
							{
								bool load_new_list = true;

								if (loaded_list == null || !is_valid_file)
									load_new_list = false;

								if (load_new_list)
								{
									HeaderStatusType val_load_status = validate_and_load_new_list(blob_idx, gydep, loaded_list);

									if (val_load_status != HeaderStatusType.VALID)
									{
										is_valid_file = false;
									}
								}

								// Any invalid file resets every blob, including those already
								// loaded, and ends the load.
								if (!is_valid_file)
								{
									reset_all_save_data();
									abort_load = true;
									break;
								}

								blob = null;
								loaded_list = null;
							}
						}
					}

				}
			}

			// OnLoad fires whether the load finished, skipped files or aborted.
			do_event(e_OnLoad);
		}

		/// <summary>
		/// Both critical save states block Save and Load; any other state allows them.
		/// </summary>
		static bool error_state_disallows_memcard_sys()
		{
			switch (ApplicationState.GetErrorState())
			{
				case ApplicationState.ErrorState.CRITICAL_SAVE_NO_ERASE:
				case ApplicationState.ErrorState.CRITICAL_SAVE_ERROR:
					return true;
			}

			return false;
		}
	}

	public static class MemCardUIUtil
	{
		public enum InvalidSaveUIReturnType
		{
			CONTINUE_AND_ERASE_SAVE,
			BACK,
		}

		/// <summary>
		/// Loops once per frame, re-enabling the message whenever it is inactive. It clears button
		/// hits at that point so an earlier press doesn't count, and checks accept before back. The
		/// last value yielded is true for accept and false for back.
		/// </summary>
		static IEnumerator do_screen(string msg, UserControllerPromptType msg_type, Input.GameDigitalControlType accept_btn, Input.GameDigitalControlType back_btn)
		{
			var inputSys = InputSys.Global();
			var pc = inputSys.GetPlayerControls(0);

			bool ret = false;

			while (true)
			{
				// render the critical error message
				if (!PlatformCriticalMessage.IsActive())
				{
					PlatformCriticalMessage.EnableWithCustomText(msg_type, msg);
					pc.ClearButtonHits();
				}

				// check for a sub-menu prompt continue
				if (pc.ButtonHit(accept_btn))
				{
					ret = true;
					break;
				}
				else if (pc.ButtonHit(back_btn))
				{
					ret = false;
					break;
				}

				yield return null;
			}

			pc.ClearButtonHits();
			PlatformCriticalMessage.Disable();

			yield return ret;
		}

		/// <summary>
		/// BACK from the first screen returns BACK at once; on the confirm screen, UI_ALT_1 returns
		/// CONTINUE_AND_ERASE_SAVE and cancel goes back to the first screen.
		/// </summary>
		static IEnumerator do_critical_save_error_ui(string msg)
		{
			while (true) // loop back to the message if the user selects 'back' on the second screen
			{
				{
					// display first critical error screen
					{
						var e = DORNEMEXCoroutine<bool>.Start("DoCriticalSaveErrorUI", do_screen(msg, UserControllerPromptType.CRITICAL_SAVE_ERROR, Input.GameDigitalControlType.UI_ACCEPT, Input.GameDigitalControlType.UI_CANCEL));
						yield return e.theCoroutine;

						if (!e.returnValue)
						{
							yield return InvalidSaveUIReturnType.BACK;
							yield break;
						}
					}

					// display second warning screen (are you sure?)
					{
						var e_confirm = DORNEMEXCoroutine<bool>.Start("DoDeleteSaveConfirmUI", do_screen("If you continue, you will lose all progress and erase your save data.\n\nAre you sure?", UserControllerPromptType.DELETE_SAVE_CONFIRM, Input.GameDigitalControlType.UI_ALT_1, Input.GameDigitalControlType.UI_CANCEL));
						yield return e_confirm.theCoroutine;

						if (e_confirm.returnValue)
						{
							break;
						}
					}
				}
			}

			yield return InvalidSaveUIReturnType.CONTINUE_AND_ERASE_SAVE;
		}

		public static IEnumerator DoSavePatchMismatchUI()
		{
			// Both public prompts use the same two-screen flow and differ only in the message
			// text.
			return do_critical_save_error_ui("Your save data was created with a newer version of the game. Please update to the latest version of the game. If you continue without updating, your save data will be erased and you will lose all progress.");
		}

		public static IEnumerator DoMissingRequiredDLCUI(IDLCUnlockableInfo ui)
		{
			return do_critical_save_error_ui($"Your save data requires this content:\n\n{ui.GetCategoryDescription()}: {ui.GetItemDescription()}\n\nPlease re-download this content and try again. If you continue without re-downloading this content, your save data will be erased and you will lose all progress.");
		}
	}
}
