/*
 * Generic blend contract: combines the implementer with another T using the interp_t factor and
 * returns a T.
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
	internal interface IMGIInterpolatable<T>
	{
		T Interpolate(T b, float interp_t);
	}
}
