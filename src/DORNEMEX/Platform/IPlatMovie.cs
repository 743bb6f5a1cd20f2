using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using System;
using System.IO;
using DORNEMEX.Platform.Null;
using DORNEMEX.Types;
using DORNEMEX.Utility;

namespace DORNEMEX.Platform
{
	/// <summary>
	/// One "VideoMaster" object hosts the VideoPlayer of every renderer this player creates.
	/// </summary>
	public class UnityPlatformMoviePlayer : IPlatMoviePlayer
	{
		private GameObject m_video_obj;

		private class MovieRenderer : IPlatMovieRenderer
		{
			private VideoPlayer m_vid;
			private String m_temp_file;
			private PlatMoviePlaybackFlags m_flags;

			private static bool should_wait_for_supposedly_valid_frame() 
			{
#pragma warning disable 162
				return false;
#pragma warning restore 162
			}

			private string make_file_name( string video_name )
			{
				var file_name = UnityPlatformMoviePlayer.make_original_file_name( video_name );

				if ( Application.isEditor )
				{
					//-- we add .binary because otherwise Unity looks at the header of the video and wont preview it properly
					//-- we copy the file to an intermetiary temp file because otherwise the editor will keep a lock on the file
					//-- and write can obviously no longer happen which prevents interactively re-processing new video assets

					var video_file_name = Path.GetFileName( file_name );
					var locator = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator( LocalStorageType.TEMP );
					m_temp_file = Path.Combine( locator.GetSubdir( "movies" ), video_file_name );
					var binary_file = string.Format( "{0}.binary", file_name );
					// Without a .binary file the original path is used as is. An existing temp
					// copy is reused rather than copied again.
					if ( File.Exists( binary_file ) )
					{
						if ( !File.Exists( m_temp_file ) )
						{
							File.Copy( binary_file, m_temp_file, true );
							var attr = File.GetAttributes( m_temp_file );
							// Clearing read-only lets Destroy delete the copy later.
							attr = attr & ~FileAttributes.ReadOnly;
							File.SetAttributes( m_temp_file, attr );
						}
						file_name = m_temp_file;
					}
				}
				
				return file_name;
			}

			private static bool has_flag( PlatMoviePlaybackFlags flags, PlatMoviePlaybackFlags f )
			{
				// True only when every bit of f is set in flags.
				return ( flags & f ) == f;
			}

			private void init_vid( VideoPlayer vid, string video_name, RenderTexture target, PlatMoviePlaybackFlags flags )
			{
				vid.playOnAwake = false;

				// using_unity_audio always returns false, so the video's own audio is always muted
				// here.
				if ( !UnityPlatformMoviePlayer.using_unity_audio() )
				{
					vid.audioOutputMode = VideoAudioOutputMode.None;
				}

				if ( target != null )
				{
					vid.renderMode = UnityEngine.Video.VideoRenderMode.RenderTexture;
					vid.targetTexture = target;
				}
				else
				{
					// With no target texture, frames are read through GetInternalTexture instead.
					vid.renderMode = UnityEngine.Video.VideoRenderMode.APIOnly;
				}

				if ( has_flag( flags, PlatMoviePlaybackFlags.HAS_EXTERNAL_AUDIO ) )
				{
					// External time lets SyncTime drive playback from the audio clock through
					// externalReferenceTime.
					vid.timeReference = VideoTimeReference.ExternalTime;
				}
				else
				{
					vid.timeReference = VideoTimeReference.Freerun;
				}

				vid.source = VideoSource.Url;

				vid.isLooping = has_flag( flags, PlatMoviePlaybackFlags.LOOP );
				vid.url = make_file_name( video_name );
			}

			public MovieRenderer( GameObject master, string video_name, RenderTexture target, PlatMoviePlaybackFlags flags, VideoPlayer.ErrorEventHandler error_handler )
			{
				m_vid = master.AddComponent<VideoPlayer>();
				m_flags = flags;

				if ( error_handler != null )
				{
					m_vid.errorReceived += error_handler;
				}

				init_vid( m_vid, video_name, target, m_flags );
			}

			public void Destroy()
			{
				if ( m_vid != null )
				{
					m_vid.Stop();
					// Immediate destroy removes the component from the shared object at once, not
					// at the end of the frame.
					UnityEngine.Object.DestroyImmediate( m_vid );
					m_vid = null;
				}

				if ( m_temp_file != null )
				{
					File.Delete( m_temp_file );
					m_temp_file = null;
				}
			}

			private static IEnumerator wait_for( Func<bool> prop, int max_iterations, string what )
			{
				while ( !prop() )
				{
					yield return null;
					// Gives up after max_iterations frames without any error, so playback carries
					// on even if the condition never held; 1000 frames is about 17 s at 60 fps.
					if ( --max_iterations <= 0 )
					{
						break;
					}
				}
			}

			IEnumerator IPlatMovieRenderer.InitiatePlayback()
			{
				if ( Application.isEditor )
				{
					//-- in the editor, the 'Prepare', immediately following playback can produce errors,
					//-- and it seems to be a result of the temp file not being fully realized.
					//-- inserting some delay between the handle opening and preparing addresses this.
					for ( int i = 0; i < 50; i++ )
					{
						yield return null;
					}
				}

				if ( m_vid != null )
				{
					m_vid.Prepare();
					yield return wait_for(() => { return m_vid.isPrepared; }, 1000, "isPrepared");

					if ( !has_flag( m_flags, PlatMoviePlaybackFlags.HAS_EXTERNAL_AUDIO ) && m_vid.canSetSkipOnDrop )
					{
						//-- if we're holding another audio player in sync with this video, then we don't
						//-- want video frames skipped. if we're in playback without an external audio-player
						//-- then lazy-skip is welcomed.
						m_vid.skipOnDrop = true;
					}

					m_vid.Play();
					yield return wait_for(() => { return m_vid.isPlaying; }, 1000, "isPlaying");

					if ( should_wait_for_supposedly_valid_frame() )
					{
						yield return wait_for(() => { return m_vid.frame >= 0; }, 1000, "frame>=0");
					}
				}
			}

