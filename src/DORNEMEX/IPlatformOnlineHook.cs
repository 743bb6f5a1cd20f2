/*
 * Platform step for going online. BecomeOnline yields IWWWResult values as it runs, NotifyOnline
 * signals being online, and InhibitOnlineNotification suppresses that signal.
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
	public interface IPlatformOnlineHook
	{
		IEnumerator<IWWWResult> BecomeOnline();

		void NotifyOnline();

		void InhibitOnlineNotification();
	}
}
