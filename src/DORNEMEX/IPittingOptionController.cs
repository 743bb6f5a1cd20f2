/*
 * Contract for a pit option control: reset it to its default, select or deselect it, and step its
 * value with Left and Right.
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
	public interface IPittingOptionController
	{
		void SetDefaultValue();

		void SetSelected();

		void SetDeselected();

		void Left();

		void Right();
	}
}
