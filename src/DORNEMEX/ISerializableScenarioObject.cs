/*
 * Round-trips a scenario object's state as an untyped object. Get reads the state, and Set applies
 * one and returns a bool.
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
	public interface ISerializableScenarioObject
	{
		object Get();

		bool Set(object o);
	}
}
