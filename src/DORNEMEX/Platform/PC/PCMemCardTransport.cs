/*
 * Saves and loads save-data strings as XOR-masked UTF-8 files under the USER local-storage
 * SaveData folder. When an archive path is given on the command line, copies of each write also go
 * into numbered archive folders. Each Init of the transport starts a new archive folder. All
 * coroutine methods finish their work synchronously on the first step.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using DORNEMEX.Utility.FileIO;

namespace DORNEMEX.Platform.PC {
	public static class MemcardXORHelper {
		private const string XOR_KEY = "REPLACE_WITH_SAVEDATA_XOR_KEY";

		private static bool should_xor() {
			return true;
		}

		/// <summary>
		/// Masks the array in place: each byte is XORed with the key character at i mod key length,
		/// and the result keeps only the low 8 bits. Applying it twice restores the original bytes,
		/// which is why the same routine both encodes and decodes.
		/// </summary>
		private static void apply_xor(byte[] data) {
			if (!should_xor()) {
				return;
			}

			for (int i = 0; i < data.Length; i++) {
				byte c = data[i];
				data[i] = (byte)(c ^ XOR_KEY[i % XOR_KEY.Length]);
			}
		}

		public static byte[] ConvertStringToBytes(string s) {
			byte[] bytes = Encoding.UTF8.GetBytes(s);
			apply_xor(bytes);
			return bytes;
		}

		/// <summary>
		/// Unmasks the caller's array in place before decoding, so the passed array no longer holds
		/// the masked bytes afterwards.
		/// </summary>
		public static string ConvertBytesToString(byte[] data) {
			apply_xor(data);
			return Encoding.UTF8.GetString(data);
		}
	}

	public class PCMemCardTransport : IMemCardTransport {
		/// <summary>
		/// Archiving is enabled only when the command line supplies an archive path; otherwise
		/// every method returns immediately.
		/// </summary>
		private class SavedataArchive {
			private string m_archive_root;
			private int m_idx;

			private bool is_enabled() {
				return m_archive_root != null;
			}

			private string get_current_archive_output_dir() {
				return Path.Combine(m_archive_root, string.Format("archive-{0}", m_idx));
			}

			private string get_output_fullpath(string fname) {
				return Path.Combine(this.get_current_archive_output_dir(), fname);
			}

			public SavedataArchive() {
				m_archive_root = PlatformProxy.platformFeatures.GetCommandLineParams().GetSavedataArchivePath();
				if (m_archive_root == null) {
					return;
				}

				Directory.CreateDirectory(m_archive_root);
			}

			/// <summary>
			/// Each call moves to the next folder, so the first Init writes to "archive-1", the
			/// next to "archive-2", and so on.
			/// </summary>
			public void Init() {
				if (!this.is_enabled()) {
					return;
				}

				m_idx++;
				Directory.CreateDirectory(this.get_current_archive_output_dir());
			}

			/// <summary>
			/// The caller supplies the writer, so the archive copy contains exactly the bytes
			/// written to the main save file.
			/// </summary>
			public void Save(string filename, Action<string> write_func) {
				if (!this.is_enabled()) {
					return;
				}

				write_func(this.get_output_fullpath(filename));
			}

			public void Flush() {
				if (!this.is_enabled()) {
					return;
				}
			}
		}

		private SavedataArchive m_savedata_archive;

		private static string get_dirname() {
			return PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.USER).GetSubdir("SaveData");
		}

		/// <summary>
		/// For example, the save id "2" gives "savedata2.dat".
		/// </summary>
		private static string get_filename(string save_id) {
			return string.Format("savedata{0}.dat", save_id);
		}

		private static string get_filepath(string save_id) {
			return Path.Combine(get_dirname(), get_filename(save_id));
		}

		/// <summary>
		/// Moves the whole USER storage directory, not just SaveData, to a sibling named with a
		/// "_backup" suffix. Any earlier backup is replaced, and nothing happens if the directory
		/// is missing.
		/// </summary>
		private static void move_user_dir_to_backup() {
			string savedata = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.USER).GetDir();
			string backup = $"{savedata}_backup";

			if (Directory.Exists(savedata)) {
				// delete existing backup if exists
				if (Directory.Exists(backup)) {
					Directory.Delete(backup, true);
				}
				Directory.Move(savedata, backup);
			}
		}

		private static void write_data(string fname, byte[] data) {
			IFileWriter c = new FileWriter();
			c.Create(fname);
			c.WriteBytes(data);
			c.Close();
		}

		public static void BackupAndDeleteLocalUserData() {
			move_user_dir_to_backup();
		}

		public PCMemCardTransport() {
			m_savedata_archive = new SavedataArchive();
		}

		IEnumerator IMemCardTransport.Init() {
			m_savedata_archive.Init();
			yield break;
		}

		IEnumerator IMemCardTransport.Save(string save_id, string data) {
			if (!Directory.Exists(get_dirname())) {
				Directory.CreateDirectory(get_dirname());
			}

			// The masked bytes are written to the main file first, then the same array is passed
			// to the archive copy.
			byte[] bytes = MemcardXORHelper.ConvertStringToBytes(data);
			write_data(get_filepath(save_id), bytes);

			m_savedata_archive.Save(get_filename(save_id), (fname) => {
				write_data(fname, bytes);
			});
			yield break;
		}

		IEnumerator IMemCardTransport.FlushSave() {
			m_savedata_archive.Flush();
			yield break;
		}

		/// <summary>
		/// For a missing file the iterator yields nothing. Otherwise it yields exactly one unmasked
		/// string, which the caller must take from the yielded value.
		/// </summary>
		IEnumerator IMemCardTransport.Load(string save_id) {
			string fname = get_filepath(save_id);
			if (!File.Exists(fname)) {
				yield break;
			}

			IFileReader r = new FileReader();
			r.Open(fname);
			byte[] data = r.GetBytes();
			r.Close();

			yield return MemcardXORHelper.ConvertBytesToString(data);
			yield break;
		}
	}
}