			void IPlatMovieRenderer.Stop()
			{
				if ( m_vid != null )
				{
					m_vid.Stop();
				}
			}

			void IPlatMovieRenderer.Pause()
			{
				if ( m_vid != null )
				{
					m_vid.Pause();
				}
			}

			void IPlatMovieRenderer.Unpause()
			{
				if ( m_vid != null )
				{
					m_vid.Play();
				}
			}

			bool IPlatMovieRenderer.IsPlaying()
			{
				if ( m_vid == null )
				{
					return false;
				}

				if ( !m_vid.isPlaying )
				{
					return false;
				}

				// A looping movie counts as playing for as long as the player runs.
				if ( has_flag( m_flags, PlatMoviePlaybackFlags.LOOP ) )
				{
					return true;
				}

				var is_before_start = m_vid.frame < 0;
				if ( should_wait_for_supposedly_valid_frame() )
				{
					return !is_before_start && (ulong)m_vid.frame < m_vid.frameCount;
				}
				else
				{
					// A frame below zero means nothing is shown yet; it counts as playing so a
					// movie that has just started is not taken as finished.
					return is_before_start || (ulong)m_vid.frame < m_vid.frameCount;
				}
			}

			void IPlatMovieRenderer.SyncTime( double time )
			{
				if ( m_vid != null )
				{
					m_vid.externalReferenceTime = time;
				}
			}

			Texture IPlatMovieRenderer.GetInternalTexture()
			{
				if ( m_vid != null )
				{
					return m_vid.texture;
				}

				return null;
			}
		}

		/* Unity seems to throw errors out of thin air like so:
		 * Video player XXXX: VIDEO ERROR (0x7): no source is assigned for the video player (provider is null)
		 * Video player XXXX: VIDEO ERROR (0x5): video has not successfully finished decoding
		 * 
		 * as far as I can tell, these errors are all benign, but it also seems we can suppress them in this way
		 */
		static void error_handler( VideoPlayer vid, string message )
		{
		}

		static bool using_unity_audio()
		{
#pragma warning disable 162
			return false;
#pragma warning restore 162
		}

		static string sanitize_file_name_for_unity( string s )
		{
			return s.Replace( '\\', '/' ); //-- if you provide file:// to the URL Provider and filename contains back-slashes
			//-- it's alright for that string to get converted to a file:\ that we don't stumble
			//-- over hidden characters later. this has produced exceptions in the past!
		}

		static string make_original_file_name( string video_name )
		{
			// Gives <common streaming assets>/Movies/<name>.mp4, with forward slashes after
			// sanitizing.
			string file_name = string.Format( "{0}{1}", video_name, ".mp4" );

			var path = PlatformStreamingAssetsHelper.GetPath( PlatformStreamingAssetsHelper.Location.Common );

			file_name = StringUtil.CombineAllPaths( path, "Movies", file_name );

			//-- shim stuff that we wish was unused
			file_name = sanitize_file_name_for_unity( file_name );

			return file_name;
		}

		static bool should_attach_resource_monitor() 
		{
#pragma warning disable 162
			return false;
#pragma warning restore 162
		}

		static bool does_movie_exist( string name )
		{
			var file_name = make_original_file_name( name );

			//-- we may not have unpacked the original video asset if we're testing in the Editor,
			//-- so we look for an alternative
			if ( Application.isEditor )
			{
				file_name = string.Format( "{0}.binary", file_name );
			}

			return File.Exists( file_name );
		}

		public UnityPlatformMoviePlayer()
		{
			// Always null in a fresh instance, so each player gets its own master object.
			if ( m_video_obj == null )
			{
				m_video_obj = new GameObject( "VideoMaster" );
				if ( should_attach_resource_monitor() )
				{
					//-- don't actually need this, but do want to watch things
					m_video_obj.AddComponent<UnityPlatformMovieResourceMonitor>();
				}
				MonoPersister.MakePersistent( m_video_obj );
			}
		}

		IPlatMovieRenderer IPlatMoviePlayer.CreateMovieRenderer( string movie_name, RenderTexture target, PlatMoviePlaybackFlags flags )
		{
			if ( !does_movie_exist( movie_name ) )
			{
				// A missing file gives a null renderer, so callers never receive null.
				return new NullMovieRenderer();
			}

			return new MovieRenderer( m_video_obj, movie_name, target, flags, error_handler );
		}

		void IPlatMoviePlayer.DestroyMovieRenderer( IPlatMovieRenderer mr )
		{
			// Only renderers made here are torn down; a NullMovieRenderer or null is ignored.
			var vs = mr as MovieRenderer;
			if ( vs != null )
			{
				vs.Destroy();
			}
		}

		bool IPlatMoviePlayer.DoesMovieExist( string name )
		{
			return does_movie_exist( name );
		}
	}

	public class UnityPlatformMovieResourceMonitor : MonoBehaviour
	{
		void OnDestroy()
		{
			if ( Policy.IsInternalQABuild() )
			{
				var vid_players = GetComponents<VideoPlayer>();
				if ( vid_players != null && vid_players.Length > 0 )
				{
					var sb = new System.Text.StringBuilder();

					for ( int i = 0; i < vid_players.Length; i++ )
					{
						sb.AppendFormat( "\n{0},", vid_players[i].url );
					}
				}
			}
		}
	}
}
