/*
 * Shows an end-of-race career payout screen as four rows: race purse, merchandise, team and
 * practice award, followed by a counted-up total. OnEnable gathers the four amounts from career
 * status and fills the rows, and it also resets the animation state. Update then runs a small
 * state machine on m_anim_count. It slides each row in after a delay, waits, and steps the
 * displayed total up to the sum before setting the completion flag. PleaseSkipAnimation collapses
 * the delays and the count-up so the sequence finishes within a few frames.
 */
using System.Collections.Generic;
using DORNEMEX.AudioSystem;
using DORNEMEX.Utility;
using DORNEMEX;
using DORNEMEX.GameState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Overlay;

public class VSCareerPayout : MonoBehaviour
{
	private class Row
	{
		public GameObject row;

		public Image logo;

		public TextMeshProUGUI payout;

		public Animator animator;
	}

	private class EventRow : Row
	{
		public TextMeshProUGUI place;
	}

	private class PracticeRow : Row
	{
		public TextMeshProUGUI practice_title;
	}

	private Row[] m_payout_rows;
	private TextMeshProUGUI m_payout_total_text;
	/// <summary>
	/// Phase counter: values below the payout count are rows still sliding in, a value equal to the
	/// count is the total count-up, and one past it means finished.
	/// </summary>
	private int m_anim_count;
	private bool m_slide_started;
	private bool m_animation_complete;
	private bool m_should_quickly_finish_animation;

	/// <summary>
	/// Row order here fixes row indices; Awake and OnEnable assume index 0 is the event row and
	/// index 3 is the practice row.
	/// </summary>
	private string[] row_names = new string[4] { "EventPurseRow", "MerchandisePayoutRow", "TeamPayoutRow", "PracticePayoutRow" };

	[SerializeField]
	private float m_post_slide_in_delay;

	[SerializeField]
	private float m_post_count_up_delay;

	[SerializeField]
	private float m_total_count_steps;

	private float m_time_passed;

	private List<TeamPayout> m_payout_infos = new List<TeamPayout>();

	private float m_display_total;

	private float m_payout_total;

	private const string ANIM_PRE_SLIDE_IN_STATE = "PayoutPreSlideIn";

	private const string ANIM_PRE_SLIDE_IN_TRIGGER = "PreSlideIn";

	private const string ANIM_SLIDE_IN_TRIGGER = "SlideIn";

	private const string ANIM_SKIP_BOOL = "PleaseSkipAnimations";

	private const string ANIM_IDLE_STATE = "Empty";

	private const string ANIM_END_STATE = "PayoutEndState";

	private const string PREV_TOTAL_TEXT = "Prev. Total: ";

	private void init_vals()
	{
		m_anim_count = 0;
		m_time_passed = 0f;
		m_slide_started = false;
		m_animation_complete = false;
		m_should_quickly_finish_animation = false;
	}

	public void Activate()
	{
		init_vals();
	}

	/// <summary>
	/// The flag only goes on here; only init_vals turns it off.
	/// </summary>
	public void PleaseSkipAnimation()
	{
		if (!m_should_quickly_finish_animation)
		{
			m_should_quickly_finish_animation = true;
		}
	}

	public bool AnimationComplete()
	{
		return m_animation_complete;
	}

