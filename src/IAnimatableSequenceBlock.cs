/*
 * One block of an animated sequence. Init prepares it, Animate runs it as an IEnumerator, and
 * SkipToEnd finishes it at once.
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

public interface IAnimatableSequenceBlock
{
	void Init();

	IEnumerator Animate();

	void SkipToEnd();
}
