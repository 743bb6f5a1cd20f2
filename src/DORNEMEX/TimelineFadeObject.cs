/*
 * Fades the cut-scene overlay to black and back each time this helper is enabled, which
 * TimelineCameraProxy does through its fader activation track. GetWaitTime exposes the black hold
 * constant so the camera proxy can size its fader clips.
 */
using System.Collections;
using UnityEngine;
using DORNEMEX.Utility.Coroutines;
using Overlay;


namespace DORNEMEX
{
	public class TimelineFadeObject : MonoBehaviour
	{
		#region Constants
		private const float	WAIT_T = 0.66f;
		#endregion
		#region Public Class Methods
		public static float GetWaitTime()
		{
			return WAIT_T;
		}
		#endregion
		#region Private Class Methods
		private static IEnumerator wait_extra_black_time()
		{
			const float DOUBLE_COUNT = 2.0f;
			// Holds black for twice the wait constant, 1.32 s, counted down in frame time, so it
			// follows Time.timeScale.
			float t = DOUBLE_COUNT * WAIT_T;
			for(int i = 0; t > 0.0f; i++)
			{
				yield return null;
				t -= Time.deltaTime;
			}
		}
		#endregion
		#region Private Instance Methods
		private IEnumerator fade_out_in()
		{
			// Without an overlay there is nothing to fade, so the coroutine ends at once.
			CutSceneOverlay cs = CutSceneOverlay.TryGlobal();
			if(cs == null)
			{
				yield break;
			}

			float currentFadeDuration = VSFade.FadeDuration();
			// Shortens the fade by 0.113 s and clamps it at zero, so a 0.5 s fade becomes 0.387 s.
			currentFadeDuration = currentFadeDuration - 0.033f - 0.08f;
			if(currentFadeDuration < 0.0f)
			{
				currentFadeDuration = 0.0f;
			}
			yield return cs.FadeToBlack(currentFadeDuration);
			// there's just this bit of extra black time in there.
			yield return wait_extra_black_time();
			yield return cs.FadeFromBlack();
		}
		#endregion
		#region Unity Methods
		#endregion
		#region Public Methods
		public void Initialize()
		{
			// Called from @TimelineCameraProxy because it controls clean-up logic.
		}

		private void OnEnable() 
		{
			// Skipped when the intro is most likely in its final fade; otherwise the fade runs on
			// the DORNEMEXCoroutine runner.
			if (RaceIntroCutScene.Instance.IntroIsMostLikelyOnFinalFade())
				return;
			
			DORNEMEXCoroutine.StartCoroutine(fade_out_in());
		}
		#endregion
	}
}
