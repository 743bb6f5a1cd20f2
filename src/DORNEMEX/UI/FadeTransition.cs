/*
 * Fades a CanvasGroup in and out by changing its alpha each frame. It uses the assigned override
 * group if one is set, otherwise the group on this object, and alpha starts at zero.
 */
using UnityEngine;
using System.Collections;

namespace DORNEMEX.UI
{
    public class FadeTransition : ATransition
    {
        /// <summary>
        /// Alpha changes by this much per second, so a full fade from 0 to 1 takes about 0.1 s, or
        /// about six frames at 60 fps.
        /// </summary>
        private float fadeFactor = 10;
        [SerializeField] CanvasGroup overrideCanvasGroup;

        private CanvasGroup myCanvasGroup;

        protected override void Start()
        {
            base.Start();
            myCanvasGroup = GetComponent<CanvasGroup>();
            if(null != overrideCanvasGroup)
            {
                myCanvasGroup = overrideCanvasGroup;
            }
            myCanvasGroup.alpha = 0.0f;
        }

        protected override IEnumerator KickoffTransitionOn()
        {
            while (myCanvasGroup.alpha < 1.0f)
            {
                myCanvasGroup.alpha += Time.deltaTime * fadeFactor;
                // Clamp so the loop ends with alpha exactly 1.
                if (myCanvasGroup.alpha > 1.0f) myCanvasGroup.alpha = 1.0f;
                yield return null;
            }
        }

        protected override IEnumerator KickoffTransitionOff()
        {
            while (myCanvasGroup.alpha > 0.0f)
            {
                myCanvasGroup.alpha -= Time.deltaTime * fadeFactor;
                yield return null;
            }
        }
    }
}
