/*
 * Handles packets in both directions. It reads an incoming FrameworkNetPacket and returns an
 * IWWWError, and fills an outgoing one and returns a bool.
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
		public interface IPacketHandler
		{
			IWWWError HandleIncomingPacket(FrameworkNetPacket pw);

			bool MakeOutgoingPacket(FrameworkNetPacket pw);
		}
	}
}
