/*
 * Fills a list card for one racing series from an IMachMenuButtonDisplayable, mapping its numbered
 * getters onto the logo, name, season progress, standings, trophy, ribbons, star rows and a DLC
 * block. SetData does the whole refresh, and it also writes a page of team records through
 * cycle_team_records. When a series has more records than fit on the card, StartAnimating queues
 * an animation sequence that waits, plays the off transition, moves to the next page of records
 * and plays the on transition; StopAnimating halts it. The page position lives in
 * m_current_record, which SetData and the sequence share, so each of them moves the visible page
 * forward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.GameState;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
	/// <summary>
	/// Series info card.
	/// <summary>
	public class SeriesInfoCard : AMachVisual, IMachListable< IMachMenuButtonDisplayable >, IMGIAnimatable
	{
		[SerializeField] private Image m_series_logo;
		[SerializeField] private TMPro.TextMeshProUGUI m_series_name;
		[SerializeField] private TMPro.TextMeshProUGUI m_season;
		[SerializeField] private TMPro.TextMeshProUGUI m_race;
		[SerializeField] private TMPro.TextMeshProUGUI m_standings;
		[SerializeField] private FillBar m_season_progress;
		[SerializeField] private GameObject m_championship_trophy_empty;
		[SerializeField] private GameObject m_championship_trophy_achieved;
		[SerializeField] private GameObject m_season_state_box;
		[SerializeField] private GameObject m_records_box;
		[SerializeField] private GameObject m_inactive_scrim;
		[SerializeField] private GameObject m_active_ribbon;
		[SerializeField] private GameObject m_teamcost_ribbon;
		[SerializeField] private GameObject m_dlc_ribbon;
		[SerializeField] private TMPro.TextMeshProUGUI m_team_cost;
		[SerializeField] private OrderedImageDisplay m_stars;
		[SerializeField] private OrderedImageDisplay m_ghost_stars;
		[SerializeField] private OrderedImageDisplay m_dlc_stars;
		[SerializeField] private OrderedImageDisplay m_dlc_ghost_stars;
		[SerializeField] private GameObject m_dlc_display;
		[SerializeField] private GameObject m_dlc_lock_icon;
		[SerializeField] private GameObject m_dlc_more_available;
		[SerializeField] private CanvasGroup m_dlc_display_canvas_group;
		[SerializeField] private Animator m_records_animator;
		/// <summary>
		/// set_record indexes these three arrays with slots 0 to VISIBLE_RECORDS_MAX - 1, so each
		/// array assigned to the card needs at least five entries.
		/// </summary>
		[SerializeField] private TMPro.TextMeshProUGUI[] m_records_season = new TMPro.TextMeshProUGUI[VISIBLE_RECORDS_MAX];
		[SerializeField] private TMPro.TextMeshProUGUI[] m_records_type = new TMPro.TextMeshProUGUI[VISIBLE_RECORDS_MAX];
		[SerializeField] private GameObject[] m_records_icon = new GameObject[VISIBLE_RECORDS_MAX];
		
		/// <summary>
		/// The number of record slots on the card. It is also the threshold: needs_animating turns
		/// on paging only when there are more records than this.
		/// </summary>
		private const int VISIBLE_RECORDS_MAX = 5;
		private const int RECORDS_WAIT_TIME = 5;
		private const string ANIM_TRANS_ON = "RecordsTransitionOn";
		private const string ANIM_TRANS_OFF = "RecordsTransitionOff";
		/// <summary>
		/// The index into GetRecordData of the record that the next cycle_team_records call puts in
		/// slot 0.
		/// </summary>
		private int m_current_record = 0;
		/// <summary>
		/// The paging sequence last handed to the animation system. It is kept so later calls can
		/// check whether it is still playing and stop it.
		/// </summary>
		private DORNEMEXAnimSequence m_records_seq = null;
		private bool m_is_selected = false;
		private IMachMenuButtonDisplayable m_data;
		
		private void set_state_to_regular()
		{
		}
		
		private void set_state_to_disabled()
		{
		}
		
		private void set_state_to_selected()
		{
			m_is_selected = true;
		}
		
		private void set_state_to_deselected()
		{
			if(!m_data.IsEnabled())
			{
				set_state_to_disabled();
			}
			
			m_is_selected = false;
		}

		private void animate_team_records()
		{
			// Any sequence still playing is stopped first, so a new call replaces the one tracked
			// in m_records_seq instead of running beside it.
			if(m_anim_system.IsDecorationPlaying(m_records_seq))
			{
				m_anim_system.StopDecoration(m_records_seq);
			}
			
			DORNEMEXAnimator outro = new DORNEMEXAnimator(m_records_animator, ANIM_TRANS_OFF, false);
			DORNEMEXAnimator intro = new DORNEMEXAnimator(m_records_animator, ANIM_TRANS_ON, false);
			
			// The page swap sits between the two transitions, so new record text is written after
			// the off transition completes and before the on transition starts.
			DORNEMEXAnimSequence sequence = new DORNEMEXAnimSequence(new List<IAnimatableSequenceBlock>()
			{
				new DORNEMEXAnimSequenceWait(RECORDS_WAIT_TIME),
				new DORNEMEXAnimSequenceAnimator(outro, true),
				new DORNEMEXAnimSequenceAction(() => {
					cycle_team_records();
				}),
				new DORNEMEXAnimSequenceAnimator(intro, true)
			}, true);
			
			m_records_seq = sequence;
			m_anim_system.PlayDecoration(sequence);
		}

		/// <summary>
		/// Writes one page of five slots and advances m_current_record by five per call, then wraps
		/// to 0 once the end is reached. For example, with 7 records the first call fills slots 0–4
		/// with records 0–4 and leaves the index at 5. The second call fills slots 0–1 with records
		/// 5–6, blanks slots 2–4, reaches 10 and resets to 0. With five or fewer records, every
		/// call shows the same single page.
		/// </summary>
		private void cycle_team_records()
		{
			int records_count = m_data.GetRecordData().Count;
			
			for (int i = 0; i < VISIBLE_RECORDS_MAX; ++i)
			{
				if(m_current_record < records_count)
				{
					RecordData recordData = m_data.GetRecordData()[m_current_record];
					set_record(i, recordData.seasonCount, recordData.type);
				}
				else
				{
					set_record(i, 0, RecordType.RT_NO_RECORD);
				}
				
				m_current_record++;
			}
			
			// The wrap check runs after the loop. A page is therefore never split across the end
			// and the start of the list; the last page is padded with blank slots instead.
			if(m_current_record >= records_count)
			{
				m_current_record = 0;
			}
		}
		
		private void set_record(int idx, int season, RecordType type)
		{
			m_records_season[idx].text = String.Format("Season {0}", season);
			m_records_icon[idx].SetActive(type == RecordType.RT_CHAMPIONSHIP_WIN);
			
			switch (type)
			{
				case RecordType.RT_START: m_records_type[idx].text = "First Season"; break;
				case RecordType.RT_TOP20: m_records_type[idx].text = "Top 20"; break;
				case RecordType.RT_TOP10: m_records_type[idx].text = "Top 10"; break;
				case RecordType.RT_TOP5: m_records_type[idx].text = "Top 5"; break;
				case RecordType.RT_CHAMPIONSHIP_WIN: m_records_type[idx].text = "Champion"; break;
				// An empty slot clears both texts and hides the icon, overriding the assignments
				// above. A type that is not listed in this switch keeps the previous label text.
				case RecordType.RT_NO_RECORD: m_records_type[idx].text = ""; m_records_season[idx].text = ""; m_records_icon[idx].SetActive(false); break;
			}
		}

		/// <summary>
		/// Returns true only when data is set and there are at least six records, so a list that
		/// fits on one page never animates.
		/// </summary>
		private bool needs_animating()
		{
			return m_data != null && 
				m_data.GetRecordData().Count > VISIBLE_RECORDS_MAX; 
		}

		public void StopAnimating() 
		{
			if(m_anim_system != null && m_anim_system.IsDecorationPlaying(m_records_seq))
			{
				m_anim_system.StopDecoration(m_records_seq);
			}
		}
		
		public void StartAnimating() 
		{
			if(needs_animating())
			{
				animate_team_records();
			}
		}
		
		/// <summary>
		/// IMachListable[TData] implementation.
		/// <summary>
		void IMachListable< IMachMenuButtonDisplayable >.SetData(IMachMenuButtonDisplayable data)
		{
			// data must be non-null, because IsEnabled is called on it right away. When the data
			// is disabled, only the visibility at the end is updated, and every field keeps what
			// it showed before.
			m_data = data;
			
			if(m_data.IsEnabled())
			{
				bool has_team = m_data.GetBool();
				bool is_id_selected = m_data.GetBool2();
				bool is_team_do_not_select = m_data.GetBool3();
				bool is_ft_team = m_data.GetBool4();
				bool is_series_available = m_data.GetBool5();
				bool is_dlc = m_data.GetBool8();
				bool is_dlc_purchased = m_data.GetBool9();
				
				m_series_logo.sprite = m_data.GetImage();
				m_series_name.text = m_data.GetLabel();
				// A null material falls back to the Image's default material, so only a series
				// without a team gets the grayscale logo.
				m_series_logo.material = has_team ? null : MachStyleSupplier.grayscaleUIMaterial;
				m_active_ribbon.SetActive(is_id_selected);
				m_dlc_ribbon.SetActive(is_dlc && !is_dlc_purchased);
				m_teamcost_ribbon.SetActive(is_team_do_not_select && !has_team);
				m_team_cost.text = StringUtil.MakeCashString(m_data.GetInt9());

				m_inactive_scrim.SetActive(!has_team);
				m_stars.SetData(m_data.GetInt5());
				m_stars.gameObject.SetActive(has_team);
				m_ghost_stars.SetData(m_data.GetInt6());
				m_championship_trophy_empty.SetActive(!m_data.GetBool7());
				m_championship_trophy_achieved.SetActive(m_data.GetBool7());
				m_records_box.SetActive(has_team);
				// This advances m_current_record, so each SetData call on a series with more than
				// five records shows the next page.
				cycle_team_records();
				
				int currentRace = m_data.GetInt2();
				// The total is clamped to at least 1, so the race text and the fill bar never use
				// a total of zero. For example, GetInt3 of 0 gives "Race 0 / 1".
				int totalRaces = DORNEMEXMath.iMax(m_data.GetInt3(), 1);

				m_season_state_box.SetActive(is_id_selected);
				m_season.text = String.Format("Season {0} Progress", m_data.GetInt());
				m_race.text = String.Format("Race {0} / {1}", currentRace, totalRaces);
				// GetInt4 is treated as zero-based: 0 is passed to MakeOrdinalString as 1, and any
				// negative value shows "--".
				m_standings.text = m_data.GetInt4() >= 0 ? StringUtil.MakeOrdinalString(m_data.GetInt4() + 1) : "--";
				m_season_progress.SetFillColor(MachStyleSupplier.fillbarFillColorSelectedAlt);
				m_season_progress.SetFillBar(currentRace, totalRaces, false);
				
				m_dlc_display.SetActive(is_ft_team);
				// A series that is not available dims the DLC block to 30% opacity and shows the
				// lock icon.
				m_dlc_display_canvas_group.alpha = is_series_available ? 1f : .3f;
				m_dlc_lock_icon.SetActive(!is_series_available);
				m_dlc_stars.SetData(m_data.GetInt7());
				m_dlc_ghost_stars.SetData(m_data.GetInt8());
				m_dlc_more_available.SetActive(m_data.GetBool6());
				
				// m_is_selected survives SetData, so a card reused for new data keeps its
				// selection state.
				if(m_is_selected)
				{
					set_state_to_selected();
				}
				else
				{
					set_state_to_deselected();
				}
			}
			else
			{
				set_state_to_disabled();
			}
			
			gameObject.SetActive(m_data.IsVisible());
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnSelected()
		{
			set_state_to_selected();
		}

		System.Collections.IEnumerator IMachListable< IMachMenuButtonDisplayable >.OnInteracted()
		{
			yield break;
		}
		
		void IMachListable< IMachMenuButtonDisplayable >.OnDeselected()
		{
			set_state_to_deselected();
		}
		
		bool IMachListable< IMachMenuButtonDisplayable >.IsEnabled()
		{
			return m_data.IsEnabled();
		}
		
		bool IMachListable< IMachMenuButtonDisplayable >.IsSelectable()
		{
			return m_data.IsSelectable();
		}
		
		bool IMachListable< IMachMenuButtonDisplayable >.IsVisible()
		{
			return m_data.IsVisible();
		}
	}
}
