/*
 * Drives the track-selection screen's visuals for its handler. mach_init binds message names to
 * private methods, and the handler sends those names to build the track menu, move the selection,
 * fill the event panel and run the count and medal animations. Each menu element carries its
 * TrackId and a locked flag. update_button_prompts reads that flag after every build or move to
 * switch the store, accept and lock displays. SetEventDisplay keeps two flags between calls, so
 * medal animations play only when the trophy state changes from one displayed track to the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX;
using DORNEMEX.TrackData;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using System;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using DORNEMEX.UI;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using UnityEngine.Serialization;

namespace DORNEMEX.UI.Screens.Common_TrackSelection
{
	public class Common_TrackSelection : AMachScreen
	{
		[SerializeField] private CountBox m_races_box;
		[SerializeField] private CountBox m_wins_box;
		[SerializeField] private GameObject m_button_to_dupe;
		[SerializeField] private TrackSelectionVerticalMenuController m_track_menu;
		[SerializeField] private GameObject m_track_display;
		[SerializeField] private TrackInfoDisplay m_track_info;
		[SerializeField] private SpriteCrossFade m_track_logo;
		[SerializeField] private TextMeshProCrossFade m_track_name;
		[SerializeField] private TextMeshProCrossFade m_trophy_level_text;
		[SerializeField] private SpriteCrossFade m_trophy_level_graphic;
		[SerializeField] private TrophyLevels m_trophy_levels;
		[SerializeField] private ButtonPrompt m_cycle_event_display;
		[SerializeField] private GameObject m_player_chooses_capsule;
		[SerializeField] private TextMeshProUGUI m_player_chooses_text;
		[SerializeField] private ButtonPrompt m_settings_button;
		[SerializeField] private ButtonPrompt m_competition_button;
		[SerializeField] private GameObject m_button_prompt_controller;
		[SerializeField] private SpriteCrossFade m_track_screenshot;
		[SerializeField] private TrackSelectionPictures m_track_pictures;
		[SerializeField] private ButtonPrompt m_store_button;
		[SerializeField] private ButtonPrompt m_accept_button;
		[SerializeField] private Animator m_lock_anim;
		[SerializeField] private Animator m_track_stats_anim;
		[SerializeField] private Animator m_old_track_image_anim;
		[SerializeField] private Animator m_new_track_image_anim;
		const bool IS_NOT_LOOPING = false;
		const string MEDAL_PRESENT_ANIM = "MedalPresent";
		const string MEDAL_UNPRESENT_ANIM = "MedalUnpresent";
		const string MEDAL_WON_NEW_MEDAL_PRESENT_ANIM = "TrackStatsWonNewMedalPresent";
		const string HIDE_MEDAL_ANIM = "TrackStatsHideMedal";
		/// <summary>
		/// Hashed once so Animator.Play can be called by id whenever the track screenshot changes.
		/// </summary>
		private int zoom_track_anim = Animator.StringToHash("TrackImagePresenter_Zoom");

		/// <summary>
		/// Trophy state of the last track shown by SetEventDisplay. It starts false, so the first
		/// displayed track that has a trophy triggers the present animation.
		/// </summary>
		private bool m_previous_track_had_trophy = false;
		/// <summary>
		/// Stays false until SetEventDisplay has filled the panel once. While it is false, any
		/// medal animation is jumped to its end, so the screen opens already in its final state.
		/// </summary>
		private bool m_first_time_anim_played = false;

		/// <summary>
		/// Category that SortByRankingCategory reads. get_top_drivers sets it just before sorting,
		/// because a Comparison delegate cannot take an extra argument.
		/// </summary>
		DriverRankingCategory m_driver_ranking_cat = DriverRankingCategory.DRC_SPEEDWAY;

		/// <summary>
		/// Last lock state that was animated, so ShowLock or HideLock runs only when the selected
		/// track's locked flag actually changes.
		/// </summary>
		private bool lock_is_visible = false;

		private void update_text(UpdateTextParams text_params)
		{
			text_params.txt.text = text_params.txtVal;
		}

		private void ShowButtonPrompts(bool show)
		{
			m_button_prompt_controller.SetActive(show);
		}

		private TrackId GetSelectedTrackId()
		{
			return m_track_menu.GetSelectedPayload<TrackId>();
		}

		private bool GetSelectedTrackIsLocked()
		{
			// The locked flag is the bool stored in the selected data element, which
			// make_data_element sets from its locked argument.
			return m_track_menu.GetDataElement(m_track_menu.GetCurrentSelectedID()).GetBool();
		}

		private IEnumerator CountUpRaces(CountUpParams count_races_params)
		{
			yield return m_races_box.CountUp(count_races_params.fromCount, count_races_params.toCount, m_anim_system);
		}

		private IEnumerator CountUpWins( CountUpParams count_wins_params)
		{
			yield return m_wins_box.CountUp(count_wins_params.fromCount, count_wins_params.toCount, m_anim_system, false);
		}

		/// <summary>
		/// Called after every menu build or move. The store prompt appears only for a locked track
		/// on a platform with a marketplace, and accept appears only for an unlocked track, so a
		/// locked track on a platform without a store shows neither.
		/// </summary>
		private void update_button_prompts()
		{
			var track_locked = GetSelectedTrackIsLocked();
			var show_store = track_locked && CommonPlatformUtils.PlatformHasMarketplace();
			m_store_button.gameObject.SetActive(show_store);
			m_accept_button.gameObject.SetActive(!track_locked);
			
			if (lock_is_visible != track_locked)
			{
				var lock_anim = new DORNEMEXAnimator(m_lock_anim, track_locked ? "ShowLock" : "HideLock", false);
				m_anim_system.PlayDecoration(lock_anim);
				lock_is_visible = track_locked;
			}
		}

		private void SelectUp()
		{
			m_track_menu.SelectUp();
			update_button_prompts();
		}

		private void SelectDown()
		{
			m_track_menu.SelectDown();
			update_button_prompts();
		}

		/// <summary>
		/// Sorts by ascending rank in m_driver_ranking_cat, then by last name. Example: ranks 3 and
		/// 7 give -4, so a sorts before b. Equal ranks fall back to string.Compare on lastName.
		/// </summary>
		public int SortByRankingCategory(IPersona a, IPersona b)
		{
			int rank = a.aiSkill.GetRank(m_driver_ranking_cat) - b.aiSkill.GetRank(m_driver_ranking_cat);
			if (rank != 0)
			{
				return rank;
			}
			return string.Compare(a.lastName, b.lastName);
		}

		/// <summary>
		/// Builds a five-line numbered list of the best-ranked unlocked personas. Each line starts
		/// with the style supplier's number font tag and position, then the text font tag, then
		/// first and last name and a newline.
		/// </summary>
		string get_top_drivers(DriverRankingCategory ranking_category)
		{
			m_driver_ranking_cat = ranking_category;
			var sorted = PersonaUtil.FilterLockedPersonas(GameDataManager.GetLeagueData().personaList);
			sorted.Sort(SortByRankingCategory);
			string str = "";

			// Reads sorted[0] through sorted[4] directly, so the filtered list needs at least five
			// personas.
			for (int i = 0; i < 5; ++i)
			{
				str += MachStyleSupplier.numberedListNumberFont + (i + 1).ToString() + " ";
				str += MachStyleSupplier.numberedListTextFont + sorted[i].firstName + " " + sorted[i].lastName + "\n";
			}

			return str;
		}

		/// <summary>
		/// A null eventInfo hides the whole track panel and returns. The handler sends default
		/// params, which have no event, when the selected track is not in its list. Otherwise every
		/// widget is refreshed, with a cross-fade when animateNewEvent is set.
		/// </summary>
		private void SetEventDisplay(EventDisplayParams event_display_params)
		{
			// The event cycle prompt is hidden on every call, whatever the event.
			m_cycle_event_display.gameObject.SetActive(false);
			if (event_display_params.eventInfo == null)
			{
				m_track_display.SetActive(false);
				return;
			}

			m_track_display.SetActive(true);

			m_races_box.SetCount(event_display_params.raceCount, "Race", event_display_params.animateNewEvent);
			m_wins_box.SetCount(event_display_params.winCount, "Win", event_display_params.animateNewEvent);

			m_track_name.SetNewText(event_display_params.eventInfo.track.fullName, event_display_params.animateNewEvent);
			m_track_logo.SetNewImage(event_display_params.eventInfo.track.logoTexture, event_display_params.animateNewEvent);

			var current_league_id = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().id;
			// The lap count comes from the current race-length setting applied to this event, and
			// only the main event's laps are shown.
			var race_length_info = TrackSettingsConfig.GetRaceLengthInfo(GSProxy.gameState.GetTrackSettingsData().raceLength);
			var lapsInEvent = race_length_info.GetLapCountForEvent(event_display_params.eventInfo).GetMainEventLaps();
			m_track_info.SetData(event_display_params.eventInfo.track.trackMapData.GetSprite(),
				event_display_params.eventInfo.track.location,
				event_display_params.eventInfo.track.trackLength,
				lapsInEvent,
				event_display_params.eventInfo.track.trackBankingType,
				0,
				event_display_params.eventInfo.timeOfDay,
				current_league_id,
				event_display_params.eventInfo.track.IsRecommendedForLeague(current_league_id),
				true);

			// Records are read at difficulty slot 0, the same slot the handler's
			// get_current_track_record uses.
			var difficulty = 0;
			var cur_rec = GSProxy.playerState.GetTrackRecord(current_league_id, 
				event_display_params.eventInfo.track.id, difficulty);
			var trophy_level = cur_rec.HighestWinLevelRecorded() + 1; // Need to add 1 to convert between index and text
			// A negative highest level means no win, giving trophy_level 0 and the text None.
			// Example: a highest level of 2 gives trophy_level 3 and the display text of
			// AIFactorType 2.
			var trophy_won = trophy_level > 0;
			var trophy_text = trophy_won ? TrackSettingsConfig.GetAIFactorInfo((TrackSettingsConfig.AIFactorType)(trophy_level - 1)).displayText : "None";
			m_trophy_level_text.SetNewText(trophy_text, event_display_params.animateNewEvent);
			m_trophy_level_graphic.SetNewImage(trophy_won ? m_trophy_levels.GetMaxWinTrophy() : m_trophy_levels.GetHaveNotRacedTrophy(), event_display_params.animateNewEvent);

			// The medal animates only when the trophy state differs from the previous track's. On
			// the very first display the animation is skipped to its end instead of being seen.
			if (trophy_won && !m_previous_track_had_trophy)
			{
				var anim = new DORNEMEXAnimator(m_track_stats_anim, MEDAL_PRESENT_ANIM, IS_NOT_LOOPING);
				m_anim_system.PlayDecoration(anim);		
				if (!m_first_time_anim_played)
				{
					anim.SkipToEnd();
				}
			}
			else if (!trophy_won && m_previous_track_had_trophy)
			{
				var anim = new DORNEMEXAnimator(m_track_stats_anim, MEDAL_UNPRESENT_ANIM, IS_NOT_LOOPING);
				m_anim_system.PlayDecoration(anim);
				if (!m_first_time_anim_played)
				{
					anim.SkipToEnd();
				}
			}

			m_previous_track_had_trophy = trophy_won;

			// The screenshot panel is optional. Without pictures assigned, the screenshot is left
			// as it is.
			if (m_track_pictures != null)
			{
				var image = m_track_pictures.GetTrackImage(event_display_params.eventInfo.track.id, event_display_params.eventInfo.timeOfDay);
				bool new_image_set = m_track_screenshot.SetNewImage(image, event_display_params.animateNewEvent);

				// When the image really changes, the outgoing image's animator resumes the zoom
				// where the visible one had reached and the incoming one restarts at 0, so the
				// zoom does not jump during the cross-fade.
				if (new_image_set)
				{
					m_old_track_image_anim.Play(zoom_track_anim, 0, m_new_track_image_anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
					m_new_track_image_anim.Play(zoom_track_anim, 0, 0);
				}
			}
			// The early return for a null event leaves this false, so the skip-to-end behaviour
			// carries over to the first real display.
			m_first_time_anim_played = true;
		}

		/// <summary>
		/// The label is passed as both the first and second text. The payload holds the TrackId
		/// that GetSelectedTrackId reads back.
		/// </summary>
		private TrackSelectDataElement make_data_element(TrackId payload, string label, string rname, bool locked)
		{
			var data = new TrackSelectDataElement(label, label, rname, locked);
			data.SetPayload(payload);
			return data;
		}

		/// <summary>
		/// Alphabetical order on labels with every '*' removed, so a starred name sorts as if
		/// unstarred.
		/// </summary>
		int track_button_data_sort_fn(IMachMenuButtonDisplayable a, IMachMenuButtonDisplayable b) 
		{ 
		    var b1 = a.GetLabel().Replace("*", "");
			var b2 = b.GetLabel().Replace("*", "");
		    return string.Compare(b1, b2);
		}

		private void ShowCompetitionButton(bool show)
		{
			m_competition_button.gameObject.SetActive(show);
		}

		private void HideMedal()
		{
			var hideMedal = new DORNEMEXAnimator(m_track_stats_anim, HIDE_MEDAL_ANIM, IS_NOT_LOOPING);
			m_anim_system.PlayDecoration(hideMedal);
		}

		private IEnumerator ShowNewMedalWon()
		{
			var animClip = new DORNEMEXAnimator(m_track_stats_anim, MEDAL_WON_NEW_MEDAL_PRESENT_ANIM, IS_NOT_LOOPING);
			yield return m_anim_system.PlayTransition(animClip, false);
		}

		/// <summary>
		/// Dims the menu to half opacity rather than disabling it. ShowTrackButtons and
		/// SetTrackButtons restore full opacity.
		/// </summary>
		private void HideTrackButtons()
		{
			m_track_menu.GetComponent<CanvasGroup>().alpha = .5f;
			
		}

		private void ShowTrackButtons()
		{
			m_track_menu.GetComponent<CanvasGroup>().alpha = 1f;
		}

		/// <summary>
		/// Builds one data element and one cloned button per track, then sorts the elements and
		/// hands them to the menu. The selected id is captured before sorting; index i is valid
		/// there because track_data is appended in tlist order. If no track matches selectedTrack,
		/// the first element after sorting is selected.
		/// </summary>
		private void SetTrackButtons(TrackButtonCreationParams tbcParams)
		{
			var track_data = new List<TrackSelectDataElement>(tbcParams.tlist.Count);
			m_track_menu.GetComponent<CanvasGroup>().alpha = 1f;
			string sel_track = null;

			for (int i = 0; i < tbcParams.tlist.Count; ++i)
			{
				var ti = tbcParams.tlist[i].trackInfo;
				var fileName = "";
				// Only non-release builds pass the resource id as the element's extra text;
				// release builds pass an empty string.
				if (!Policy.IsReleaseBuild())
					fileName = ti.resourceId;
				// A track counts as locked when none of its events are unlocked.
				bool isLocked = !tbcParams.tlist[i].AreAnyEventsUnlocked();
				
				track_data.Add(make_data_element(ti.id, ti.trackName, fileName, isLocked));
				if (tbcParams.tlist[i].trackInfo.id == tbcParams.selectedTrack)
				{
					sel_track = track_data[i].GetId();
				}

				var track_btn = Instantiate(m_button_to_dupe);
				m_track_menu.AddButton(track_btn, 20f);
			}

			track_data.Sort(track_button_data_sort_fn);

			if (sel_track == null)
			{
				sel_track = track_data[0].GetId();
			}

			m_track_menu.Initialize(track_data, sel_track, m_anim_system);
			
			// Refreshes the prompts and lock for whichever element Initialize selected.
			update_button_prompts();
		}

		/// <summary>
		/// These message names are the ones the handler sends. Immediate actions run synchronously,
		/// RegisterAction entries are coroutines the handler can yield on, and requests return
		/// values through GetValue.
		/// </summary>
		protected override void mach_init()
		{
			m_msg_handler_registry.RegisterAction("OnInteract", m_track_menu.Interact);
			m_msg_handler_registry.RegisterImmediateAction<TrackButtonCreationParams>("SetTrackButtons", SetTrackButtons);
			m_msg_handler_registry.RegisterImmediateAction("HideMedal", HideMedal);
			m_msg_handler_registry.RegisterAction("ShowNewMedalWon", ShowNewMedalWon);
			m_msg_handler_registry.RegisterImmediateAction("HideTrackButtons", HideTrackButtons);
			m_msg_handler_registry.RegisterImmediateAction("ShowTrackButtons", ShowTrackButtons);
			
			m_msg_handler_registry.RegisterRequest<TrackId>("GetSelectedTrackId", GetSelectedTrackId);
			m_msg_handler_registry.RegisterRequest<bool>("GetSelectedTrackIsLocked", GetSelectedTrackIsLocked);

			m_msg_handler_registry.RegisterImmediateAction<EventDisplayParams>("SetEventDisplay", SetEventDisplay);
			m_msg_handler_registry.RegisterAction<CountUpParams>("CountUpRaces", CountUpRaces);
			m_msg_handler_registry.RegisterAction<CountUpParams>("CountUpWins", CountUpWins);

			m_msg_handler_registry.RegisterImmediateAction("SelectUp", SelectUp);
			m_msg_handler_registry.RegisterImmediateAction("SelectDown", SelectDown);

			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowSplitScreen", show_split_screen_displays);
			m_msg_handler_registry.RegisterImmediateAction<int>("SetPlayerNumber", set_split_screen_title);

			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowButtonPrompts", ShowButtonPrompts);
			m_msg_handler_registry.RegisterImmediateAction<bool>("ShowCompetitionButton", ShowCompetitionButton);
		}

		private void show_split_screen_displays(bool is_visible)
		{
			// Only the settings prompt text changes with split-screen mode.
			m_settings_button.SetButtonPromptText(is_visible ? "Split Screen Settings" : "Quick Race Settings");
		}

		private void set_split_screen_title(int player_idx)
		{
			m_player_chooses_capsule.SetActive(true);
			// player_idx is zero-based, so 0 shows "Player 1 Chooses".
			m_player_chooses_text.text = "Player " + (player_idx + 1).ToString() + " Chooses";
		}
	}
}
