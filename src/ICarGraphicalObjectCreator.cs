/*
 * Builds the graphics for a car by index: its shell as a GameObject, and each wheel by wheel index
 * as an IGfxWheel.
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

public interface ICarGraphicalObjectCreator
{
	GameObject MakeCarShell(int car_idx);
	IGfxWheel MakeCarWheel(int car_idx, int wheel_idx);
}
