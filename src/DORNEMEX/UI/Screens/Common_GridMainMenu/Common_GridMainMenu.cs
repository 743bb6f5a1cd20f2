/*
 * Runs the main menu screen as a grid of buttons, with career, quick race, championship,
 * multiplayer and medal stats beside it. mach_init builds one data element per button and
 * registers the message handlers the screen's handler drives. It fills the stat panels and then
 * decides which buttons are enabled, disabled or hidden. Later messages for streaming install,
 * career clearing, selection and news reuse that same visibility logic. Career and championship
 * queries briefly switch the shared GSProxy game mode and always set it back to MAIN_MENU before
 * returning. The reset-career prompt is recomputed after every selection move.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

using DORNEMEX.Types;
using DORNEMEX.GameState;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Common_GridMainMenu
{
    /// <summary>
    /// Mach screen that displays to the player a list of menu items.
    /// </summary>
    public class Common_GridMainMenu : AMachScreen
    {
        #region Inspector Variables

        /// <summary>
        /// Grid that owns every menu button; all other methods address buttons by the string ids
        /// given in mach_init, so those ids must match exactly.
        /// </summary>
        [SerializeField]
        private GridMenuController m_main_menu;

        /// <summary>
        /// News containers are switched off in mach_init and on by show_news_item; null entries are
        /// skipped.
        /// </summary>
        [SerializeField]
        private GameObject[] m_news_boxes;

        [SerializeField]
        private TextMeshProUGUI[] m_news_title;

        /// <summary>
        /// Each animator plays the news transition only while its GameObject is active in the
        /// hierarchy.
        /// </summary>
        [SerializeField]
        private Animator[] m_news_animator;

        [SerializeField]
        private GameObject m_career_stats_container;

        [SerializeField]
        private GameObject m_career_star_container;

        [SerializeField]
        private TextMeshProUGUI m_career_season_stat;

        [SerializeField]
        private TextMeshProUGUI m_career_progress_stat;

        [SerializeField]
        private FillBar m_career_progress_fill_bar;

        [SerializeField]
        private TextMeshProUGUI m_career_stars_stat;

        [SerializeField]
        private TextMeshProUGUI m_championship_seasons_stat;

        [SerializeField]
        private TextMeshProUGUI m_qr_wins_stat;

        [SerializeField]
        private TextMeshProUGUI m_qr_toptens_stat;

        [SerializeField]
        private TextMeshProUGUI m_qr_races_stat;

        [SerializeField]
        private TextMeshProUGUI m_multiplayer_stat;

        [SerializeField]
        private TextMeshProUGUI m_medals_stat;

        [SerializeField]
        private TextMeshProUGUI user_label;

        [SerializeField]
        private ButtonPrompt m_reset_career_prompt;

        #endregion

        #region Private Variables
        /// <summary>
        /// Resolved in mach_init from the UI attach point, so mach_init must run before
        /// mach_transition_on uses it.
        /// </summary>
        private ScreenFader m_darkener = null;

        /// <summary>
        /// True when a career is in progress and can be reset; it gates the reset-career prompt and
        /// is cleared by clear_career_button.
        /// </summary>
        private bool m_can_clear_career;

        /// <summary>
        /// Set by show_news_item and cleared by hide_news_item; mach_transition_off reads it to
        /// decide whether the fast news exit animation is needed.
        /// </summary>
        private bool m_news_is_shown;
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false, so every caller takes the branch that keeps the Career button shown.
        /// </summary>
        private bool making_snapshot_build()
        {
            return false;
        }

        /// <summary>
        /// Both the policy and the platform marketplace must allow the store; the policy is checked
        /// first, so the marketplace is not queried when the policy says no.
        /// </summary>
        private bool is_store_enabled()
        {
            if (!Policy.IsStoreEnabled())
            {
                return false;
            }

            return PlatformProxy.platformUserFeatures.GetMarketplace().MarketplaceIsEnabled();            
        }

        /// <summary>
        /// Shared hook after each selection move, so the reset prompt follows the cursor.
        /// </summary>
        private void update_after_input()
        {
            update_reset_career_prompt();
        }

        private void update_reset_career_prompt()
        {
            // Payloads hold enum names made with ToString in mach_init, so the string compare
            // works; for example a cursor on Quick Race carries "RACE", which is not "CAREER", so
            // the prompt is hidden even with a career in progress.
            bool career_button_enabled = m_can_clear_career && m_main_menu.GetSelectedPayload<string>() == Common_GridMainMenuReturn.ReturnValue.CAREER.ToString();
            m_reset_career_prompt.ShowImageAndText(career_button_enabled);
        }

        /// <summary>
        /// The four move helpers are registered as immediate actions; each one moves the grid
        /// cursor and then refreshes the prompt.
        /// </summary>
        private void select_up()
        {
            m_main_menu.SelectUp();
            update_after_input();
        }

        private void select_down()
        {
            m_main_menu.SelectDown();
            update_after_input();
        }

        private void select_right()
        {
            m_main_menu.SelectRight();
            update_after_input();
        }

        private void select_left()
        {
            m_main_menu.SelectLeft();
            update_after_input();
        }

        /// <summary>
        /// Marks news as shown, turns on the boxes, writes the title text and starts the
        /// transition-on animation. The boxes are activated first, so animators placed under them
        /// can pass the activeInHierarchy check. The coroutine ends at once; the animations run
        /// through m_anim_system.
        /// </summary>
        private IEnumerator show_news_item(Common_GridMainMenuHandler.news_item item_to_display)
        {
            m_news_is_shown = true;

            for (int idx = 0; idx < m_news_boxes.Length; idx++)
            {
                if (m_news_boxes[idx] != null)
                {
                    m_news_boxes[idx].SetActive(true);
                }
            }
            
            for (int idx = 0; idx < m_news_title.Length; idx++)
            {
                if (m_news_title[idx] != null)
                {
                    // The title becomes the large value line and the credit becomes the smaller
                    // label line, using format_text's two-line layout.
                    m_news_title[idx].text = format_text(item_to_display.news_title, item_to_display.news_credit);
                }
            }

            for (int idx = 0; idx < m_news_animator.Length; idx++)
            {
                if (m_news_animator[idx].gameObject.activeInHierarchy)
                {
                    DORNEMEXAnimator newsTransitionOn = new DORNEMEXAnimator(m_news_animator[idx], "NewsTopStories_TransitionOn", false);
                    m_anim_system.PlayDecoration(newsTransitionOn);
                }
            }

            yield break;
        }

        /// <summary>
        /// Only plays the exit animation; the boxes are left active and the title text stays
        /// unchanged.
        /// </summary>
        private IEnumerator hide_news_item()
        {
            m_news_is_shown = false;

            for (int idx = 0; idx < m_news_animator.Length; idx++)
            {
                if (m_news_animator[idx].gameObject.activeInHierarchy)
                {
                    DORNEMEXAnimator newsTransitionOn = new DORNEMEXAnimator(m_news_animator[idx], "NewsTopStories_TransitionOff", false);
                    m_anim_system.PlayDecoration(newsTransitionOn);
                }
            }

            yield break;
        }

        /// <summary>
        /// Answers the GetSelectedPayload request with the selected button's enum-name string.
        /// </summary>
        private string get_selected_payload()
        {
            return m_main_menu.GetSelectedPayload<string>();
        }

        /// <summary>
        /// Only one news feed button is visible at a time, so a request for the small feed without
        /// a store is redirected to the large one, which activate_appropriate_menu_items shows in
        /// that case.
        /// </summary>
        private void set_selection(string selection)
        {
            string to_highlight = selection;
            if (selection == "News Feed Small" && !is_store_enabled())
            {
                // Without a store the small news feed is hidden and the large one is shown.
                to_highlight = "News Feed Large";
            }
            m_main_menu.SetSelected(to_highlight);
        }

        /// <summary>
        /// Without an id, the label is passed on its own to the element, which is then looked up by
        /// that label.
        /// </summary>
        private BasicTitleSubTitleDataElement make_data_element(string label, string sublabel, string payload)
        {
            BasicTitleSubTitleDataElement data_element = new BasicTitleSubTitleDataElement(label, sublabel);
            data_element.SetPayload(payload);
            return data_element;
        }

        /// <summary>
        /// The explicit id lets two buttons share a label; for example the small and large news
        /// feeds both read "News Feed" but have distinct ids.
        /// </summary>
        private BasicTitleSubTitleDataElement make_data_element(string id, string label, string sublabel, string payload)
        {
            BasicTitleSubTitleDataElement data_element = new BasicTitleSubTitleDataElement(id, label, sublabel);
            data_element.SetPayload(payload);
            return data_element;
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Mach Mach_transition_on lifecycle method.
        /// </summary>
        /// <returns>A coroutine that can be ticked by a mach handler.</returns>
        protected override IEnumerator mach_transition_on()
        {
            // Pops the fader registered as "Career_Exit" before the menu transitions in.
            m_darkener.PopFader("Career_Exit");

            // Only Xbox One shows the profile name of player 0; other platforms clear the label so
            // no stale text remains.
            if (PlatformProxy.platformFeatures.GetPlatformType().platform == PlatformType.Platform.XBOXONE)
            {
                string playername = GSProxy.GetPlayerName(0);
                user_label.text = "Profile - " + playername;
            }
            else
            {
                user_label.text = "";
            }

            yield return m_main_menu.TransitionOn();
        }

        /// <summary>
        /// Mach Mach_transition_off lifecycle method.
        /// </summary>
        /// <returns>A coroutine that can be ticked by a mach handler.</returns>
        protected override IEnumerator mach_transition_off()
        {
            // The fast exit animation is played only if news was left on screen; the grid
            // transition-off is awaited in either case.
            if (m_news_is_shown)
            {
                for (int idx = 0; idx < m_news_animator.Length; idx++)
                {
                    if (m_news_animator[idx].gameObject.activeInHierarchy)
                    {
                        DORNEMEXAnimator newsTransitionOff = new DORNEMEXAnimator(m_news_animator[idx], "NewsTopStories_TransitionOffFast", false);
                        m_anim_system.PlayDecoration(newsTransitionOff);
                    }
                }
            }
            yield return m_main_menu.TransitionOff();
        }
        #endregion

        /// <summary>
        /// Set the specified Menu Item to an active state.
        /// </summary>
        /// <param name="id">The string id of the menu item.</param>
        private void set_as_active(string id)
        {
            // Active means enabled, selectable and visible; the two helpers below differ only in
            // these three flags.
            m_main_menu.SetIsEnabledById(id, true);
            m_main_menu.SetIsSelectableById(id, true);
            m_main_menu.SetIsVisibleById(id, true);

        }

        /// <summary>
        /// Set the specified Menu Item to a disabled state.
        /// </summary>
        /// <param name="id">The string id of the menu item.</param>
        private void set_as_disabled(string id)
        {
            // Disabled buttons stay visible but cannot be selected or used.
            m_main_menu.SetIsEnabledById(id, false);
            m_main_menu.SetIsSelectableById(id, false);
            m_main_menu.SetIsVisibleById(id, true);

        }

        /// <summary>
        /// Set the specified Menu Item to a hidden state.
        /// </summary>
        /// <param name="id">The string id of the menu item.</param>
        private void set_as_hidden(string id)
        {
            // Hidden buttons are neither visible, selectable nor enabled.
            m_main_menu.SetIsEnabledById(id, false);
            m_main_menu.SetIsSelectableById(id, false);
            m_main_menu.SetIsVisibleById(id, false);
        }

        /// <summary>
        /// True when the game year manager reports the FUTURE year as current.
        /// </summary>
        private static bool is_future_year()
        {
            return LazySingleton<GameYearManager>.Instance.GetCurrentYear() == GameYearManager.GameYear.FUTURE;
        }

        /// <summary>
        /// Runs on the ClearCareerButton message. It relabels the Career button to its new-career
        /// text and hides the career panels. The flag is cleared before the prompt refresh, so the
        /// prompt turns off in the same call.
        /// </summary>
        private void clear_career_button()
        {
            m_main_menu.SetNewLabelSelected("Career", "Start My Career", get_career_sublabel(false));
            m_can_clear_career = false;
            update_reset_career_prompt();
            m_career_stats_container.SetActive(false);
            m_career_star_container.SetActive(false);
        }

        /// <summary>
        /// Sets the normal visibility of every button and runs on init and on
        /// StreamingInstallFinished. A demo build routes Career through set_as_disabled via the
        /// set_active delegate, while the other buttons are always activated. A store shows Store
        /// plus the small news feed; without one, Store is hidden and the large feed is shown.
        /// FindYourNeighbors is called last, so it sees the final visibility.
        /// </summary>
        private void activate_appropriate_menu_items()
        {
            bool demoBuild = Policy.IsDemoBuild();

            bool switch_years_available = GameYearManager.FutureYearIsAvailable();
            bool current_year_is_future = is_future_year();

            System.Action<string> set_active = demoBuild ? new System.Action<string>(set_as_disabled) : new System.Action<string>(set_as_active);

            set_as_active("Quick Race");
            set_as_active("Split Screen");
            set_as_active("Medals");
            set_as_active("Championship");
            // Re-queried here because the career state may have changed since init, for example
            // after a career reset.
            m_can_clear_career = career_in_progress();
            update_reset_career_prompt();

            if (making_snapshot_build())
            {
                set_as_hidden("Career");
            }
            else
            {
                set_active("Career");
            }
            
            set_as_active("Online Multiplayer");
            set_as_active("My Driver");
            set_as_active("My Cars");

            if (is_store_enabled())
            {
                set_as_active("Store");
                set_as_active("News Feed Small");
                set_as_hidden("News Feed Large");
            }
            else
            {
                set_as_hidden("Store");
                set_as_active("News Feed Large");
                set_as_hidden("News Feed Small");

            }
            set_as_active("Options");

            // When both years are available, the button for the other year is shown: "Switch To
            // 2019" in the future year, otherwise "Switch To 2020".
            if (switch_years_available)
            {
                if (current_year_is_future)
                {
                    set_as_active("Switch To 2019");
                }
                else
                {
                    set_as_active("Switch To 2020");
                }
            }
            else
            {
                set_as_hidden("Switch To 2020");
            }

            // Demo builds force the cursor onto Quick Race, since Career is disabled there.
            if (demoBuild)
            {
                m_main_menu.SetSelected("Quick Race");
            }

            m_main_menu.FindYourNeighbors();
        }

        /// <summary>
        /// Hides Challenges; activate_appropriate_menu_items never touches that id, so it stays
        /// hidden after later refreshes.
        /// </summary>
        private void hide_menu_items_we_dont_want_in_the_new_games()
        {
            set_as_hidden("Challenges");

            m_main_menu.FindYourNeighbors();
        }

        /// <summary>
        /// Runs on HideForStreamingInstall. Only Quick Race, Store, the news feed and Options stay
        /// usable, and the year-switch button is shown but disabled. Selection is forced to Quick
        /// Race so the cursor does not rest on a disabled button. StreamingInstallFinished undoes
        /// this by rerunning activate_appropriate_menu_items.
        /// </summary>
        private void disable_menu_items_for_streaming_install()
        {
            bool switch_years_available = GameYearManager.FutureYearIsAvailable();
            bool current_year_is_future = is_future_year();

            set_as_active("Quick Race");
            set_as_disabled("Split Screen");
            set_as_disabled("Championship");
            m_can_clear_career = career_in_progress();
            update_reset_career_prompt();

            if (making_snapshot_build())
            {
                set_as_hidden("Career");
            }
            else
            {
                set_as_disabled("Career");
            }

            set_as_disabled("Online Multiplayer");
            set_as_disabled("My Driver");
            set_as_disabled("My Cars");

            if (is_store_enabled())
            {
                set_as_active("Store");
                set_as_active("News Feed Small");
                set_as_hidden("News Feed Large");
            }
            else
            {
                set_as_hidden("Store");
                set_as_active("News Feed Large");
                set_as_hidden("News Feed Small");

            }
            set_as_active("Options");

            if (switch_years_available)
            {
                if (current_year_is_future)
                {
                    set_as_disabled("Switch To 2019");
                }
                else
                {
                    set_as_disabled("Switch To 2020");
                }
            }
            else
            {
                set_as_hidden("Switch To 2020");
            }

            m_main_menu.SetSelected("Quick Race");
            m_main_menu.FindYourNeighbors();
        }

        /// <summary>
        /// The career company is read in CAREER mode, and the mode is then reset to MAIN_MENU;
        /// callers rely on the mode being MAIN_MENU afterwards.
        /// </summary>
        private bool career_in_progress()
        {
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.CAREER);
            bool inProgress = GSProxy.gameState.GetCareerCompany().IsCareerInProgress();
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.MAIN_MENU);
            return inProgress;
        }

        /// <summary>
        /// Same switch-and-restore pattern as career_in_progress, returning the summary that the
        /// sublabel and the stat panel use.
        /// </summary>
        GameState.CareerCompanySummary get_career_summary()
        {
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.CAREER);
            GameState.CareerCompanySummary summary = GSProxy.gameState.GetCareerCompany().GetSummary();
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.MAIN_MENU);
            return summary;
        }

        /// <summary>
        /// Counts in-progress championships over every default season slot index; for example, with
        /// three slots where slots 0 and 2 are in progress, it returns 2. The mode is set back to
        /// MAIN_MENU afterwards.
        /// </summary>
        int get_active_seasons()
        {
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHAMPIONSHIP);
            IChampionship championship = GSProxy.gameState.GetChampionship();

            int activeSeasons = 0;
            for (int i = 0; i < GSProxy.gameState.GetGameDataProvider().championshipDefaultSeasonSlotList.Count; ++i)
            {
                if (championship.ChampionshipIsInProgress(i))
                {
                    ++activeSeasons;
                }
            }
            GSProxy.SetCurrentGameMode(GSProxy.GameMode.MAIN_MENU);

            return activeSeasons;
        }

        /// <summary>
        /// The initial text is overwritten in both branches. The postseason check wins over end of
        /// season; for example, seasonCount 2 with 4 of 10 races done gives "Racing in Season 2",
        /// 10 of 10 gives "Reviewing season results", and seasonCount 0 reads "Racing in your Intro
        /// Season".
        /// </summary>
        string get_career_sublabel(bool in_progress)
        {
            string careerSublabel = "Continue your race story";
            if (in_progress)
            {
                GameState.CareerCompanySummary careerSummary = get_career_summary();
                bool endOfSeasonIsNext = careerSummary.currentRaceCount == careerSummary.totalRaceCount;
                string seasonLabel = careerSummary.seasonCount > 0 ? string.Format("Season {0}", careerSummary.seasonCount) : "your Intro Season";
                if (careerSummary.isInPostseason)
                {
                    careerSublabel = "Preparing for the upcoming season";
                }
                else if (endOfSeasonIsNext)
                {
                    careerSublabel = "Reviewing season results";
                }
                else
                {
                    careerSublabel = string.Format("Racing in {0}", seasonLabel);   
                }
            } 
            else
            {
                careerSublabel = "Build your racing empire";
            }
            return careerSublabel;
        }

        /// <summary>
        /// Mach initializer method.
        /// </summary>
        protected override void mach_init()
        {
            // Queried once and reused for the Career label, its sublabel and the stat panel.
            bool careerInProgress = career_in_progress();

            // Interact runs as a coroutine action, while cursor moves and visibility changes are
            // immediate; ShowNews and HideNews are coroutine actions too.
            m_msg_handler_registry.RegisterAction("OnInteract", m_main_menu.Interact);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);
            m_msg_handler_registry.RegisterImmediateAction("SelectRight", select_right);
            m_msg_handler_registry.RegisterImmediateAction("SelectLeft", select_left);
            m_msg_handler_registry.RegisterRequest<string>("GetSelectedPayload", get_selected_payload);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetSelection", set_selection);
            m_msg_handler_registry.RegisterAction<Common_GridMainMenuHandler.news_item>("ShowNews", show_news_item);
            m_msg_handler_registry.RegisterAction("HideNews", hide_news_item);
            m_msg_handler_registry.RegisterImmediateAction("HideForStreamingInstall", disable_menu_items_for_streaming_install);
            m_msg_handler_registry.RegisterImmediateAction("StreamingInstallFinished", activate_appropriate_menu_items);
            m_msg_handler_registry.RegisterImmediateAction("ClearCareerButton", clear_career_button);


            // The list order sets the grid data order; the default selection below is taken by
            // index, so inserting a button before Career changes what starts highlighted.
            List<BasicTitleSubTitleDataElement> button_data = new List<BasicTitleSubTitleDataElement>();

            button_data.Add(make_data_element("Challenges", "Test your skills", Common_GridMainMenuReturn.ReturnValue.CHALLENGES.ToString()));
            button_data.Add(make_data_element("Career", careerInProgress ? "Continue My Career" : "Start My Career", get_career_sublabel(careerInProgress), Common_GridMainMenuReturn.ReturnValue.CAREER.ToString()));
            button_data.Add(make_data_element("Online Multiplayer", "Race against players online", Common_GridMainMenuReturn.ReturnValue.MULTIPLAYER.ToString()));
            button_data.Add(make_data_element("Championship", "Race through a season", Common_GridMainMenuReturn.ReturnValue.CHAMPIONSHIP.ToString()));
            button_data.Add(make_data_element("Split Screen", "", Common_GridMainMenuReturn.ReturnValue.RACE_SPLITSCREEN.ToString()));
            button_data.Add(make_data_element("Quick Race", "Master every track", Common_GridMainMenuReturn.ReturnValue.RACE.ToString()));
            button_data.Add(make_data_element("My Cars", "Customize your vehicles", Common_GridMainMenuReturn.ReturnValue.MY_CARS.ToString()));
            button_data.Add(make_data_element("My Driver", "", Common_GridMainMenuReturn.ReturnValue.MY_DRIVER.ToString()));
            button_data.Add(make_data_element("Options", "", Common_GridMainMenuReturn.ReturnValue.OPTIONS.ToString()));
            button_data.Add(make_data_element("Store", "", Common_GridMainMenuReturn.ReturnValue.DLC_PACKS.ToString()));
            button_data.Add(make_data_element("News Feed Small", "News Feed", "Recent news and updates", Common_GridMainMenuReturn.ReturnValue.NEWS_FEED.ToString()));
            button_data.Add(make_data_element("News Feed Large", "News Feed", "Recent news and updates", Common_GridMainMenuReturn.ReturnValue.NEWS_FEED.ToString()));
            button_data.Add(make_data_element("Medals", "View your racing records", Common_GridMainMenuReturn.ReturnValue.TROPHIES.ToString()));
            button_data.Add(make_data_element("Switch To 2020", "", Common_GridMainMenuReturn.ReturnValue.SWITCH_TO_FUTURE.ToString()));

            // Index 1 is the Career element, so the menu opens on Career.
            string default_selection = button_data[1].GetId();

            m_main_menu.Initialize(button_data, default_selection, m_anim_system);

            m_darkener = BaseMonoSingleton<UI_Attach, UI_Attach>
                .Instance.GetScreenFaderAttachPoint()
                .GetComponent<ScreenFader>();

            // News boxes start hidden until a ShowNews message arrives.
            for (int idx = 0; idx < m_news_boxes.Length; idx++)
            {
                if (m_news_boxes[idx] != null)
                {
                    m_news_boxes[idx].SetActive(false);
                }
            }
            
            // All stats shown here belong to player 0.
            int player_idx = 0;
            
            // Topmost career progress display
            if (careerInProgress)
            {
                m_career_stats_container.SetActive(true);
                m_career_star_container.SetActive(true);

                GameState.CareerCompanySummary summary = get_career_summary();
                // A seasonCount of 0 is the intro season and is labelled without a number.
                bool isFirstSeason = summary.seasonCount == 0;

                m_career_season_stat.text = isFirstSeason ? "Intro Season" : "Season " + summary.seasonCount;

                // The progress bar and percentage are hidden during the postseason, when no race
                // count applies.
                m_career_progress_fill_bar.gameObject.SetActive(!summary.isInPostseason);
                m_career_progress_stat.gameObject.SetActive(!summary.isInPostseason);

                if (!summary.isInPostseason)
                {
                    // The intro season is shown as 0 of 1; for example, season 3 at race 3 of 12
                    // gives a 3/12 fill and 25% complete.
                    int currentRaceCount = isFirstSeason ? 0 : summary.currentRaceCount;
                    // Intro season is a single race, and summary.totalRaceCount returns 0, just like the Preseason case.
                    int totalRaceCount = isFirstSeason ? 1 : summary.totalRaceCount;

                    m_career_progress_fill_bar.SetFillBar(currentRaceCount, totalRaceCount, false);
                    m_career_progress_stat.text = StringUtil.MakePercentageString((float)currentRaceCount / totalRaceCount) + " Complete";
                }
    
                m_career_stars_stat.text = summary.starCount.ToString();
            } 
            else
            {
                m_career_stats_container.SetActive(false);
                m_career_star_container.SetActive(false);
            }

            // Hybrid stats ...
            int multiplayer_races = GSProxy.playerState.GetPlayerTotalMultiplayerRaces(player_idx);

            m_multiplayer_stat.text = format_stat(multiplayer_races, "Race" + StringUtil.PluralSuffix(multiplayer_races));

            // Switches the game mode to CHAMPIONSHIP and back to MAIN_MENU while counting.
            int active_seasons = get_active_seasons();
            m_championship_seasons_stat.text = format_stat(active_seasons, "Active Season" + StringUtil.PluralSuffix(active_seasons));

            // Quick Race Stats
            int qr_wins = GSProxy.playerState.GetPlayerTotalWinsAcrossLeagues(player_idx);
            int qr_toptens = GSProxy.playerState.GetPlayerTotalTopTensAcrossLeagues(player_idx);
            int qr_races = GSProxy.playerState.GetPlayerTotalRacesAcrossLeagues(player_idx);

            m_qr_wins_stat.text = format_stat(qr_wins, "Win" + StringUtil.PluralSuffix(qr_wins));
            m_qr_toptens_stat.text = format_stat(qr_toptens, "Top 10" + StringUtil.PluralSuffix(qr_toptens));
            m_qr_races_stat.text = format_stat(qr_races, "Race" + StringUtil.PluralSuffix(qr_races));

            // Medals
            int player_medals = GSProxy.playerState.GetPlayerTotalMedalsAcrossLeagues(player_idx);
            m_medals_stat.text = format_stat(player_medals, "Medal" + StringUtil.PluralSuffix(player_medals) + " Earned");

            // Challenges is hidden first, then the normal visibility pass runs and relinks the
            // neighbors using the final set of buttons.
            hide_menu_items_we_dont_want_in_the_new_games();
            activate_appropriate_menu_items();
        }

        /// <summary>
        /// Format a statistic label with its associated amount.
        /// </summary>
        /// <param name="amount">The amount to use.</param>
        /// <param name="label">The label to use.</param>
        /// <returns>The formatted statistic as a string.</returns>
        private string format_stat(int amount, string label)
        {
            // The amount goes through StringUtil.MakeCountString and becomes the top line, with
            // the label below it.
            return format_text(StringUtil.MakeCountString(amount), label);
        }

        /// <summary>
        /// Format a generic value and its associated label.
        /// </summary>
        /// <param name="value">The value to use.</param>
        /// <param name="label">The label to use.</param>
        /// <returns>The formatted value as a string.</returns>
        private string format_text(string value, string label)
        {
            // Produces two lines: the amount font prefix plus the value, then a newline and the
            // label font prefix plus the label.
            return string.Format("{0}{1}\n{2}{3}", MachStyleSupplier.gridStatAmountFont, value, MachStyleSupplier.gridStatLabelFont, label);
        }
    }

}
