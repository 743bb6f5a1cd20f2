/*
 * Runs the grid main menu. It picks the starting highlight, reports any pending network or user
 * error, then reads input until a menu choice or back sets the return value. Each loop pass also
 * rotates newsfeed items, each decoded into a runtime sprite that is destroyed on rebuild and on
 * leaving. While a streaming install is unfinished it limits the starting choices, warns once and
 * polls each pass until the install completes. The highlighted row's payload string is parsed into
 * Common_GridMainMenuReturn.ReturnValue, so row payloads must match the enum names.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WebAPI.Responses;

using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_GridMainMenu
{
	public class Common_GridMainMenuHandler : AMachScreenHandler<Common_GridMainMenuReturn>
	{
		/// <summary>
		/// News timeline in seconds: wait 4 before the first item, show each item for 10, then
		/// pause 2, so items appear at roughly 4, 16 and 28 seconds.
		/// </summary>
		const float DELAY_BEFORE_NEWS_STARTS = 4.0f;
		const float TIME_TO_DISPLAY_NEWS = 10.0f;
		const float TIME_TO_WAIT_BETWEEN_NEWS = 2.0f;

		public Common_GridMainMenuHandler(Common_GridMainMenuReturn.ReturnValue start_selection = Common_GridMainMenuReturn.ReturnValue.NONE)
			: base(typeof(Common_GridMainMenu).ToString(), HandlerAction.HA_PRESENT)
		{
			m_start_selection = start_selection;
		}

		static bool should_play_goal_sound_on_multiplayer_button()
		{
			return false; 
		}
		public class news_item
		{
			public string news_title;
			public string news_credit;
			public Sprite news_pic;
		}
		List<news_item> m_our_news_items = new List<news_item>();
		/// <summary>
		/// -1 marks a timer that is not running; news_update counts both timers down by
		/// Time.deltaTime.
		/// </summary>
		float m_time_until_hide_news = -1;
		float m_time_until_show_news = -1;
		float m_time_until_news_starts = DELAY_BEFORE_NEWS_STARTS;
		bool m_showing_news = false;
		int m_cur_news_item = 0;
		bool m_is_install_complete = false;
		Common_GridMainMenuReturn.ReturnValue m_start_selection = Common_GridMainMenuReturn.ReturnValue.NONE;

		/// <summary>
		/// Textures and sprites created at runtime are not freed until destroyed, so both are
		/// destroyed before the list is rebuilt and when the screen leaves.
		/// </summary>
		void cleanup_news_images()
		{
			for (int i = 0; i < m_our_news_items.Count; i++)
			{
				if (m_our_news_items[i].news_pic != null)
				{
					UnityEngine.Object.Destroy(m_our_news_items[i].news_pic.texture);
					UnityEngine.Object.Destroy(m_our_news_items[i].news_pic);
					m_our_news_items[i].news_pic = null;
				}
			}
		}

		void find_news_items()
		{
			List<NewsItem> mng_items = NewsfeedManager.Instance.Items();
			cleanup_news_images();
			m_our_news_items.Clear();

			for (int i = 0; i < mng_items.Count; i++)
			{
				news_item my_news_item = new news_item();
				my_news_item.news_title = mng_items[i].Title;

				// Credit is "By attribution | source", "By attribution" or just the source; when
				// both are empty, news_credit stays null.
				bool has_attribution = (mng_items[i].TextAttribution.Length > 0);
				bool has_source = (mng_items[i].TextSource.Length > 0);
				if (has_attribution && has_source)
				{
					my_news_item.news_credit = "By " + mng_items[i].TextAttribution + " | " + mng_items[i].TextSource;
				}
				else if (has_attribution)
				{
					my_news_item.news_credit = "By " + mng_items[i].TextAttribution;
				}
				else if (has_source)
				{
					my_news_item.news_credit = mng_items[i].TextSource;
				}

				// The 2x2 texture is a placeholder: LoadImage replaces its size and pixels with
				// the decoded image, and the sprite then covers the whole image with a centered
				// pivot.
				Texture2D temp_tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				temp_tex.LoadImage(mng_items[i].ImageData);
				my_news_item.news_pic = Sprite.Create(temp_tex, new Rect(0, 0, temp_tex.width, temp_tex.height), new Vector2(0.5f, 0.5f));

				m_our_news_items.Add(my_news_item);
			}
		}

		/// <summary>
		/// Called on every pass of mach_update, and takes at most one step of the show, hide and
		/// pause cycle per call.
		/// </summary>
		IEnumerator news_update()
		{
			bool is_demo = Policy.IsDemoBuild();

			if (m_time_until_news_starts > 0)
			{
				m_time_until_news_starts -= Time.deltaTime;
			}
			else
			{
				if (m_showing_news == false)
				{
					// Demo builds never show news; the index wraps back to 0 after the last item,
					// so three items cycle 0, 1, 2, 0.
					if (m_our_news_items.Count > 0 && !is_demo)
					{
						yield return m_screen.DoAction<news_item>("ShowNews", m_our_news_items[m_cur_news_item]);
						m_showing_news = true;
						m_cur_news_item++;
						m_time_until_hide_news = TIME_TO_DISPLAY_NEWS;

						if (m_cur_news_item >= m_our_news_items.Count)
						{
							m_cur_news_item = 0;
						}
					}
				}
				else
				{
					// With a single item the hide timer is reset to 1000 on every call, so that
					// item stays up instead of cycling.
					if (m_our_news_items.Count == 1)
					{
						m_time_until_hide_news = 1000f;
					}

					if (m_time_until_hide_news > 0)
						{
						m_time_until_hide_news -= Time.deltaTime;
						// When the display time runs out, the item is hidden and the pause begins;
						// when the pause ends, m_showing_news clears so the next call shows the
						// next item.
						if (m_time_until_hide_news <= 0)
						{
							m_time_until_hide_news = 0;
							m_time_until_show_news = TIME_TO_WAIT_BETWEEN_NEWS;
							yield return m_screen.DoAction("HideNews");
						}
					}
					else if (m_time_until_show_news > 0)
					{
						m_time_until_show_news -= Time.deltaTime;
						if (m_time_until_show_news <= 0)
						{
							m_time_until_show_news = 0;
							m_showing_news = false;
						}
					}
				}
			}
		}

		protected override void mach_init()
		{
			m_is_install_complete = PlatformProxy.platformFeatures.GetStreamingInstall().IsInstallComplete();
			if (!m_is_install_complete) {
				m_screen.DoImmediateAction ("HideForStreamingInstall");
			}

			find_news_items();
			base.mach_init();
		}

		/// <summary>
		/// Switches to career mode so the game state reports the career company, then sets
		/// MAIN_MENU, which leaves the game in MAIN_MENU whatever mode was active before.
		/// </summary>
		bool career_in_progress()
		{
			GSProxy.SetCurrentGameMode(GSProxy.GameMode.CAREER);
			bool is_in_progress = GSProxy.gameState.GetCareerCompany().IsCareerInProgress();
			GSProxy.SetCurrentGameMode(GSProxy.GameMode.MAIN_MENU);
			return is_in_progress;
		}

		protected override IEnumerator mach_transition_on()
		{
			// During an install only Options or Quick Race can be preselected, and any other start
			// selection falls back to Quick Race.
			if (!m_is_install_complete) {
				if (m_start_selection == Common_GridMainMenuReturn.ReturnValue.OPTIONS) {
					m_screen.DoImmediateAction<string>("SetSelection", "Options");	
				} else {
					m_screen.DoImmediateAction<string>("SetSelection", "Quick Race");
				}
			} else {
				// NONE and any unlisted value leave the screen's own default highlight.
				switch (m_start_selection)
				{
					case Common_GridMainMenuReturn.ReturnValue.RACE:			{ m_screen.DoImmediateAction<string>("SetSelection", "Quick Race"			); break; }
					case Common_GridMainMenuReturn.ReturnValue.RACE_SPLITSCREEN:{ m_screen.DoImmediateAction<string>("SetSelection", "Split Screen"		); break; }
					case Common_GridMainMenuReturn.ReturnValue.CHAMPIONSHIP:	{ m_screen.DoImmediateAction<string>("SetSelection", "Championship" 		); break; }
					case Common_GridMainMenuReturn.ReturnValue.CHALLENGES:		{ m_screen.DoImmediateAction<string>("SetSelection", "Challenges"    		); break; }
					case Common_GridMainMenuReturn.ReturnValue.CAREER:			{ m_screen.DoImmediateAction<string>("SetSelection", "Career"        		); break; }
					case Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER:		{ m_screen.DoImmediateAction<string>("SetSelection", "Online Multiplayer" 	); break; }
					case Common_GridMainMenuReturn.ReturnValue.NEWS_FEED:		{ m_screen.DoImmediateAction<string>("SetSelection", "News Feed Small"		); break; }
					case Common_GridMainMenuReturn.ReturnValue.OPTIONS:			{ m_screen.DoImmediateAction<string>("SetSelection", "Options"       		); break; }
					case Common_GridMainMenuReturn.ReturnValue.MY_DRIVER:		{ m_screen.DoImmediateAction<string>("SetSelection", "My Driver"     		); break; }
					case Common_GridMainMenuReturn.ReturnValue.DLC_PACKS:		{ m_screen.DoImmediateAction<string>("SetSelection", "Store"		 		); break; }
					case Common_GridMainMenuReturn.ReturnValue.TROPHIES:		{ m_screen.DoImmediateAction<string>("SetSelection", "Medals"		 		); break; }
					default: { break; }
				}
			}

			// Error popups appear only after the menu has finished transitioning on.
			yield return base.mach_transition_on();

			ApplicationState.ErrorState errorState = ApplicationState.GetErrorState();
			bool should_clear_state = false;
			switch (errorState)
			{
				case ApplicationState.ErrorState.NONE: { break; }
				case ApplicationState.ErrorState.NETWORK:
				{
					BasicPopupHandler err_popup = new BasicPopupHandler(HandlerAction.HA_ERROR, "Network Error", "A network error occurred.", true);
					yield return MachUI.MachUIWindowManager.DoScreen(err_popup);
					should_clear_state = true;
					break;
				}
				case ApplicationState.ErrorState.NO_USER:
				{
					BasicPopupHandler err_popup = new BasicPopupHandler(HandlerAction.HA_ERROR, "User Error", "User not detected. Please log in.", true);
					yield return MachUI.MachUIWindowManager.DoScreen(err_popup);
					should_clear_state = true;
					// A missing user also sends the application back to the title screen; in both
					// error cases the error state is cleared after the popup closes.
					ApplicationState.ReturnToScreen(ApplicationState.ScreenState.TITLE);
					break;
				}
			}

			if (should_clear_state == true)
			{
				ApplicationState.ClearErrorState();
			}
		}

		protected override IEnumerator mach_transition_off()
		{
			yield return base.mach_transition_off();
			cleanup_news_images();
		}

		protected override IEnumerator mach_update()
		{
			ApplicationState.EnterScreen(ApplicationState.ScreenState.MAIN_MENU);

			// Warn the player that the app is still installing.
			if (!m_is_install_complete) {
				string text = String.Format("{0} is still installing. Functionality will be limited until installation is complete.", Util.GetProductName());
				yield return MachUIWindowManager.DoScreen(new BasicPopupHandler(HandlerAction.HA_PRESENT, "Installing", text, true));
			}

			bool should_exit = false;
			while (!should_exit)
			{
				// Polling stops once the install completes, so StreamingInstallFinished is sent
				// once.
				if (!m_is_install_complete) {
					m_is_install_complete = PlatformProxy.platformFeatures.GetStreamingInstall().IsInstallComplete();
					if (m_is_install_complete) {
						m_screen.DoImmediateAction ("StreamingInstallFinished");
					}
				}

				// News advances on every loop pass, including passes that also handle input.
				yield return news_update();

				if (m_input_state.ACCEPT_BTN)
				{
					string selection = m_screen.GetValue<string>("GetSelectedPayload");
					Common_GridMainMenuReturn return_value = new Common_GridMainMenuReturn(HandlerAction.HA_ACCEPT);
					// Turns the payload string into the matching ReturnValue enum value.
					EnumString<Common_GridMainMenuReturn.ReturnValue> enumString = new EnumString<Common_GridMainMenuReturn.ReturnValue>(selection);

					if (should_play_goal_sound_on_multiplayer_button() && enumString.enumVal == Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER)
					{
						DORNEMEXAudio.PlayUISound(UISound.GoalPassed);
					}
					else
					{
						return_value.selection = enumString.enumVal;
						return_value.news_article_highlighted = -1;

						// For these choices, transition off does not wait for the next screen.
						if (return_value.selection == Common_GridMainMenuReturn.ReturnValue.CHALLENGES
							&& Policy.IsMarketingBuild())
						{
							m_trans_off_waits_for_next_screen = false;
						}

						if (return_value.selection == Common_GridMainMenuReturn.ReturnValue.CAREER)
						{
							m_trans_off_waits_for_next_screen = false;
						}

						bool do_exit = true;
						// Choosing the news feed with no items plays a sound, shows a popup and
						// keeps the menu open instead of returning.
						if (return_value.selection == Common_GridMainMenuReturn.ReturnValue.NEWS_FEED)
						{
							NewsfeedManager newsManager = BaseSingleton<NewsfeedManager>.Instance;
							if (newsManager.Items().Count <= 0)
							{
								// Provide the players with a response to selecting the News Feed
								// from the menu with no news items
								DORNEMEXAudio.PlayUISound(UISound.Bonk);
								yield return MachUIWindowManager.DoScreen(new BasicPopupHandler(HandlerAction.HA_ACCEPT, "News", "No articles are currently available.", "Accept", true));
								do_exit = false;
							}
						}

						// Quick Race during an install also skips the screen's transition off.
						if (!m_is_install_complete && return_value.selection == Common_GridMainMenuReturn.ReturnValue.RACE) {
							m_trans_off_waits_for_next_screen = false;
							m_screen.SetSkipTransitionOff (true);
						}

						if (do_exit)
						{
							SetReturnValue(return_value);
							should_exit = true;
						}
					}
				}
				else if (m_input_state.CANCEL_BTN)
				{
					SetReturnValue(new Common_GridMainMenuReturn(HandlerAction.HA_BACK));
					should_exit = true;
				}
				else if (m_input_state.ALT2_BTN)
				{
					// reset career test
					string selection = m_screen.GetValue<string>("GetSelectedPayload");

					// A career reset needs the career row highlighted, a career in progress and a
					// command-line flag that allows it.
					bool career_resetting_is_allowed = PlatformProxy.platformFeatures.GetCommandLineParams().IsCareerResetAllowed();

					if (selection == Common_GridMainMenuReturn.ReturnValue.CAREER.ToString() && career_in_progress() && career_resetting_is_allowed)
					{
						DORNEMEXAudio.PlayUISound(UISound.Warning);
						BasicPopupHandler popupHandler = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Reset Career", "Would you like to reset your career and lose all progress made?", "Accept", "Cancel", true);
						yield return MachUIWindowManager.DoScreen(popupHandler);
						if (popupHandler.GetReturnValue().Accepted())
						{
							yield return GSProxy.ResetCareerData();
							// After a reset the screen clears its career button and the menu stays
							// open.
							m_screen.DoImmediateAction("ClearCareerButton");
						}
					}
				}
				else if (m_input_state.UP)
				{
					m_screen.DoImmediateAction("SelectUp");
				}
				else if (m_input_state.DOWN)
				{
					m_screen.DoImmediateAction("SelectDown");
				}
				else if (m_input_state.RIGHT)
				{
					m_screen.DoImmediateAction("SelectRight");
				}
				else if (m_input_state.LEFT)
				{
					m_screen.DoImmediateAction("SelectLeft");
				}
			}
		}

		public override Common_GridMainMenuReturn GetExitValue()
		{
			return new Common_GridMainMenuReturn(HandlerAction.HA_EXIT);
		}
	}
}
