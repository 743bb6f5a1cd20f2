/*
 * A title's network connection. It is stepped from both FixedUpdate and Update, each returning an
 * IWWWError, exposes its synchronizer, and must be disposed.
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
		public interface ITitleConnection
		{
			IWWWError FixedUpdate();

			IWWWError Update();

			ISynchronizer Synchronizer();

			void Dispose();
		}
	}
}
