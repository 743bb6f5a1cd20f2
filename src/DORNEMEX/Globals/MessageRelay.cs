using System;
using DORNEMEX.Types;
using DORNEMEX.Debug;
using UnityEngine;

namespace DORNEMEX.Globals
{
	/// <summary>
	/// Persistent singleton that re-raises Unity's per-frame and lifecycle messages as events, so
	/// subscribers need not be MonoBehaviours.
	/// </summary>
	public class MessageRelay : MonoPersistentSingleton<MessageRelay>
	{
		public event Action e_OnTrueApplicationQuit;
		public event Action e_OnDestroy;
		public event Action e_OnApplicationQuit;
		public event Action e_OnCleanExit;
		public event Action e_OnSuspend;
		public event Action e_OnUpdate;
		public event Action e_OnFixedUpdate;
		public event Action e_OnLateUpdate;
		public event Action<bool> e_OnApplicationFocus;

		/// <summary>
		/// Handlers run only once AppManager reports it is inited. An event with no subscribers is
		/// null and is skipped.
		/// </summary>
		private static void raise_event<T>(Action<T> a, T p) 
		{
			// In debug mode, sometimes exiting the application causes Unity to send
			// us callbacks AFTER the app has been dismantled.  Catching those here.
			if (!AppManager.IsInited())
			{
				return;
			}

			if (a != null)
			{
				a(p);
			}
		}

		private static void raise_event(Action a) 
		{
			// In debug mode, sometimes exiting the application causes Unity to send
			// us callbacks AFTER the app has been dismantled.  Catching those here.
			if (!AppManager.IsInited())
			{
				return;
			}
			
			if (a != null)
			{
				a();
			}
		}

		protected override void OnDestroy()
		{
			// Order matters: e_OnDestroy runs before e_OnTrueApplicationQuit, and both run before
			// the log is ended, so handlers can still log.
			raise_event(Instance.e_OnDestroy);
			raise_event(Instance.e_OnTrueApplicationQuit);
			Log.Instance.LogEnd();
			base.OnDestroy();
		}

		// Called when we quit.  The editor application stays alive if we press stop, so it means
		// the next game run will stay in this same state.
		public void OnApplicationQuit() 
		{
			raise_event(Instance.e_OnApplicationQuit);
		}

		public void Update() 
		{
			raise_event(Instance.e_OnUpdate);
		}

		public void FixedUpdate()
		{
			raise_event(Instance.e_OnFixedUpdate);
		}

		public void LateUpdate()
		{
			raise_event(Instance.e_OnLateUpdate);
		}

		/// <summary>
		/// Static, so a clean exit can be raised without a reference to the relay; it goes through
		/// Instance.
		/// </summary>
		public static void OnCleanExit() 
		{ 
			raise_event(Instance.e_OnCleanExit); 
		}

		public void OnSuspend() 
		{ 
			raise_event(e_OnSuspend); 
		}

		public void OnApplicationFocus(bool has_focus)
		{
			raise_event(e_OnApplicationFocus, has_focus);
		}
	};
}
