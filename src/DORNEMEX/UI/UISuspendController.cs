/*
 * Applies the inspector-set paused flag to UISuspender once, at Start.
 */
using UnityEngine;

namespace DORNEMEX.UI
{
	public class UISuspendController : MonoBehaviour
	{
        [SerializeField]
        private bool m_setPaused;

        private void Start()
        {
            UISuspender.SetPaused(m_setPaused);
        }
    }
}
