/*
 * Transition that finishes at once in both directions, with no visual effect.
 */
using UnityEngine;
using System.Collections;

namespace DORNEMEX.UI
{
public class NullTransition : ATransition
{
	protected override IEnumerator KickoffTransitionOn()
	{
		yield break;
	}

	protected override IEnumerator KickoffTransitionOff()
	{
		yield break;
	}
}
}
