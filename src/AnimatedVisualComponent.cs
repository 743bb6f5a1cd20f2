using System.Collections;

using UnityEngine;

public class AnimatedVisualComponent : VisualComponent
{
	Animator m_anim;
	int m_open_id;

	private void Start()
	{
		m_anim = GetComponent<Animator>();
		// Hashed once here. It must match the animator's "IsOpen" bool parameter.
		m_open_id = Animator.StringToHash("IsOpen");
	}

	public override IEnumerator StartTransition(Overlay.Vis v, Overlay.TransitionType tt)
	{
		bool should_open = (v == Overlay.Vis.On);
		bool instant = (tt == Overlay.TransitionType.Instant);

		if(m_anim != null)
			m_anim.SetBool(m_open_id, should_open);

		if(instant)
        {
			// An instant transition jumps straight to the Open or Closed state and toggles the
			// object without waiting.
			if(m_anim != null)
				m_anim.Play(should_open ? "Open" : "Closed");

			gameObject.SetActive(should_open);
		}
        else
        {
            if(should_open)
            {
                // activating, not deactivating.  need to do that *before* we wait anything.
                gameObject.SetActive(true);
            }

			if (m_anim != null)
			{
				// Waits frame by frame while layer 0 is mid-transition.
				yield return null;
				while(m_anim.IsInTransition(0))
					yield return this;
			}

            if(!should_open)
            {
                // deactivating, not activating.  need to wait for the process to complete *before* deactivating
                gameObject.SetActive(false);
            }
		}
	}
}
