/*
 * Base for UI transitions. TransitionOn and TransitionOff each start the subclass's kickoff
 * coroutine on this component and finish only when it does. Only one transition is allowed per
 * GameObject.
 */
using UnityEngine;
using System.Collections;

namespace DORNEMEX.UI
{
	[DisallowMultipleComponent]
	public abstract class ATransition : MonoBehaviour
	{
		protected virtual void Start() {}
		
		public virtual IEnumerator TransitionOn()
		{
			yield return StartCoroutine(KickoffTransitionOn());
		}

		public virtual IEnumerator TransitionOff()
		{
			yield return StartCoroutine(KickoffTransitionOff());
		}

		protected abstract IEnumerator KickoffTransitionOn ();
		protected abstract IEnumerator KickoffTransitionOff ();
	}
}
