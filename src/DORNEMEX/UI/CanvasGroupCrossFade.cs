/*
 * Fades between two canvas groups over a fixed 0.1 second window, advanced each frame by Update.
 * SetCanvasGroup either restarts the timer for an animated fade or moves it to the end and snaps
 * the alphas; the serialized style picks one of three alpha curves.
 */
using DORNEMEX.Utility;
using UnityEngine;

namespace DORNEMEX.UI
{
	public class CanvasGroupCrossFade : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup m_canvas_group_old;
		[SerializeField]
		private CanvasGroup m_canvas_group_new;

		private enum StyleOfTransition
		{
			SIMULTANEOUS_CROSSFADE,
			FADEOUT_THEN_FADEIN,
			FADE_IN_NEW,
		}
		[SerializeField]
		private StyleOfTransition m_style_of_transition;

		/// <summary>
		/// Elapsed fade time in seconds; the fade runs only while it is below VIEW_CHANGE. It
		/// starts at 0, so a fade also plays from the first frame.
		/// </summary>
		private float m_view_image_t;
		private const float VIEW_CHANGE = 0.1f;

		#region External API
		public void SetCanvasGroup(bool animate)
		{
			if (animate)
			{
				m_view_image_t = 0;
				m_canvas_group_old.alpha = 1.0f;
				m_canvas_group_new.alpha = 0;
			}
			else
			{
				m_view_image_t = VIEW_CHANGE;
				m_canvas_group_old.alpha = 0;
				m_canvas_group_new.alpha = 1;
			}
		}
		#endregion

		#region Message Handlers
		private void Update()
		{
			// Update CrossFadeCanvasGroups
			if (m_view_image_t < VIEW_CHANGE)
			{
				// Clamping makes the last frame compute alphas at exactly 0.1, leaving both groups
				// at their final values before the check stops further updates.
				m_view_image_t += Time.deltaTime;
				if (m_view_image_t > VIEW_CHANGE)
				{
						m_view_image_t = VIEW_CHANGE;
				}

				// Simultaneous CrossFade old to new
				if (m_style_of_transition == StyleOfTransition.SIMULTANEOUS_CROSSFADE)
				{
					// Example: at 0.05 s the new group is 0.5 and the old 0.5.
					m_canvas_group_new.alpha = m_view_image_t / VIEW_CHANGE;
					m_canvas_group_old.alpha = 1.0f - m_canvas_group_new.alpha;
				}
					// Crossfade old to none and then none to new
				else if (m_style_of_transition == StyleOfTransition.FADEOUT_THEN_FADEIN)
				{
					// Each half lasts 0.05 s: at 0.025 s the old group is 0.5, at 0.075 s the new
					// group is 0.5, reaching 1 at 0.1 s.
					float t = 0.05f;

					if (m_view_image_t < t)
					{
						m_canvas_group_old.alpha = 1 - m_view_image_t / t;
						m_canvas_group_new.alpha = 0;
					}
					else
					{
						m_canvas_group_old.alpha = 0;
						m_canvas_group_new.alpha = (m_view_image_t - t) / t;
					}
				}
				else if (m_style_of_transition == StyleOfTransition.FADE_IN_NEW)
				{
					m_canvas_group_new.alpha = m_view_image_t / VIEW_CHANGE;
					m_canvas_group_old.alpha = 1;
				}
			}
		}
		#endregion
	}
}
