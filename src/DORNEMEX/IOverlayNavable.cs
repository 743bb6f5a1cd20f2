/*
 * Four-direction navigation for overlays. Each call moves one way and takes no argument.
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
	public interface IOverlayNavable
	{
		void Left();

		void Right();

		void Up();

		void Down();
	}
}
