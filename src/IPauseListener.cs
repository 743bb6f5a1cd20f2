/*
 * Receives the pause state as a bool through a single notification method.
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

public interface IPauseListener
{
	void NotifyPauseStatus(bool is_paused);
}
