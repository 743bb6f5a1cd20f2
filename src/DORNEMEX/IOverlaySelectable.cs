/*
 * Gives an overlay UI element three states, unselectable, selectable and selected, each set by its
 * own call without arguments.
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
	namespace UI
	{
		public interface IOverlaySelectable
		{
			void SetUnselectable();

			void SetSelectable();

			void SetSelected();
		}
	}
}
