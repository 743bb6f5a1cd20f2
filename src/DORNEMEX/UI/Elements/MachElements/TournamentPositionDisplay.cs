/*
 * Shows a tournament bracket's top and bottom badges and times, plus a slider that marks the
 * player's rank inside the bracket. Callers use either SetDisplay overload, and the single-badge
 * overload passes one sprite for both ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class TournamentPositionDisplay : MonoBehaviour
	{
		[SerializeField]
		private Image m_top_badge = null;

		[SerializeField]
		private Image m_bottom_badge = null;

		[SerializeField]
		private MachVerticalList_Slider m_slider = null;

		[SerializeField]
		private TextMeshProUGUI m_bottom_time = null;
		[SerializeField]		
		private TextMeshProUGUI m_top_time = null;		

		private void set_display(Sprite top_badge, Sprite bottom_badge, float top_time, float bottom_time, int personal_rank, int bracket_size)
		{	
			// A missing top badge or a negative top time hides the whole display and returns
			// early.
			if (top_badge == null || top_time < 0) {
				gameObject.SetActive(false);
				return;
			}
			else {
				gameObject.SetActive(true);
			}
			
            m_top_badge.sprite = top_badge;
            m_bottom_badge.sprite = bottom_badge != null ? bottom_badge : top_badge;

			//Populate the time texts
			m_top_time.text = VSUtil.FormatRaceTime(top_time);
			// The bottom time is shown only when it is not below the top time; otherwise -1 is
			// passed to the formatter.
			float display_time = (top_time <= bottom_time) ? bottom_time : -1f;
			m_bottom_time.text = VSUtil.FormatRaceTime(display_time);

			// Rank maps to a negative slider value. With a bracket size of 10 and rank 3, the
			// slots run from -10 to 0 and the value is -3. Rank 12 falls below -10 and hides the
			// slider.
			int bottom_slot = -bracket_size;
			int offset = -personal_rank;
			if(offset >= bottom_slot && 0 >= offset) {
				m_slider.gameObject.SetActive(true);
				m_slider.SetData(
					new MachVListSubDataElement(
						"id", "",
						MachDataElementUtil.CreateControlNodes(bottom_slot, 0, 1), offset.ToString()));
			}
			else {
				m_slider.gameObject.SetActive(false);
			}
		}

		public void SetDisplay(Sprite bracket_badge, float top_time, float bottom_time, int personal_rank, int bracket_size)
		{
			set_display(bracket_badge, bracket_badge, top_time, bottom_time, personal_rank, bracket_size);
		}

		public void SetDisplay(Sprite top_badge, Sprite bottom_badge, float top_time, float bottom_time, int personal_rank, int bracket_size)
		{
			set_display(top_badge, bottom_badge, top_time, bottom_time, personal_rank, bracket_size);
		}
	}
}
