/*
 * An animation that runs as an IEnumerator, reports completion through IsDone, and can jump
 * straight to its final state with SkipToEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using WebAPI;
using PhysType;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IAnimatable
{
	IEnumerator Animate();

	bool IsDone();

	void SkipToEnd();
}
