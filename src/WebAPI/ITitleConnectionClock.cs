/*
 * Millisecond clock for the title connection. It reports elapsed milliseconds as a uint and can be
 * reset.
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
		namespace Time
		{
			public interface ITitleConnectionClock
			{
				uint ElapsedMilliseconds();

				void Reset();
			}
		}
	}
}
