using System;
using System.Linq;
using System.Collections.Generic;
using Text = TMPro.TextMeshProUGUI;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;
using FMODUnity;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI;
using DORNEMEX.UI.ElementControllers;
using Debug = UnityEngine.Debug;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{

	//
	// VL_TitleBarPages
	// All you give this is a list of titles, descriptions and options. Tell it which page you are starting on and 
	// which direction you are going in. Note, you *must* go in either one direction or the other, so if you wish
	// to implement a system that allows for moving forward or backward you need to recognize the difference between
	// these two types of page changes.
	//
	public class VL_TitleBarPages : MonoBehaviour {
		
		[UnityEngine.SerializeField]
		Text m_category_text; 

		[UnityEngine.SerializeField]
		UnityEngine.UI.Image[] m_page_icons; 

		// extra objects that should be hidden when there is only one page
		[UnityEngine.SerializeField]
		GameObject[] m_no_pages_objects_to_hide; 

		[UnityEngine.SerializeField]
		private Animator paging_mask;

		// animations system
		private DORNEMEXAnimationSystem m_anim_system;
		private MachBasicVerticalListController m_list_controller;
		private Animator m_menu_controller_anim;

		// list of the titles we are controlling
		private List<PageDisplayInfo> m_pages = new List<PageDisplayInfo>();

		// current page
		private int page_idx = 0;

		//
		// set_total_page_icons
		//
		private void set_total_page_icons(int total_icons) {
			// Icon i stands for page i, so a disabled page hides its own icon rather than shifting
			// the others down. Pages beyond the icon count get no icon.
			for (int i=0; i<m_page_icons.Length; i++) {
				bool is_active = (i < m_pages.Count && m_pages[i].enabled);
				m_page_icons[i].gameObject.SetActive(is_active);
			}
		}
		
		//
		// set_active_page_icon
		//
		private void set_active_page_icon(int active_page) {
			// active_page is a page index, not a count of enabled pages. The CanvasGroup is
			// optional, and without it only colour and scale mark the current icon.
			for (int i=0; i<m_page_icons.Length; i++)  {
				CanvasGroup icon_canvas = m_page_icons[i].gameObject.GetComponent<CanvasGroup>();
				if (i == active_page) {
					m_page_icons[i].color = MachStyleSupplier.iconColorSelected;
					m_page_icons[i].gameObject.transform.localScale = new Vector3(1.5f,1.5f,1f);
					if (icon_canvas != null) {
						icon_canvas.alpha = 1.0f;
					}
				} 
				else {
					m_page_icons[i].color = MachStyleSupplier.iconColor;
					m_page_icons[i].gameObject.transform.localScale = new Vector3(1f,1f,1f);
					if (icon_canvas != null) {
						icon_canvas.alpha = 0.5f;
					}
				}
			}
		}
		
		//
		// set_category_title( string )
		//
		public void set_category_title(string new_title) {
			m_category_text.text = new_title;
		}

		//
		// set_as_hidden_without_adjusting_window( string id )
		//
		private void set_as_hidden_without_adjusting_window(string id) {
			// Uses the selectability call that skips redoing bounds, unlike the show paths, so
			// hiding every other page does not adjust the window.
			m_list_controller.SetIsEnabledById(id, false);
			m_list_controller.SetIsSelectableByIdWithoutRedoingBounds(id, false);
			m_list_controller.SetIsVisibleById(id, false);
		}

		//
		// set_as_visible_but_not_selectable( string id )
		//
		private void set_as_visible_but_not_selectable(string id) {
			m_list_controller.SetIsEnabledById(id, true);
			m_list_controller.SetIsSelectableById(id, false);
			m_list_controller.SetIsVisibleById(id, true);
		}

		//
		// set_as_visible( string id )
		//
		private void set_as_visible(string id) {
			m_list_controller.SetIsEnabledById(id, true);
			m_list_controller.SetIsSelectableById(id, true);
			m_list_controller.SetIsVisibleById(id, true);
		}

		//
		// hide_list( List<string> list_options, string except_this )
		//
		private void hide_list(List<string> list_options, string except_this) {
			// The except_this option is skipped so the option just selected never goes hidden.
			foreach(string option_name in list_options) { if (option_name != except_this) set_as_hidden_without_adjusting_window(option_name); }
		}

		//
		// select_top_selectable
		//
		private void select_top_selectable(List<string> selectable_list_options) {
			// If nothing is selectable this falls back to index 0 and then makes it selectable. An
			// empty list throws on the index.
			int selected_option = 0;
			for (int i=0; i<selectable_list_options.Count; i++) {
				if (m_list_controller.GetIsSelectableById(selectable_list_options[i])) {
					selected_option = i;
					break;
				}
			}
			// make sure the mach we are on is visible before we try setting it as the selected one
			set_as_visible(selectable_list_options[selected_option]);
			m_list_controller.SetSelectedById(selectable_list_options[selected_option]);
		}

		//
		// show_list( List<string> selectable_list_options, List<string> category_list_options )
		//
		private void show_list(List<string> selectable_list_options, List<string> category_list_options) {
			// find a selectable (basic) option at the top of the list and select it (this skips over categories at the top)
			int selected_option = 0;
			// Same search as select_top_selectable. An empty options list throws below.
			for (int i=0; i<selectable_list_options.Count; i++) {
				if (m_list_controller.GetIsSelectableById(selectable_list_options[i])) {
					selected_option = i;
					break;
				}
			}

			// make sure the mach we are on is visible before we try setting it as the selected one
			set_as_visible(selectable_list_options[selected_option]);
			// Selection happens before the blanket hide, and the hide skips this option, so the
			// selected option is never hidden.
			m_list_controller.SetSelectedById(selectable_list_options[selected_option]);

			// hide the options and categories of every page except the selected one
			hide_all_categories( selectable_list_options[selected_option] );

			// set all buttons to visible
			for (int i=0; i<selectable_list_options.Count; i++) {
				// The blanket hide also hid this page's own options, so they must be shown again
				// afterwards.
				set_as_visible(selectable_list_options[i]);
			}

			// set all category titles to visible but unselectable
			for (int i=0; i<category_list_options.Count; i++) {
				// Categories are set after options, so an id in both lists ends up visible but
				// unselectable.
				set_as_visible_but_not_selectable(category_list_options[i]); 
			}

			// reset each lists position
			m_list_controller.ResetListsPosition( selectable_list_options[0] );
		}

		//
		// hide_all_categories
		//
		private void hide_all_categories(string except_this) { 
			foreach(PageDisplayInfo page in m_pages) {
				hide_list(page.options, except_this);
				hide_list(page.categories, except_this);
			}
		}

		//
		// hide_page
		//
		private void hide_page(string anim_name) {
			DORNEMEXAnimator hide_anim = new DORNEMEXAnimator(m_menu_controller_anim, anim_name, false);
			m_anim_system.PlayDecoration(hide_anim);
		}

		//
		// show_one_category
		//
		private void show_one_category(int page_idx, string anim_name, Action refresh_choices) {
			// Every step of the sequence is non-blocking.
			bool blocking = false;

			DORNEMEXAnimator new_onscreen_choices_anim = new DORNEMEXAnimator(m_menu_controller_anim, anim_name, blocking);
			DORNEMEXAnimator flying_hide_all_anim = new DORNEMEXAnimator(m_menu_controller_anim, "HideAll", blocking);

			// The page content is swapped only after HideAll and before the new page animation,
			// and refresh_choices runs after show_category so it sees the new page's list.
			DORNEMEXAnimSequence seq = new DORNEMEXAnimSequence(new List<IAnimatableSequenceBlock>() {
				(IAnimatableSequenceBlock)new DORNEMEXAnimSequenceAnimator(flying_hide_all_anim, false),
				(IAnimatableSequenceBlock)new DORNEMEXAnimSequenceAction(() => show_category(page_idx)),
				(IAnimatableSequenceBlock)new DORNEMEXAnimSequenceAction(refresh_choices),
				(IAnimatableSequenceBlock)new DORNEMEXAnimSequenceAnimator(new_onscreen_choices_anim, true)
			}, blocking);


			m_anim_system.PlayDecoration(seq);
		}

		//
		// show_category
		//
		private void show_category(int page_idx) {
			set_category_title(m_pages[page_idx].title_bar_text);
			show_list(m_pages[page_idx].options, m_pages[page_idx].categories);
		}

		//
		// Init
		//
		public void Init( DORNEMEXAnimationSystem anim_sys, MachBasicVerticalListController our_list_controller ) {
			m_anim_system = anim_sys;
			m_list_controller = our_list_controller;
			// This is null if the list controller's object has no Animator.
			m_menu_controller_anim = m_list_controller.gameObject.GetComponent<Animator>();

			// our paging mask can be null, so don't try to use it if it is
			if (paging_mask != null) {
				// Puts the mask in its normal state, which NextPage and PrevPage leave through
				// NormalToClip and Reveal.
				DORNEMEXAnimator paging_anim = new DORNEMEXAnimator(paging_mask, "VL_Masker_Normal", false);
				m_anim_system.PlayDecoration( paging_anim );
			}
		}

		//
		// AddPage( PageDisplayInfo )
		//
		public void AddPage( PageDisplayInfo page_info ) {
			m_pages.Add( page_info );
		}

		//
		// active_page_count
		//
		private int active_page_count() {
			int count = 0;
			for (int i=0; i<m_pages.Count; i++) {
				if (m_pages[i].enabled) count++;
			}
			return count;
		}

		//
		// move_to_next_page
		//
		private void move_to_next_page() {
			// With one or no enabled page, page_idx stays put. Otherwise it wraps past the end to
			// 0: with pages [on, off, on] and index 0, it skips 1 and lands on 2.
			if (active_page_count() <= 1) return; // there aren't multiple active pages here
			bool found_valid_next_page = false;
			int failsafe = 0;
			while (!found_valid_next_page) {
				page_idx++;
				if (page_idx >= m_pages.Count) page_idx=0;
				found_valid_next_page = m_pages[page_idx].enabled;
				if (found_valid_next_page) return; // got our next page idx, don't continue looping
				failsafe++;
				// After 11 disabled pages in a row it stops, leaving page_idx on a disabled page.
				if (failsafe > 10) {
					return;
				}
			}
		}

		//
		// move_to_prev_page
		//
		private void move_to_prev_page() {
			if (active_page_count() <= 1) return; // there aren't multiple active pages here
			bool found_valid_prev_page = false;
			int failsafe = 0;
			while (!found_valid_prev_page) {
				page_idx--;
				// Wraps from 0 to the last page, and follows the same skip and stop rules as
				// move_to_next_page.
				if (page_idx < 0) page_idx=m_pages.Count-1;
				found_valid_prev_page = m_pages[page_idx].enabled;
				if (found_valid_prev_page) return; // got our prev page idx, don't continue looping
				failsafe++;
				if (failsafe > 10) {
					return;
				}
			}
		}

		//
		// NextPage
		//
		public void NextPage(Action update_choices) {
			// No sound, mask change or animation when there is only one enabled page.
			if (active_page_count() > 1) {

				DORNEMEXAudio.PlayUISound(UISound.PageFlipRight);

				// our paging mask can be null, so don't try to use it if it is
				if (paging_mask != null) {
					DORNEMEXAnimator paging_reset_anim = new DORNEMEXAnimator(paging_mask, "VL_Masker_NormalToClip", false);
					m_anim_system.PlayDecoration( paging_reset_anim );
				}

				// step 1 - change the page, update the icons, show this page
				move_to_next_page();

				// update icons - for now this is really just logo highlight
				set_active_page_icon(page_idx);
				
				// our paging mask can be null, so don't try to use it if it is
				if (paging_mask != null) {
					DORNEMEXAnimator paging_anim = new DORNEMEXAnimator(paging_mask, "VL_Masker_Reveal", false);
					m_anim_system.PlayDecoration( paging_anim );
				}

				// do animations
				show_one_category(page_idx, "ShowPageRight",update_choices);
			}
		}

		//
		// PrevPage
		//
		public void PrevPage(Action update_choices) {
			if (active_page_count() > 1) {

				DORNEMEXAudio.PlayUISound(UISound.PageFlipLeft);

				// our paging mask can be null, so don't try to use it if it is
				if (paging_mask != null) {
					DORNEMEXAnimator paging_reset_anim = new DORNEMEXAnimator(paging_mask, "VL_Masker_NormalToClip", false);
					m_anim_system.PlayDecoration( paging_reset_anim );
				}

				// step 1 - change the page, update the icons, show this page
				move_to_prev_page();

				// update icons - for now this is really just logo highlight
				set_active_page_icon(page_idx);

				// our paging mask can be null, so don't try to use it if it is
				if (paging_mask != null) {
					DORNEMEXAnimator paging_anim = new DORNEMEXAnimator(paging_mask, "VL_Masker_Reveal", false);
					m_anim_system.PlayDecoration( paging_anim );
				}

				// do animations
				show_one_category(page_idx, "ShowPageLeft", update_choices);
			}
		}

		//
		// GetPage
		//
		public int GetPage() {
			return page_idx;
		}

		//
		// SetStartingPage( int )
		//
		public void SetStartingPage( int page ) {
			// Not range-checked. StartMenu, SelectTopSelectable and PageHasThisOption index
			// m_pages with it, so it must be within 0..Count-1.
			page_idx = page;
		}

		//
		// SelectTopSelectable
		//
		public void SelectTopSelectable() {
			// Only selects; other pages' options keep their current visibility.
			select_top_selectable(m_pages[page_idx].options);
		}

		//
		// StartMenu
		//
		public void StartMenu() {
			// Needs Init first and at least one page added, since show_category indexes m_pages.
			set_total_page_icons( active_page_count() );
			set_active_page_icon(page_idx);
			show_category(page_idx);
			if (active_page_count() <= 1) {
				for (int i=0; i<m_no_pages_objects_to_hide.Length; i++) {
					// Hidden here and never re-activated by this class.
					m_no_pages_objects_to_hide[i].SetActive (false);
				}
			}
		}

		//
		// PageHasThisOption( string )
		//
		public bool PageHasThisOption( string option_name ) {
			// Only the current page's options are checked, not its categories.
			if (m_pages.Count == 0) return true; // allow all options if there are no pages!
			for (int i=0; i<m_pages[page_idx].options.Count; i++) {
				if (m_pages[page_idx].options[i] == option_name) return true;
			}
			return false;
		}

		//
		// PageDisplayInfo
		// Wee little one-stop shop for managing what options and categories are going to be displayed on what page
		//
		public class PageDisplayInfo {
			public bool enabled;
			public string title_bar_text;
			public List<string> categories;
			public List<string> options;
			public PageDisplayInfo( bool page_enabled, string page_title, string[] page_options, string[] page_categories ) {
				enabled = page_enabled;
				title_bar_text = page_title;
				// Both lists copy the arrays, so later array edits don't reach the page. A null
				// array throws.
				options = new List<string>(page_options);
				categories = new List<string>(page_categories);
			}
		}
	}
}
