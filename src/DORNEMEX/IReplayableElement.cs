/*
 * An element that takes part in replays. It is updated with a tick number, separately for
 * recording and for playback.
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

namespace DORNEMEX
{
	public interface IReplayableElement
	{
		void UpdateRecording(int tick);

		void UpdatePlayback(int tick);
	}
}
