/*
 * Loads the track's render data through the platform renderer over several frames and holds back
 * race messages until loading finishes. It registers itself as a relay restrictor on wake and
 * reports messages as allowed only after FinalizeLoader returns. It releases the loaded resources
 * on destroy.
 */
using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DORNEMEX
{
	/// <summary>
	/// A monosingleton to manage the loading &amp; unloading of a race track.
	/// </summary>
	public class NativeTrackLoader : MonoSingleton<NativeTrackLoader>, IMGIRaceMessageRelayRestrictor
	{
		private bool m_messages_allowed;

		protected override void Awake ()
		{
			base.Awake ();
			DORNEMEXRaceMessageRelayer.TryAddRestrictor (this);
		}

		private IEnumerator Start ()
		{
			while (!AppManager.IsInited ())
			{
				yield return null;
			}

			// load the appropriate track
			string load_path;
			if (AppManager.AppRunModeIsGameProject ()) {
				var opt = DORNEMEXOptionsHub.GetGlobal ();
				var event_info = opt.GetEventInfo ();

				string dir = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.PlatformSpecific), "AssetBundles\\Tracks");
				// Lowercases the bundle name and swaps its extension: for example, Track.SAB
				// becomes track_bundle.binary.
				string asset = event_info.track.dayAssets.assetBundle.ToLower().Replace(".sab", "_bundle.binary");
				load_path = Path.Combine( dir, asset );
			} else {
				load_path = @"C:\temp\renderbuilder_output.binary";
			}

			IPlatformRenderer renderer = DORNEMEXRenderPipeline.GetRenderer ();
			System.IntPtr loader = renderer.CreateLoader (load_path);

			// StepLoader is called once per frame until it returns false.
			while ( renderer.StepLoader(loader) )
			{
				yield return null;
			}

			m_resources = renderer.FinalizeLoader (loader);

            m_messages_allowed = true;
        }

		protected override void OnDestroy ()
		{
			// m_resources is still IntPtr.Zero if this object is destroyed before loading
			// finishes.
			DORNEMEXRenderPipeline.GetRenderer ().UnloadResources (m_resources);

			base.OnDestroy ();
		}

		bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed ()
		{
			return m_messages_allowed;
		}

		private System.IntPtr m_resources = System.IntPtr.Zero;
	}
}
