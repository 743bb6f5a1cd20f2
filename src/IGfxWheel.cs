/*
 * A rendered wheel driven by an LWheelPacket plus a filth amount, with separate switches for
 * transparency, visibility and being enabled.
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

public interface IGfxWheel
{
	void SetWheelPacket(LWheelPacket wp, float filth);

	void SetTransparent(bool b);

	void SetVis(bool b);

	void SetEnabled(bool b);
}
