/*
 * Displays a league's team-rating card and animates newly earned stars onto it. Immediate messages
 * set the series title, replace the card's star summary and toggle the accept prompt. PresentStar
 * and AnimateAddStar are coroutines that the caller can wait on. A single star object is reused
 * for every award: it plays a presentation animation, then flies and shrinks to the card slot
 * named by StarAnimationInfo. It is then faded out and moved back to its starting position and
 * scale, ready for the next award.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.CareerCompany_TeamRatingAward
{
	/// <summary>
	/// Target slot on the card: the star index and whether it belongs to the DLC row.
	/// </summary>
	public struct StarAnimationInfo
	{
		public int star;
		public bool isDLC;

		public StarAnimationInfo(int _star, bool _is_dlc)
		{
			star = _star;
			isDLC = _is_dlc;
		}
	}

	public class CareerCompany_TeamRatingAward : AMachScreen
	{
		[SerializeField] private TeamRatingCard m_star_display;

		[SerializeField] private TextMeshProUGUI m_series_name;

		[SerializeField] private GameObject m_star;

		[SerializeField] private Animator m_star_anim;

		[SerializeField] private ButtonPrompt m_accept_button;

		private const bool NO_LOOP = false;
		private const bool NO_SKIP = false;

		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterImmediateAction<string>("SetSeriesName", set_series_name);
			m_msg_handler_registry.RegisterImmediateAction<StarSummaryDisplay>("SetStarSummary", set_star_summary);

			m_msg_handler_registry.RegisterAction("PresentStar", present_star);

			m_msg_handler_registry.RegisterAction<StarAnimationInfo>("AnimateAddStar", animate_add_star);

			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowAcceptButton", show_accept_button);
		}

		private void set_series_name(string name)
		{
			m_series_name.text = name;
		}

		private void set_star_summary(StarSummaryDisplay ssd)
		{
			m_star_display.SetData(make_data_element(ssd));
		}

		private TeamRatingCardDataElement make_data_element(StarSummaryDisplay summary)
		{
			ILeagueInfo info = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(summary.leagueId);

			TeamRatingCardDataElement dataElement =
				new TeamRatingCardDataElement(info.shortName, info.logo, summary);

			dataElement.SetPayload<LeagueId>(summary.leagueId);

			return dataElement;
		}

		private void show_accept_button(bool show)
		{
			m_accept_button.ShowImageAndText(show);
		}

		/// <summary>
		/// Without an animator it only waits one frame, so a caller awaiting the action still
		/// resumes.
		/// </summary>
		private IEnumerator present_star()
		{
			if(m_star_anim != null)
			{
				DORNEMEXAudio.PlayUISound(UISound.Tadah);

				DORNEMEXAnimator anim =new DORNEMEXAnimator(m_star_anim, "VisualOnPresent", NO_LOOP);

				yield return m_anim_system.PlayTransition(anim, NO_SKIP);
			}
			else
			{
				yield return null;
			}
		}

		private IEnumerator animate_add_star(StarAnimationInfo info)
		{
			// The start is where the reusable star rests; the end is the card's slot for this star
			// index and row.
			Vector3 _start = m_star.transform.position;
			Vector3 _end = m_star_display.GetStarTransform(info.star, info.isDLC).position;

			float _start_scale = 1f;
			float _end_scale = 0.390625f;

			DORNEMEXAudio.PlayUISound(UISound.PresentLong);

			float time_counter = 0f;
			float start_time = Time.time;

			float animation_length = 0.25f;

			// The loop runs for about 0.25 seconds of scaled game time, in steps of roughly 0.015
			// seconds. The last step may overshoot, but Mathf.SmoothStep clamps its input to 0..1,
			// so the star still lands exactly on the slot at full shrink.
			while(time_counter < animation_length)
			{
				yield return new WaitForSeconds(0.015f);

				// Elapsed time is measured from the start of the flight, whatever the frame rate.
				time_counter = Time.time - start_time;

				float original_t = DORNEMEXMath.Map(0f, animation_length, 0f, 1f, time_counter);

				// SmoothStep is applied twice to sharpen the ease. At a quarter of the time, the
				// first pass gives 0.156 and the second about 0.066, so the star has covered about
				// 6.6% of the distance; at half time, both passes give 0.5.
				float t = Mathf.SmoothStep(0f, 1f, Mathf.SmoothStep(0f, 1f, original_t));

				m_star.transform.position = Vector3.Lerp(_start, _end, t);
				m_star.transform.localScale = Mathf.Lerp(_start_scale, _end_scale, t) * Vector3.one;
			}

			DORNEMEXAudio.PlayUISound(UISound.Select);

			DORNEMEXAnimator anim = new DORNEMEXAnimator(m_star_anim, "ZeroAlpha", NO_LOOP);

			m_anim_system.PlayDecoration(anim);

			// The star is put back at its start after the fade begins, so the next award starts
			// from the same place and size.
			m_star.transform.position = _start;
			m_star.transform.localScale = _start_scale * Vector3.one;
		}
	}
}
