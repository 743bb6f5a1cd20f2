using UnityEngine;
using System.Collections;

namespace DORNEMEX.UI
{

/// <summary>
/// Drives an Animator with a trigger and waits until layer 0 reaches the target state.
/// </summary>
public class AnimationTransition : ATransition
{
	public Animator m_anime;
	private TransitionInfo m_trans_on;
	private TransitionInfo m_trans_off;

	private struct TransitionInfo
	{
		public int target_state_id;
		public int trigger_id;
		public TransitionInfo(string target_state, string trigger)
		{
			// Hashes are built in Start. A transition asked for before Start would use zero ids.
			target_state_id = Animator.StringToHash(target_state);
			trigger_id = Animator.StringToHash(trigger);
		}
	}
	
	protected override void Start()
	{
		// The controller must have states named Idle and End with these triggers. Otherwise the
		// wait in do_transition never ends.
		m_trans_on = new TransitionInfo("Idle", "transitionOn");
		m_trans_off = new TransitionInfo("End", "transitionOff");
		
		base.Start();
	}

	private IEnumerator do_transition(TransitionInfo ti)
	{
		m_anime.SetTrigger(ti.trigger_id);

		// wait a frame for transition
		yield return null;
		
		// With no layers, the transition ends after the single frame wait.
		if (m_anime.layerCount > 0)
		{
			// transition will not take place until current animation has held for a frame, so we need a guard here to wait for the transition to start
			while (m_anime.GetCurrentAnimatorStateInfo(0).shortNameHash != ti.target_state_id)
			{
				yield return null;
			}
		}
	}
	
	protected override IEnumerator KickoffTransitionOn()
	{
		yield return StartCoroutine(do_transition(m_trans_on));
	}

	protected override IEnumerator KickoffTransitionOff()
	{
		yield return StartCoroutine(do_transition(m_trans_off));
	}
}

}
