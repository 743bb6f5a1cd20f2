/*
 * Lets the platform layer learn when a round starts and when it ends, through two notifications
 * without arguments.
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
	public interface IPlatformRoundHook
	{
		void NotifyRoundStart();

		void NotifyRoundEnd();
	}
}
