/*
 * Lists the three DLCType categories, CHALLENGES, SPOTTERS and UNLOCK, as plain enum values 0, 1
 * and 2.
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

public enum DLCType
{
	CHALLENGES,
	SPOTTERS,
	UNLOCK
}
