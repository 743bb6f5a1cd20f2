/*
 * Holds each Animator found under a track root at construction, disables them while the game is
 * paused, and steps them by the shuttle amount when the replay is shuttled.
 */
using UnityEngine;

namespace DORNEMEX
{

public class TrackAnimationController : IPauseListener
{
	public TrackAnimationController(Transform root)
	{
		m_animators = root.GetComponentsInChildren<Animator>();
		DORNEMEXPauseController.GetGlobal().Register(this);
		DORNEMEXReplayController.GetGlobal().ShuttleListener += shuttle_listener;
	}

	void IPauseListener.NotifyPauseStatus(bool paused)
	{
		for (int i = 0; i < m_animators.Length; i++) {
			m_animators[i].enabled = !paused;
		}
	}

	private void shuttle_listener(float amount)
	{
		for (int i = 0; i < m_animators.Length; i++) {
			m_animators[i].Update(amount);
		}
	}

	private Animator[] m_animators;
}

}
