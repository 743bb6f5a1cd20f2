/*
 * Synchronizes time with a server. It starts syncing, reports whether sync is done, converts
 * server milliseconds to local time, and gives the two-way latency and the clock.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using WebAPI;
using PhysType;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WebAPI
{
	namespace Net
	{
		public interface ISynchronizer
		{
			void StartSync();

			bool IsSynced();

			/// <summary>
			/// The converted time comes back through the out parameter, and the bool reports the
			/// outcome.
			/// </summary>
			bool ConvertServerToLocalMS(out uint local_ms, uint server_ms);

			int GetLat2Way();

			WebAPI.Net.Time.ITitleConnectionClock Clock();
		}
	}
}
