/*
 * Builds one shared list of decal entries for the current decal set and drives three vertical
 * pickers, one large and two small, that show that list side by side. Init must run first: it
 * creates the scroll animations, measures the row pitch for each list size and clones the slots.
 * ChangeDecalSets, which Show also calls, rebuilds the entry list and gives it, with a starting
 * id, to all three controllers. SelectUp and SelectDown move the three controllers together. They
 * then play either a one-row slide or a full-list slide on wrap, judged by the large controller.
 */
using System;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Screens.Common_PaintKit;
using DORNEMEX.UI.TextureBuilder;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers {
	public class DecalPicker : MonoBehaviour {
		[SerializeField] DecalPickerVerticalMenuController m_large_decal_picker_controller;
		[SerializeField] DecalPickerVerticalMenuController m_small_above_decal_picker_controller;
		[SerializeField] DecalPickerVerticalMenuController m_small_below_decal_picker_controller;
		[SerializeField] GameObject m_large_decal_slot_to_dupe;
		[SerializeField] GameObject m_small_decal_slot_to_dupe;
        [SerializeField] GameObject m_large_attach_point;
        [SerializeField] GameObject m_small_above_attach_point;
        [SerializeField] GameObject m_small_below_attach_point;
        [SerializeField] GameObject[] m_things_that_slide_to_selected_item;
        [SerializeField] Image[] m_things_that_need_background_texture;

        /// <summary>
        /// Entries in display order, rebuilt by get_decals_ready. Their count is always the largest
        /// decal list plus one, the same number of slots Init clones, and GetSelectedPayload
        /// indexes this list by parsed id.
        /// </summary>
        List<MachDecalListDataElement> m_our_decals = new List<MachDecalListDataElement>();

        [SerializeField] Animator m_anim;
		[SerializeField] RectTransform[] m_small_scroll_lists;
		[SerializeField] RectTransform[] m_large_scroll_lists;

        /// <summary>
        /// Signed offsets that scroll_list_anim eases from their full value back to 0. SelectUp and
        /// SelectDown set them before starting a scroll animation.
        /// </summary>
        float small_scroll_amount;
        float large_scroll_amount;

        /// <summary>
        /// Row pitch, which is slot height plus layout group spacing. Init fills it in; it is 0
        /// before Init runs.
        /// </summary>
        float SMALL_LIST_SCROLL_AMT = 0;
		float BIG_LIST_SCROLL_AMT = 0;

		/// <summary>
		/// Both durations work out to 0.125 (15/60 halved).
		/// </summary>
		const float ONE_ITEM_TIME_TO_SCROLL		= (15f/60f)*0.5f;
		const float FULL_LIST_TIME_TO_SCROLL	= (15f/60f)*0.5f;

		const bool	NOT_SKIPPABLE			= false;
		const bool	NOT_LOOPING				= false;

		const string ANIM_STATE_REVEAL_DECALS		= "DecalPicker_Show";
		const string ANIM_STATE_HIDE_DECALS			= "DecalPicker_Hide";

		DORNEMEXAnimationSystem m_anim_system;
		DORNEMEXAnimSequence one_item_scroll_anim;
        DORNEMEXAnimSequence full_list_scroll_anim;

        /// <summary>
        /// Rebuilds m_our_decals and returns the id to select first. It starts as -1 when the
        /// sprite data is null or its set is negative, and as 0 otherwise. It is replaced by the
        /// sorted position of a decal whose set and index match. Decal indices are sorted by name,
        /// so ids follow alphabetical order. Example, largest list 20 with 12 decals and no mask:
        /// id -1 is an empty entry, ids 0 to 11 are decals, and ids 12 to 19 are empty.
        /// </summary>
        public int get_decals_ready(PaintKitSpriteChooserData our_sprite_picker, int decal_style) {
			int return_val = 0;

            if (our_sprite_picker.sfd == null || our_sprite_picker.sfd.set < 0) {
				return_val = -1;
			}

			m_our_decals.Clear();

			int total_decal_elements = TextureBuilder.TextureBuilder.Instance.GetLargestDecalList();
			int start_index = TextureBuilder.TextureBuilder.Instance.HasMaskInPlace() ? 0 : -1;

			List<int> our_list = new List<int>();

            for (int i = 0; i < TextureBuilder.TextureBuilder.Instance.GetTotalDecalsInSet(); ++i) {
				our_list.Add(i);
			}

            // string.Compare here is culture-sensitive, and List.Sort is unstable, so decals with
            // equal names have no fixed order.
            our_list.Sort((x, y) => {
            return string.Compare(TextureBuilder.TextureBuilder.Instance.GetDecalFromCurrentSet(x, decal_style).name, TextureBuilder.TextureBuilder.Instance.GetDecalFromCurrentSet(y, decal_style).name);
            });

            for(int i=start_index; i< total_decal_elements; ++i) {
				if(i == -1) {
					m_our_decals.Add(new MachDecalListDataElement(i.ToString(), "", new PaintKitSpriteChooserData()));
				} else if(i >= TextureBuilder.TextureBuilder.Instance.GetTotalDecalsInSet()) {
					m_our_decals.Add(new MachDecalListDataElement(i.ToString(), "", new PaintKitSpriteChooserData()));
				} else {
					PaintKitSpriteChooserData data = TextureBuilder.TextureBuilder.Instance.GetDecalFromCurrentSet(our_list[i], decal_style);
					m_our_decals.Add(new MachDecalListDataElement(i.ToString(), data.name, data));
                    // The match needs both set and index in set, so the same index in another set
                    // is not taken as the current decal.
                    if (our_sprite_picker.sfd != null && our_sprite_picker.sfd.idx_in_set == data.sfd.idx_in_set && our_sprite_picker.sfd.set == data.sfd.set) {
						return_val = i;
					}
				}
			}

			//add null element at the end
			if(TextureBuilder.TextureBuilder.Instance.HasMaskInPlace()) {
				// Its id equals the current count, which is the next id after the last
				// placeholder.
				m_our_decals.Add(new MachDecalListDataElement(m_our_decals.Count.ToString(), "", new PaintKitSpriteChooserData()));
			}

			return return_val;
		}

		/// <summary>
		/// Eases the lists' y offset from the stored amount to 0. At scroll_percent 0 the
		/// SmoothStep input is 0.5, giving 0.5, so true_val is 1; at 1 it gives 1, so true_val is
		/// 0. Using only the upper half of SmoothStep makes the slide start fast and slow down at
		/// the end.
		/// </summary>
		void scroll_list_anim(float scroll_percent) {
			float true_val = 2f - Mathf.SmoothStep(0f, 1f, scroll_percent * 0.5f + 0.5f) * 2f;

			for(int i=0; i<m_small_scroll_lists.Length; ++i) {
				Vector2 new_pos = m_small_scroll_lists[i].anchoredPosition;
				new_pos.y = true_val * small_scroll_amount;
                m_small_scroll_lists[i].anchoredPosition = new_pos;
			}

			for(int i=0; i<m_large_scroll_lists.Length; ++i) {
				Vector2 new_pos = m_large_scroll_lists[i].anchoredPosition;
				new_pos.y = true_val * large_scroll_amount;
                m_large_scroll_lists[i].anchoredPosition = new_pos;
			}
		}

		/// <summary>
		/// Must run before Show or ChangeDecalSets, since it stores the animation system they use
		/// and creates the slots. Both scroll sequences call scroll_list_anim and differ only in
		/// the amounts set before they play. Each attach point gets largest-list-plus-one clones,
		/// the entry count get_decals_ready produces.
		/// </summary>
		public void Init(DORNEMEXAnimationSystem anim_system) {
            int total_decal_elements = TextureBuilder.TextureBuilder.Instance.GetLargestDecalList();

            m_anim_system = anim_system;

			List<IAnimatableSequenceBlock> one_item_anim_items = new List<IAnimatableSequenceBlock>();
			one_item_anim_items.Add(new DORNEMEXAnimSequenceActionOverTime(ONE_ITEM_TIME_TO_SCROLL, scroll_list_anim));

			one_item_scroll_anim = new DORNEMEXAnimSequence(one_item_anim_items, NOT_LOOPING);

			List<IAnimatableSequenceBlock> full_list_anim_items = new List<IAnimatableSequenceBlock>();
			full_list_anim_items.Add(new DORNEMEXAnimSequenceActionOverTime(FULL_LIST_TIME_TO_SCROLL, scroll_list_anim));

			full_list_scroll_anim = new DORNEMEXAnimSequence(full_list_anim_items, NOT_LOOPING);

			//a few things need sizes!
			var large_decal_rt = m_large_decal_slot_to_dupe.GetComponent<RectTransform>();
			var large_attach_rt = m_large_attach_point.GetComponent<VerticalLayoutGroup>();

			// For example, slot height 40 and spacing 8 give a 48-unit step per item.
			BIG_LIST_SCROLL_AMT = large_decal_rt.sizeDelta.y + large_attach_rt.spacing;

			var small_decal_rt = m_small_decal_slot_to_dupe.GetComponent<RectTransform>();
			// Both small lists use the spacing of the above attach point's layout group.
			var small_attach_rt = m_small_above_attach_point.GetComponent<VerticalLayoutGroup>();

			SMALL_LIST_SCROLL_AMT = small_decal_rt.sizeDelta.y + small_attach_rt.spacing;

			for (int i = 0; i < (total_decal_elements+1); ++i) {
				//create all the large side slots from original slot
				GameObject new_large_decal_to_dupe = GameObject.Instantiate(m_large_decal_slot_to_dupe);
				new_large_decal_to_dupe.transform.SetParent(m_large_attach_point.transform, false);
			}

			for (int i = 0; i < (total_decal_elements+1); ++i) {
				//create all the above small slots from original small slot
				GameObject new_small_decal_to_dupe = GameObject.Instantiate(m_small_decal_slot_to_dupe);
				new_small_decal_to_dupe.transform.SetParent(m_small_above_attach_point.transform, false);
			}

			for (int i = 0; i < (total_decal_elements+1); ++i) {
				//create all the below small slots from original small slot
				GameObject new_small_decal_to_dupe = GameObject.Instantiate(m_small_decal_slot_to_dupe);
				new_small_decal_to_dupe.transform.SetParent(m_small_below_attach_point.transform, false);
			}
            //color up the background textures
            for (int i = 0; i < m_things_that_need_background_texture.Length; ++i) {
                m_things_that_need_background_texture[i].color = MachStyleSupplier.verticalListWrapperSelected;
            }
        }

        /// <summary>
        /// Rebuilds the entries and moves each sliding object to world y offset_y. It then gives
        /// all three controllers the same list and starting id so they stay in step. Without a
        /// mask, a starting id of -1 selects the leading empty entry.
        /// </summary>
        public void ChangeDecalSets(PaintKitSpriteChooserData our_sprite_picker, int decal_style, float offset_y, DORNEMEXAnimationSystem anim_system) {
			int starting_id = get_decals_ready(our_sprite_picker, decal_style);
            for (int i=0; i< m_things_that_slide_to_selected_item.Length; ++i) {
                var pos = m_things_that_slide_to_selected_item[i].transform.position;
                pos.y = offset_y;
                m_things_that_slide_to_selected_item[i].transform.position = pos;
            }
            m_large_decal_picker_controller.Initialize(m_our_decals, starting_id.ToString(), m_anim_system);

			m_small_above_decal_picker_controller.Initialize(m_our_decals, starting_id.ToString(), m_anim_system);

			m_small_below_decal_picker_controller.Initialize(m_our_decals, starting_id.ToString(), m_anim_system);
		}

		/// <summary>
		/// Coroutine that loads the current set, plays the present sounds, then yields the
		/// non-skippable reveal transition.
		/// </summary>
		public System.Collections.IEnumerator Show(PaintKitSpriteChooserData our_sprite_picker, int decal_style, float offset_y) {

			ChangeDecalSets(our_sprite_picker, decal_style, offset_y, m_anim_system);

			DORNEMEXAudio.PlayUISound(UISound.Action);
			DORNEMEXAudio.PlayUISound(UISound.PopupPresent);

			DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_STATE_REVEAL_DECALS, NOT_LOOPING);

			yield return m_anim_system.PlayTransition(anim, NOT_SKIPPABLE);
		}

		/// <summary>
		/// accept_sound picks the confirm sound over the back sound; the unpresent sound and hide
		/// transition play either way.
		/// </summary>
		public System.Collections.IEnumerator HideDecals(bool accept_sound) {
			if(accept_sound) {
                DORNEMEXAudio.PlayUISound(UISound.Action);
            } else {
                DORNEMEXAudio.PlayUISound(UISound.Back);
            }

			DORNEMEXAudio.PlayUISound(UISound.PopupUnpresent);

			DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_STATE_HIDE_DECALS, NOT_LOOPING);

			yield return m_anim_system.PlayTransition(anim, NOT_SKIPPABLE);
		}

		/// <summary>
		/// Stopping a running slide first lets the next one start from its full offset rather than
		/// overlap.
		/// </summary>
		void stop_if_playing_anim(DORNEMEXAnimSequence anim) {
			if(m_anim_system.IsDecorationPlaying(anim)) {
				m_anim_system.StopDecoration(anim);
			}
		}

        /// <summary>
        /// Wrap is checked before moving, because after the move the controller is at its new
        /// position. Only the large controller's id is compared. On wrap the whole list slides:
        /// with 13 selectable entries and pitch 48, the offset starts at -12*48 = -576 and eases to
        /// 0. A plain step starts at +48.
        /// </summary>
        public void SelectUp() {
			bool should_wrap = m_large_decal_picker_controller.WillWrapOnUpAtThisValue();

			stop_if_playing_anim(one_item_scroll_anim);
			stop_if_playing_anim(full_list_scroll_anim);

			string lastTaggedId = m_large_decal_picker_controller.GetCurrentSelectedID();
			m_large_decal_picker_controller.SelectUp();

			m_small_above_decal_picker_controller.SelectUp();

			m_small_below_decal_picker_controller.SelectUp();

            if (m_large_decal_picker_controller.GetCurrentSelectedID() != lastTaggedId) {

				if(should_wrap) {
					int size_of_data_list = m_large_decal_picker_controller.GetSelectableElementCount() - 1;

					small_scroll_amount = -(size_of_data_list) * SMALL_LIST_SCROLL_AMT;

					large_scroll_amount = -(size_of_data_list) * BIG_LIST_SCROLL_AMT;

					m_anim_system.PlayDecoration(full_list_scroll_anim);

				} else {
					small_scroll_amount = SMALL_LIST_SCROLL_AMT;

					large_scroll_amount = BIG_LIST_SCROLL_AMT;

					m_anim_system.PlayDecoration(one_item_scroll_anim);
				}

			}
		}

		/// <summary>
		/// Mirror of SelectUp with the signs swapped: a wrap starts at +(selectable count - 1)
		/// pitches, and a single step starts at minus one pitch.
		/// </summary>
		public void SelectDown() {
			bool should_wrap = m_large_decal_picker_controller.WillWrapOnDownAtThisValue();

			stop_if_playing_anim(one_item_scroll_anim);
			stop_if_playing_anim(full_list_scroll_anim);

			string lastTaggedId = m_large_decal_picker_controller.GetCurrentSelectedID();
			m_large_decal_picker_controller.SelectDown();

			m_small_above_decal_picker_controller.SelectDown();

			m_small_below_decal_picker_controller.SelectDown();


			if (m_large_decal_picker_controller.GetCurrentSelectedID() != lastTaggedId) {

				if(should_wrap) {
					int size_of_data_list = m_large_decal_picker_controller.GetSelectableElementCount() - 1;

					small_scroll_amount = size_of_data_list * SMALL_LIST_SCROLL_AMT;

					large_scroll_amount = size_of_data_list * BIG_LIST_SCROLL_AMT;

					m_anim_system.PlayDecoration(full_list_scroll_anim);

				} else {
					small_scroll_amount = -SMALL_LIST_SCROLL_AMT;

					large_scroll_amount = -BIG_LIST_SCROLL_AMT;

					m_anim_system.PlayDecoration(one_item_scroll_anim);
				}

			}
		}

		public string GetSelected() {
			return m_large_decal_picker_controller.GetCurrentSelectedID();
		}

		/// <summary>
		/// Without a mask ids start at -1, so one is added: id -1 maps to entry 0 and id 0 to entry
		/// 1. With a mask, ids equal positions.
		/// </summary>
		public MachDecalListDataElement GetSelectedPayload() {
            var leading = TextureBuilder.TextureBuilder.Instance.HasMaskInPlace() ? 0 : 1;
            int our_idx = int.Parse(GetSelected()) + leading;

            return m_our_decals[our_idx];
		}

		/// <summary>
		/// Returns an empty string when no loaded decal matches the sprite finder data.
		/// </summary>
		public string GetDecalName(TextureBuilder.TextureBuilder.SpriteFinderData sfd) {
			var decal = TextureBuilder.TextureBuilder.Instance.GetDecalFromLoadedList(sfd);
			if(decal == null) {
				return "";
			}
			
			return decal.name;
		}
	} 
}
