/*
 * Runs a horizontal strip of text buttons used as sortable column headers, driven by the base
 * menu's enter, update and draw calls. Entering starts the arrow blink coroutine and turns on the
 * two sprite renderers. Leaving stops the blink, sets the transition speed to zero, hides every
 * button and turns the renderers off. mach_update_data writes each data element's id into the text
 * button at the same index. Both mach_update_data and draw then move the arrow group under the
 * selected button, but only while m_item_just_moved is set. The running blink routine is kept in a
 * field so that a restart can stop the old loop before starting a new one.
 */
namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
	using System.Collections;
	using TMPro;
	using UI.Elements.MachElements;
	using UnityEngine;

	/// @brief
	/// Container for selectable text buttons that can move horizontally within a UIParent.
	[RequireComponent(typeof(RectTransform))]
	public partial class SortableTableHeaderHorizontalListController
	{
		/// <summary>
		/// Moved along x to sit on the selected button; its y and z are left as they are.
		/// </summary>
		[SerializeField]
		private RectTransform m_selectedArrowGroup = null;

		/// <summary>
		/// Placed half the selected button's preferred width to the left of the arrow group. It is
		/// repositioned only when m_nextArrow is also assigned, but the blink loop handles each
		/// arrow on its own.
		/// </summary>
		[SerializeField]
		private RectTransform m_prevArrow = null;

		[SerializeField]
		private RectTransform m_nextArrow = null;

		[SerializeField] private SpriteRenderer m_visibleSpriteRenderer = null;

		[SerializeField] private SpriteRenderer m_separatorSpriteRenderer = null;


		protected override void mach_enter_on()
		{
			m_speedScale = 1f;
			restart_blink_arrow_animation();

			if (null != m_visibleSpriteRenderer)
			{
				m_visibleSpriteRenderer.enabled = true;
			}
			if (null != m_separatorSpriteRenderer)
			{
				m_separatorSpriteRenderer.enabled = true;
			}
		}

		protected override void mach_enter_off()
		{
			stop_blink_arrow_animation();
			// TransitionOff passes this value as the animation speed, so after leaving it stays 0
			// until mach_enter_on sets it back to 1.
			m_speedScale = 0f;

			// Indexes m_visualList by data index, so m_visualList must hold at least
			// m_dataList.Count entries, each a TextMeshProUGUI, or the cast or the index throws.
			for (int i = 0; i < m_dataList.Count; i++)
			{
				TextMeshProUGUI button_instance = (TextMeshProUGUI)m_visualList[i];
				button_instance.gameObject.SetActive(false);
			}

			if (null != m_visibleSpriteRenderer)
			{
				m_visibleSpriteRenderer.enabled = false;
			}
			if (null != m_separatorSpriteRenderer)
			{
				m_separatorSpriteRenderer.enabled = false;
			}
		}

		private void stop_blink_arrow_animation()
		{
			if (null != m_blink_arrow_anim_routine)
			{
				StopCoroutine(m_blink_arrow_anim_routine);
				m_blink_arrow_anim_routine = null;
			}

		}

		// Value is used for banner placement movement skewing.
		private float m_speedScale = 1f;

		/// <summary>
		/// Stops every running animation first so that only the transition plays, and waits for it
		/// to end before calling Shutdown.
		/// </summary>
		public override IEnumerator TransitionOff()
		{
			anim_system.StopAll();
			anim_system.ActivateAnim("TransitionOff", null, null, false, m_speedScale);

			yield return anim_system.WaitForAnim("TransitionOff");

			Shutdown();
			yield break;
		}

		/// <summary>
		/// Career_Stats reads a StatSortPacket here, which is the payload set on each header
		/// element.
		/// </summary>
		public T GetSelectedPayload<T>()
		{
			return get_current_element<T>();
		}

		protected override void mach_update_data()
		{
			for (int i = 0; i < m_dataList.Count; ++i)
			{
				TextMeshProUGUI button_instance = (TextMeshProUGUI)m_visualList[i];
				MachBasicMenuDataElement data = (MachBasicMenuDataElement)m_dataList[i];

				button_instance.gameObject.SetActive(true);
				button_instance.text = data.GetId();
			}

			position_selection_arrows();
		}

		/// <summary>
		/// Only enables the text component on the first m_visualCapacity buttons. It does not
		/// activate their GameObjects, which mach_update_data does.
		/// </summary>
		protected override void draw()
		{
			for (int i = 0; i < m_visualCapacity; i++)
			{
				TextMeshProUGUI button_instance = GetVisualList<TextMeshProUGUI>()[i];
				button_instance.enabled = true;
			}

			position_selection_arrows();
		}

		/// <summary>
		/// Example: if the selected button sits at local x 120 with a preferred width of 80, the
		/// group moves to x 120, the previous arrow to -40 and the next arrow to +40 in the group's
		/// space. The flag is cleared afterwards, so repeated draws leave the arrows where they are
		/// until another move sets it.
		/// </summary>
		private void position_selection_arrows()
		{
			float target_x = 0;
			if (m_item_just_moved)
			{
				target_x = ((TextMeshProUGUI)selectedItem).rectTransform.localPosition.x;
				float half_width = ((TextMeshProUGUI)selectedItem).preferredWidth * 0.5f;
				m_selectedArrowGroup.transform.localPosition = new Vector3(
					target_x,
					m_selectedArrowGroup.transform.localPosition.y,
					m_selectedArrowGroup.transform.localPosition.z);

				//	Position the next/prev arrows based on the button size
				if (null != m_prevArrow && null != m_nextArrow)
				{
					m_prevArrow.transform.localPosition = new Vector3(
						-half_width,
						m_prevArrow.transform.localPosition.y,
						m_prevArrow.transform.localPosition.z);
					m_nextArrow.transform.localPosition = new Vector3(
						half_width,
						m_nextArrow.transform.localPosition.y,
						m_nextArrow.transform.localPosition.z);
				}

				m_item_just_moved = false;
			}
		}

		/// <summary>
		/// Stopping first ensures that two blink loops never run together and fight over the
		/// arrows' active state.
		/// </summary>
		private void restart_blink_arrow_animation()
		{
			stop_blink_arrow_animation();

			m_blink_arrow_anim_routine = blink_arrow_animation();
			StartCoroutine(m_blink_arrow_anim_routine);
		}

		/// <summary>
		/// Hides both arrows after 0.67 s and shows them again 0.67 s later, a full cycle of 1.34
		/// s. The loop never ends by itself and stops only through stop_blink_arrow_animation.
		/// </summary>
		private IEnumerator blink_arrow_animation()
		{
			const float blink_wait_time = 0.67f;

			while (true)
			{
				yield return new WaitForSeconds(blink_wait_time);
				if (null != m_prevArrow)
				{
					m_prevArrow.gameObject.SetActive(false);
				}
				if (null != m_nextArrow)
				{
					m_nextArrow.gameObject.SetActive(false);
				}

				yield return new WaitForSeconds(blink_wait_time);
				if (null != m_prevArrow)
				{
					m_prevArrow.gameObject.SetActive(true);
				}
				if (null != m_nextArrow)
				{
					m_nextArrow.gameObject.SetActive(true);
				}
			}
		}

		private IEnumerator m_blink_arrow_anim_routine = null;
	}
}
