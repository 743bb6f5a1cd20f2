/*
 * Saves and loads game data through Steam Cloud when cloud storage is enabled for both the account
 * and the app, with a local PC transport as backup. Save writes the cloud file asynchronously and
 * polls each frame until Steam's call result arrives or 30 seconds pass, then always saves locally
 * as well. Load tries the cloud copy first and falls back to the local transport on any failure;
 * the loaded string is the value the coroutine yields. The completion callbacks and the polling
 * coroutines share the m_writing and m_reading flags and the read buffer, so each instance tracks
 * one pending write and one pending read.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Steamworks;
using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX.Platform.Steam
{
	public class SteamMemCardTransport : IMemCardTransport
	{
		private const float TIMEOUT = 30.0f;

		IMemCardTransport m_pc;

		private CallResult<RemoteStorageFileWriteAsyncComplete_t> m_write_cr;
		private CallResult<RemoteStorageFileReadAsyncComplete_t> m_read_cr;

		/// <summary>
		/// Checked once at construction; if cloud settings change later, this instance does not
		/// notice.
		/// </summary>
		private bool m_cloud_active;

		private bool m_writing;
		private bool m_write_success;

		private byte[] m_read_bytes;
		private bool m_reading;
		private bool m_read_success;

		private static string get_filename( string save_id )
		{
			return string.Format( "savedata{0}.dat", save_id );
		}

		private void on_write_complete( RemoteStorageFileWriteAsyncComplete_t p, bool io_failure )
		{
			m_writing = false;

			if ( io_failure || p.m_eResult != EResult.k_EResultOK )
			{
				m_write_success = false;
				return;
			}

			m_write_success = true;
		}

		private void on_read_complete( RemoteStorageFileReadAsyncComplete_t p, bool io_failure )
		{
			m_reading = false;
			m_read_success = false;

			if ( !io_failure && p.m_eResult == EResult.k_EResultOK )
			{
				uint size = p.m_cubRead;
				// The buffer is sized from the byte count Steam reports, then filled by
				// FileReadAsyncComplete; a failed copy leaves m_read_success false.
				m_read_bytes = new byte[size];

				if ( !SteamRemoteStorage.FileReadAsyncComplete( p.m_hFileReadAsync, m_read_bytes, size ) )
				{
					m_read_success = false;
					return;
				}

				m_read_success = true;
			}
		}

		public SteamMemCardTransport()
		{
			m_cloud_active = 
				SteamRemoteStorage.IsCloudEnabledForAccount() &&
				SteamRemoteStorage.IsCloudEnabledForApp();

			m_pc = new PC.PCMemCardTransport();

			m_write_cr = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create( on_write_complete );
			m_read_cr = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create( on_read_complete );
		}

		public static void ClearAllCloudSaveData()
		{
			if ( SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp() )
			{
				int file_count = SteamRemoteStorage.GetFileCount();
                int unused;

				// Iterates from the end because deleting a file shifts the indices of the files
				// after it. Every cloud file the count covers is deleted, not only save files.
				for ( int i = file_count - 1; i >= 0; --i )
				{
					var file_name = SteamRemoteStorage.GetFileNameAndSize( i, out unused );
					SteamRemoteStorage.FileDelete( file_name );
				}
			}

			PC.PCMemCardTransport.BackupAndDeleteLocalUserData();
		}

		IEnumerator IMemCardTransport.Init()
		{
			yield break;
		}

		IEnumerator IMemCardTransport.Save( string save_id, string data )
		{
			if ( m_cloud_active )
			{
				byte[] bytes = PC.MemcardXORHelper.ConvertStringToBytes( data );

				SteamAPICall_t call = SteamRemoteStorage.FileWriteAsync( get_filename( save_id ), bytes, (uint)bytes.Length );
				if ( call != SteamAPICall_t.Invalid )
				{
		#pragma warning disable 618
					m_write_cr.Set( call );
		#pragma warning restore 618

					m_writing = true;
					m_write_success = false;

					// Real time is used so the timeout still expires when Time.timeScale is 0.
					float t0 = UnityEngine.Time.realtimeSinceStartup;

					while ( m_writing )
					{
						if ( UnityEngine.Time.realtimeSinceStartup - t0 > TIMEOUT )
						{
							break;
						}

						yield return null;
					}
				}
			}

			// Runs whether the cloud write succeeded, timed out or was skipped.
			yield return m_pc.Save( save_id, data );
		}

		IEnumerator IMemCardTransport.FlushSave()
		{
			yield return m_pc.FlushSave();
		}

		IEnumerator IMemCardTransport.Load( string save_id )
		{
			bool success = false;

			if ( m_cloud_active )
			{
				success = true;

				byte[] bytes = null;

				string filename = get_filename( save_id );
				if ( !SteamRemoteStorage.FileExists( filename ) )
				{
					success = false;
				}
				else
				{
					int file_size = SteamRemoteStorage.GetFileSize( filename );
					SteamAPICall_t call = SteamRemoteStorage.FileReadAsync( filename, 0, (uint)file_size );
					if ( call == SteamAPICall_t.Invalid )
					{
						success = false;
					}
					else
					{
		#pragma warning disable 618
						m_read_cr.Set( call );
		#pragma warning restore 618

						m_reading = true;
						m_read_bytes = null;
						m_read_success = false;

						float t0 = UnityEngine.Time.realtimeSinceStartup;

						while ( m_reading )
						{
							if ( UnityEngine.Time.realtimeSinceStartup - t0 > TIMEOUT )
							{
								success = false;
								break;
							}

							yield return null;
						}
					}

					if ( success )
					{
						if ( !m_read_success || m_read_bytes == null )
						{
							success = false;
						}
						else
						{
							bytes = m_read_bytes;
							m_read_bytes = null;
						}
					}

					if ( success && bytes != null )
					{
						// On cloud success this string is the coroutine's result, and success
						// stays true, so the local fallback below is skipped.
						yield return PC.MemcardXORHelper.ConvertBytesToString( bytes );
					}
				}
			}

			if ( !success )
			{
				// ProductiveCoroutine captures the string the local Load yields, and
				// NestedCoroutineIterator steps it one frame at a time.
				var pc = new ProductiveCoroutine<string>( m_pc.Load( save_id ) );

				var nci = new NestedCoroutineIterator( pc );

				while ( nci.Update() )
				{
					yield return null;
				}

				// If the local load produced no value, the coroutine ends without yielding a
				// result.
				if ( pc.HasValue() )
				{
					yield return pc.Value();
				}

				yield break;
			}
		}
	}
}