	private void Awake()
	{
		m_payout_rows = new Row[4];
		for (int i = 0; i < m_payout_rows.Length; i++)
		{
			GameObject gameObject = VSUtil.FindChildComponent<Transform>(base.gameObject, row_names[i]).gameObject;
			// Only indices 0 and 3 get subclasses, and OnEnable casts those same indices back, so
			// row_names must keep that order.
			if (i == 0)
			{
				m_payout_rows[i] = new EventRow();
				((EventRow)m_payout_rows[i]).place = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "FinishText");
			}
			else if (i == 3)
			{
				m_payout_rows[i] = new PracticeRow();
				((PracticeRow)m_payout_rows[i]).practice_title = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "PracticePayoutTitle");
			}
			else
			{
				m_payout_rows[i] = new Row();
			}
			m_payout_rows[i].row = gameObject;
			m_payout_rows[i].logo = VSUtil.FindChildComponent<Image>(gameObject, "Logo");
			m_payout_rows[i].payout = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "MoneyText");
			m_payout_rows[i].animator = VSUtil.FindChildComponent<Animator>(gameObject, "PayoutRow");
		}
		m_payout_total_text = VSUtil.FindChildComponent<TextMeshProUGUI>(base.gameObject, "TotalMoneyText");
	}

	private void OnEnable()
	{
		m_payout_infos.Clear();
		ICareerStatus careerStatus = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
		int finishPosition = careerStatus.GetFinishPosition();
		TeamPayout teamPayout = careerStatus.GetTeamPayout();
		IEventInfo eventInfo = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();
		int payout = careerStatus.CalcEventPayoutBasedOnPosition(eventInfo, finishPosition, CarList.GetGlobal().GetRacingCarCount());
		// Amounts are added in row_names order, so m_payout_infos[i] feeds row i.
		m_payout_infos.Add(new TeamPayout(payout, eventInfo.eventLogo, false));
		TeamPayout merchPayout = careerStatus.GetMerchPayout();
		m_payout_infos.Add(merchPayout);
		m_payout_infos.Add(teamPayout);
		int practiceAwardMoney = careerStatus.GetPracticeAwardMoney();
		m_payout_infos.Add(new TeamPayout(practiceAwardMoney, null, false));
		m_payout_total = 0f;
		for (int i = 0; i < m_payout_rows.Length; i++)
		{
			if (i == 0)
			{
				((EventRow)m_payout_rows[i]).place.text = "Race Payout\nFinished " + VSUtil.FormatOrdinal(finishPosition + 1);
			}
			if (i == 3)
			{
				bool flag = careerStatus.GetPracticeAwardMoney() > 0;
				((PracticeRow)m_payout_rows[i]).practice_title.text = (flag ? "Practice Goal\nAchieved" : "Practice Goal\nMissed");
			}
			if (i < m_payout_infos.Count)
			{
				m_payout_rows[i].row.SetActive(true);
				m_payout_rows[i].logo.sprite = m_payout_infos[i].sponsorLogo;
				m_payout_rows[i].payout.text = StringUtil.MakeCashString(Mathf.RoundToInt(m_payout_infos[i].payout));
				m_payout_rows[i].animator.SetBool("PleaseSkipAnimations", m_should_quickly_finish_animation);
				m_payout_rows[i].animator.SetTrigger("PreSlideIn");
				m_payout_rows[i].animator.speed = 1f;
				// The total sums the unrounded payouts, while each row shows its own rounded
				// amount.
				m_payout_total += m_payout_infos[i].payout;
			}
			else
			{
				m_payout_rows[i].row.SetActive(false);
			}
		}
		m_display_total = 0f;
		m_payout_total_text.text = StringUtil.MakeCashString(Mathf.RoundToInt(m_display_total));
		// Resets the phase counter so Update starts with the first row's slide-in.
		init_vals();
		if (!m_should_quickly_finish_animation)
		{
			OverlayHelper.PlaySound(UISound.Present);
		}
	}

	private void Update()
	{
		if (m_anim_count < m_payout_infos.Count)
		{
			if (!m_slide_started)
			{
				m_slide_started = true;
				m_payout_rows[m_anim_count].animator.SetBool("PleaseSkipAnimations", m_should_quickly_finish_animation);
				m_payout_rows[m_anim_count].animator.SetTrigger("SlideIn");
				m_time_passed = 0f;
			}
			m_time_passed += Time.deltaTime;
			// When skipping, each row advances on the frame it is triggered, so four rows pass in
			// four frames.
			if (m_should_quickly_finish_animation || m_time_passed >= m_post_slide_in_delay)
			{
				m_slide_started = false;
				m_time_passed = 0f;
				m_display_total = 0f;
				m_anim_count++;
			}
		}
		else
		{
			// Once complete, m_anim_count is one past the count and every later frame returns
			// here.
			if (m_anim_count != m_payout_infos.Count)
			{
				return;
			}
			m_time_passed += Time.deltaTime;
			if (!m_should_quickly_finish_animation && !(m_time_passed >= m_post_count_up_delay))
			{
				return;
			}
			if (m_display_total < m_payout_total)
			{
				// Each frame adds a fixed step: a 12000 total over 40 steps adds 300 per frame,
				// clamped so the last step lands exactly on the total.
				m_display_total += m_payout_total / m_total_count_steps;
				m_display_total = ((m_display_total > m_payout_total) ? m_payout_total : m_display_total);
				if (m_should_quickly_finish_animation)
				{
					m_display_total = m_payout_total;
				}
				m_payout_total_text.text = StringUtil.MakeCashString(Mathf.RoundToInt(m_display_total));
				if (!m_should_quickly_finish_animation)
				{
					OverlayHelper.PlaySound(UISound.Count);
				}
			}
			else
			{
				// A zero total skips straight here, completing without any count-up sound.
				m_anim_count++;
				m_animation_complete = true;
			}
		}
	}
}
