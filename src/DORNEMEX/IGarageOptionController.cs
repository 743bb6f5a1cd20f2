/*
 * Extends the pitting option controller with highlighting and a float value readout. Garage
 * options therefore follow the same select, deselect and Left/Right stepping contract.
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
		namespace Garage
		{
			public interface IGarageOptionController : IPittingOptionController
			{
				void SetHighlighted();

				float GetValue();
			}
		}
	}
}
