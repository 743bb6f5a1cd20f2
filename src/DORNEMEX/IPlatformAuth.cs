/*
 * Handles platform authentication. It builds a user-create request as an enumerator of IWWWResult,
 * hands out the online and round hooks, reports chat support and the chat user id, and must be
 * disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
	public interface IPlatformAuth
	{
		IEnumerator<IWWWResult> MakeUserCreateRequest();

		void Dispose();

		IPlatformOnlineHook OnlineHook();

		IPlatformRoundHook RoundHook();

		int GetChatUserID();

		bool IsChatSupported();
	}
}
