/*
 * Runs the multiplayer lobby browser screen: it loads the player's final tournament class per
 * league, fetches the lobby list (optionally filtered to one league's competition lobbies), and
 * lets the user page, refresh, create a lobby, back out, or join. mach_update is the driving loop;
 * each accept passes through season, league-unlock and driving-aid checks before join_lobby runs.
 * State shared between the loop and the helpers lives in retVal, m_lobbies_visible and
 * m_should_exit. Kiosk and headless test runs reuse the same loop, with input cleared, a
 * five-second auto refresh and automatic joining.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using DORNEMEX.NG;
using DORNEMEX.Platform;
using DORNEMEX.Types;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using WebAPI.Responses;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Multiplayer_LobbySelect
{
    public class Multiplayer_LobbySelectHandler : AMachScreenHandler<Multiplayer_LobbySelectReturn>
    {
        /// <summary>
        /// Starts as HA_ERROR and is replaced on accept, back or create. catch_bounce_error sets
        /// drop_out on whichever instance is current, and handle_multiplayer_errors then returns
        /// that instance.
        /// </summary>
        Multiplayer_LobbySelectReturn retVal = new Multiplayer_LobbySelectReturn(HandlerAction.HA_ERROR);
        /// <summary>
        /// True only after show_lobbies received a non-empty list. It gates the accept branch and
        /// is cleared while joining so a second accept cannot start another join.
        /// </summary>
        bool m_lobbies_visible = false;
        /// <summary>
        /// Ends the mach_update loop once set. Every exit path calls SetReturnValue first, except
        /// drop-out, where catch_bounce_error has already set it.
        /// </summary>
        bool m_should_exit;
        /// <summary>
        /// Invalid means no filter. Any other value limits refreshes to that league's lobbies below
        /// TournamentClass.Online and prefixes the empty-list title with the league's short name.
        /// </summary>
        readonly LeagueId m_league_filter = LeagueId.Invalid;

        protected override bool m_uses_screen_history_system { get { return false; } }

        public Multiplayer_LobbySelectHandler(HandlerAction handlerAction, LeagueId filter) : base(typeof(Multiplayer_LobbySelect).ToString(), handlerAction)
        {
            m_league_filter = filter;
        }

        private static bool should_show_option_to_view_in_platform_marketplace()
        {
            return PlatformProxy.platformUserFeatures.GetMarketplace().MarketplaceIsEnabled();
        }

        /// <summary>
        /// Builds the per-platform product identifiers used only when the user picks the
        /// marketplace button on the future-season rejection popup.
        /// </summary>
        private static MarketplaceProductPlatformId get_future_season_update_product_id()
        {
            MarketplaceProductPlatformId id_map = new MarketplaceProductPlatformId
            {
                xb1_id = "87dbd536-b77e-463c-b2cc-9c8fed44a466", //DORNEMEXGrandPrixStoryCompleteXboxOne
                ps4_id = "NH32019UPDATE001"                      //NH32019UPDATE001
            };
            return id_map;
        }

        private static bool is_lan_kiosk_client()
        {
            return PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskClient();
        }

        /// <summary>
        /// Reports the lobby-observer flag. refresh_lobby_list combines it with the kiosk client
        /// flag to decide whether the machine's own lobby is left out of the list.
        /// </summary>
        private static bool is_lan_kiosk_lobby_creator()
        {
            return PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskLobbyObserver();
        }

        private static bool is_headless_multiplayer_test_build()
        {
            return PlatformProxy.platformFeatures.GetCommandLineParams().IsHeadlessMultiplayerTestBuild();
        }

        /// <summary>
        /// PresentAlternate must run before base.mach_init so the screen starts in the alternate
        /// presentation.
        /// </summary>
        protected override void mach_init()
        {
            if (this.m_action_to_enter == HandlerAction.HA_PRESENT_ALT)
            {
                this.m_screen.DoImmediateAction("PresentAlternate");
            }
            base.mach_init();
        }

        /// <summary>
        /// Ranks must load before the list so SetPlayerClass is in place when lobbies are shown.
        /// Without a usable game model the list is set to null, leaving accept disabled.
        /// </summary>
        protected override IEnumerator mach_transition_on()
        {
            INetGameModel game_model = GSProxy.gameState.GetNetGameModel();

            if (game_model != null && game_model.HasError() == false)
            {
                yield return this.find_player_rank(game_model);
                yield return this.refresh_lobby_list();
            }
            else
            {
                // Clear so we know lobbies are not ready
                this.m_screen.DoImmediateAction<IList<INetLobby>>("SetLobbies", null);
            }

            yield return base.mach_transition_on();
        }

        protected override IEnumerator mach_update()
        {
            // Starting at the 0.2 threshold makes the first pass run screen_update at once. After
            // that it runs roughly every 0.2 seconds of accumulated fixedDeltaTime.
            float update_timer = 0.2f;
            // Counts down with deltaTime and is used only when periodic refresh is on. A lobby
            // refresh happens each time it drops below zero, after which it resets to 5.
            float refresh_timer = 5f;
            bool enable_periodic_refresh = is_lan_kiosk_client() || is_headless_multiplayer_test_build();
            bool disable_user_input = is_lan_kiosk_client();
            bool automatically_join_lobby = is_lan_kiosk_client() || is_headless_multiplayer_test_build();
            bool force_create_lobby_exit = false;

            // With a party, the create-lobby branch fires on the first pass in which no earlier
            // input branch (accept on visible lobbies, cancel, up, down, refresh) is taken.
            if (PlatformProxy.platformUserFeatures.GetInviteManager().HasParty())
            {
                force_create_lobby_exit = true;
            }

            while (this.m_should_exit == false)
            {
                // Passed by ref to update_yield and checked at the bottom, so a pass that already
                // yielded does not add another idle frame.
                bool already_yielded = false;
                if (disable_user_input)
                {
                    // Kiosk clients ignore the pad entirely; only the timed refresh and automatic
                    // join act.
                    ClearInput();
                }

                if (enable_periodic_refresh)
                {
                    refresh_timer -= Time.deltaTime;
                    if (refresh_timer < 0)
                    {
                        yield return update_yield(refresh_lobbies(), ref already_yielded);
                        refresh_timer = 5.0f;
                    }
                }

                // Process input and send updates to screen
                if ((automatically_join_lobby || m_input_state.ACCEPT_BTN) && this.m_lobbies_visible == true)
                {
                    // Get the selected lobby
                    INetLobby lobby_info = this.m_screen.GetValue<INetLobby>("GetSelectedPayload");
                    // A null payload (nothing selected) does nothing this pass.
                    if (lobby_info != null)
                    {
                        // Only verify user has the future year content if they have selected to join a lobby for the other year
                        if (lobby_info.gameYear == GameYearManager.GameYear.FUTURE && GameYearManager.FutureYearIsAvailable() == false)
                        {
                            string year_display_string = GameYearManager.GetYearDisplayString(GameYearManager.GameYear.FUTURE);
                            string upgrade_required_body = string.Format("This lobby requires the {0} Season Content Update.", year_display_string);
                            if (should_show_option_to_view_in_platform_marketplace())
                            {
                                IPlatformMarketplace marketplace = PlatformProxy.platformUserFeatures.GetMarketplace();
                                // The indicator stays on only while the popup and any product page
                                // are open, and it is cleared on both button paths.
                                marketplace.SetMarketplaceIndicator(true);
                                string year_displayed_as_part_of_page_button = string.Format("View in the {0}", marketplace.GetMarketplaceName());
                                BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Entry Denied", upgrade_required_body, "Accept", year_displayed_as_part_of_page_button);
                                yield return MachUIWindowManager.DoScreen(popup);
                                // Not accepting means the second button, the marketplace one, was
                                // chosen.
                                if (popup.retval.Accepted() == false)
                                {
                                    MarketplaceProductPlatformId target_product = get_future_season_update_product_id();
                                    yield return marketplace.ViewProductPage(target_product);
                                }
                                marketplace.SetMarketplaceIndicator(false);
                            }
                            else
                            {
                                //Don't show the view in marketplace option.  Just show a basic popup warning
                                BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Entry Denied", upgrade_required_body);
                                yield return MachUIWindowManager.DoScreen(popup);
                            }

                            // Rejection paths re-fetch the list, which also hides it while the
                            // refresh runs.
                            yield return update_yield(this.refresh_lobbies(), ref already_yielded);
                        }
                        //Only verify league info if the user has selected to join a lobby for a league other than the current
                        else if (this.user_has_league_unlocked(lobby_info) == false)
                        {
                            yield return RunLockedLeagueRejectionPopup(lobby_info);
                            yield return update_yield(this.refresh_lobbies(), ref already_yielded);
                        }
                        else if (UserHasCompatibleDrivingAidsSettings(lobby_info) == false)
                        {
                            yield return RunIncompatibleDrivingAidsRejectionPopup();
                            yield return update_yield(this.refresh_lobbies(), ref already_yielded);
                        }
                        else if (lobby_info.gameYear != LazySingleton<GameYearManager>.Instance.GetCurrentYear())
                        {
                            string year_display_string = GameYearManager.GetYearDisplayString(lobby_info.gameYear);
                            string body = string.Format("This lobby is using {0} season content. Change to the {0} season now?", year_display_string);
                            string accept = string.Format("Change to {0}", year_display_string);
                            BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Change Season?", body, accept, "Cancel");
                            yield return MachUIWindowManager.DoScreen(popup);
                            
                            if (popup.retval.Accepted())
                            {
                                PlatformProxy.platformUserFeatures.GetInviteManager().AddInvitation(lobby_info.id.ToString());
                                ApplicationState.SwitchGameYearAndReturnToMainMenu(lobby_info.gameYear);
                            }
                        }
                        else
                        {
                            // Show results are being retrieved
                            this.m_screen.DoImmediateAction<string>("SetDisabledTitle", "Joining Lobby . . .");
                            this.m_screen.DoImmediateAction<string>("SetDisabledSubtitle", "");
                            this.m_screen.DoImmediateAction<bool>("ShowDisabledIcon", true);
                            this.m_screen.DoImmediateAction<IList<INetLobby>>("SetLobbies", null);
                            this.m_lobbies_visible = false;

                            INetGameModel game_model = GSProxy.gameState.GetNetGameModel();
                            // A missing model ends the update coroutine here without setting a
                            // return value.
                            if (game_model == null)
                            {
                                yield break;
                            }

                            yield return this.join_lobby(lobby_info);

                            game_model = GSProxy.gameState.GetNetGameModel();
                            if (game_model == null)
                            {
                                yield break;
                            }

                            // A non-null connection after join_lobby means the join succeeded.
                            // Classes ordered before Online count as competition in the return
                            // value.
                            if (game_model.Connection() != null)
                                // Joined Lobby
                            {
                                this.retVal = new Multiplayer_LobbySelectReturn(HandlerAction.HA_ACCEPT);
                                this.retVal.joined_lobby = true;
                                this.retVal.is_competition = lobby_info.tournamentClass < TournamentClass.Online;
                                this.SetReturnValue(this.retVal);
                                this.m_should_exit = true;
                            }
                            else if (game_model.HasError())
                            {
                                // Either drops out to the main flow or refreshes the list,
                                // depending on whether an error asked for a bounce.
                                yield return this.handle_multiplayer_errors(game_model);
                            }
                        }
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    this.retVal = new Multiplayer_LobbySelectReturn(HandlerAction.HA_BACK);
                    this.retVal.joined_lobby = false;
                    this.retVal.is_competition = false;
                    this.SetReturnValue(this.retVal);
                    this.m_should_exit = true;
                }
                else if (this.m_input_state.UP)
                {
                    this.m_screen.DoImmediateAction("SelectUp");
                    // Accept-button visibility depends on the newly selected lobby, so it is
                    // recomputed after every move.
                    this.determine_accept_button_visibility();
                }
                else if (this.m_input_state.DOWN)
                {
                    this.m_screen.DoImmediateAction("SelectDown");
                    this.determine_accept_button_visibility();
                }
                else if (this.m_input_state.ALT1_BTN)
                {
                    this.play_sound(HandlerAction.HA_OPTION);
                    yield return update_yield(this.refresh_lobbies(), ref already_yielded);
                }
                else if (this.m_input_state.ALT2_BTN || force_create_lobby_exit)
                {
                    this.retVal = new Multiplayer_LobbySelectReturn(HandlerAction.HA_OPTION_ALT);
                    this.retVal.create_lobby = true;
                    this.SetReturnValue(this.retVal);
                    this.m_should_exit = true;
                }
                else if (this.m_input_state.LEFT_BUMPER)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Select);
                    // Bumpers move one page back or forward through the browser's results without
                    // a network refresh.
                    yield return update_yield(this.adjust_lobby_page(-1), ref already_yielded);
                }
                else if (this.m_input_state.RIGHT_BUMPER)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Select);
                    yield return update_yield(this.adjust_lobby_page(1), ref already_yielded);
                }

                update_timer += Time.fixedDeltaTime;
                if (update_timer >= 0.2f)
                {
                    // Periodic check for game-model errors, so disconnects are handled even while
                    // idle.
                    yield return this.screen_update();
                    update_timer = 0.0f;
                }
                else if (already_yielded == false)
                {
                    // Keeps the loop from running again in the same frame when nothing else
                    // yielded.
                    yield return null;   // So we don't just drop out completely
                }
            }
        }

        /// <summary>
        /// Reports and handles errors on the game model, if there is one, then waits a frame.
        /// </summary>
        IEnumerator screen_update()
        {
            INetGameModel game_model = GSProxy.gameState.GetNetGameModel();
            if (game_model == null)
            {
                yield break;
            }

            if (game_model.HasError())
            {
                yield return this.handle_multiplayer_errors(game_model);
            }

            yield return null;
        }

        /// <summary>
        /// Always HA_EXIT, independent of retVal.
        /// </summary>
        public override Multiplayer_LobbySelectReturn GetExitValue()
        {
            return new Multiplayer_LobbySelectReturn(HandlerAction.HA_EXIT);
        }

        public static IEnumerator RunIncompatibleDrivingAidsRejectionPopup()
        {
            string body = "This lobby does not allow the use of driving aids.  If you would like to join this lobby please navigate to the options menu and disable driving aids.";
            BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Entry Denied", body);
            yield return MachUIWindowManager.DoScreen(popup);
        }

        /// <summary>
        /// Falls back to a generic message. The league is named only when the lobby is non-null and
        /// LeagueIsAvailable for its league, which is a different check from unlocked.
        /// </summary>
        public static IEnumerator RunLockedLeagueRejectionPopup(INetLobby lobby_info)
        {
            string body = "You do not have access to this series. Please visit the store for more details.";
            if ((lobby_info != null) && LeagueManager.Instance.LeagueIsAvailable(lobby_info.league))
            {
                body = "You do not have access to the " + LeagueManager.Instance.GetLeagueInfo(lobby_info.league).shortName + " series. Please visit the store for more details.";
            }
            BasicPopupHandler popup = new BasicPopupHandler(HandlerAction.HA_ACCEPT, "Entry Denied", body);
            yield return MachUIWindowManager.DoScreen(popup);
        }

        /// <summary>
        /// Null lobbies count as locked, so the accept button stays hidden when nothing is
        /// selected.
        /// </summary>
        bool user_has_league_unlocked(INetLobby lobby_info)
        {
            if (lobby_info == null)
            {
                return false;
            }
            return LeagueManager.Instance.LeagueIsUnlocked(lobby_info.league);
        }

        /// <summary>
        /// Lobbies that do not force sim physics accept any settings. Otherwise the player's
        /// settings must satisfy AreDrivingAidsExpert. A null lobby is reported as incompatible.
        /// </summary>
        public static bool UserHasCompatibleDrivingAidsSettings(INetLobby lobby_info)
        {
            if (lobby_info == null)
            {
                return false;
            }

            if (lobby_info.forceSimPhysics == false)
            {
                return true;
            }

            return DrivingAidHelper.AreDrivingAidsExpert(GSProxy.playerState.GetSettingsData());
        }

        void determine_accept_button_visibility()
        {
            INetLobby lobby_info = this.m_screen.GetValue<INetLobby>("GetSelectedPayload");
            bool disable_driving_aids_required = !UserHasCompatibleDrivingAidsSettings(lobby_info);
            // Shown only when both checks pass. For example, an unlocked league with
            // forceSimPhysics and non-expert aids hides the button.
            this.m_screen.DoImmediateAction<bool>("ShowAcceptButton", (!disable_driving_aids_required && this.user_has_league_unlocked(lobby_info)));
        }

        /// <summary>
        /// Blanks the list and hides the refresh button, waits half a second, reloads, and then
        /// re-shows the button even if refresh_lobby_list returned early.
        /// </summary>
        IEnumerator refresh_lobbies()
        {
            // Show refreshing lobbies is happening
            this.m_screen.DoImmediateAction<string>("SetDisabledTitle", "Refreshing . . .");
            this.m_screen.DoImmediateAction<string>("SetDisabledSubtitle", "");
            this.m_screen.DoImmediateAction<bool>("ShowDisabledIcon", true);
            this.m_screen.DoImmediateAction<IList<INetLobby>>("SetLobbies", null);
            this.m_screen.DoImmediateAction<bool>("ShowRefreshButton", false);

            yield return new WaitForSeconds(0.5f);
            yield return this.refresh_lobby_list();

            this.m_screen.DoImmediateAction<bool>("ShowRefreshButton", true);
        }

        IEnumerator refresh_lobby_list()
        {
            // Skipping leaves the list as it was; after refresh_lobbies that means cleared.
            if (ApplicationState.ShouldReturnToScreen() == true)
            {
                yield break;
            }

            INetGameModel nlm = GSProxy.gameState.GetNetGameModel();
            if (nlm == null)
            {
                yield break;
            }

            // Ranks are reloaded on every refresh, one request per ordered league.
            yield return this.find_player_rank(nlm);

            bool exclude_my_lobby = is_lan_kiosk_client() || is_lan_kiosk_lobby_creator();
            
            if (m_league_filter == LeagueId.Invalid)
            {
                yield return nlm.Browser().RefreshList(exclude_my_lobby);
            }
            else
            {
                // Filtered refresh shows only competition lobbies of the filter league, meaning
                // classes ordered before Online.
                yield return nlm.Browser().RefreshFilteredList(x => (x.league == m_league_filter && x.tournamentClass < TournamentClass.Online), exclude_my_lobby);
            }

            // Displays whatever the browser now holds, including an empty or null list.
            this.show_lobbies(nlm);
        }

        /// <summary>
        /// Shows any tournament disclaimer, makes the lobby's league current and applies the first
        /// custom-player car appearance before joining. The outcome is read afterward from the game
        /// model.
        /// </summary>
        IEnumerator join_lobby(INetLobby nl)
        {
            INetGameModel nlm = GSProxy.gameState.GetNetGameModel();
            if (nlm == null)
            {
                yield break;
            }

            yield return MultiplayerUtil.MaybeShowTournamentDisclaimer(nl);
            LeagueManager.Instance.SetCurrentLeague(nl.league);
            List<CarAppearanceId> all_player_car_appearances = CarAppearanceManager.GetCarAppearancesForPersona(PersonaId.CUSTOM_PLAYER_ID);
            yield return UICar.SetCarAppearance(all_player_car_appearances[0]);

            yield return nlm.JoinLobby(nl.id, nl.enableChat);
        }

        /// <summary>
        /// Only the sign of direction matters; zero just redraws the current page.
        /// </summary>
        IEnumerator adjust_lobby_page(int direction)
        {
            INetGameModel nlm = GSProxy.gameState.GetNetGameModel();
            if (nlm == null)
            {
                yield break;
            }

            if (direction > 0)
            {
                nlm.Browser().IncrementPage();
            }
            else if (direction < 0)
            {
                nlm.Browser().DecrementPage();
            }

            this.show_lobbies(nlm);

            yield break;
        }

        void show_lobbies(INetGameModel ngm)
        {
            IList<INetLobby> lobbies = ngm.Browser().GetList();

            this.set_page_display(ngm);
            // An empty or null list leaves accept disabled in mach_update.
            this.m_lobbies_visible = lobbies != null && lobbies.Count > 0;

            if (lobbies == null || lobbies.Count <= 0)
            {
                string filter_text = (m_league_filter != LeagueId.Invalid) ? LeagueManager.Instance.GetLeagueInfo(m_league_filter).shortName + " Tournament: " : "";
                this.m_screen.DoImmediateAction<string>("SetDisabledTitle", filter_text + "No Lobbies Found");
                this.m_screen.DoImmediateAction<string>("SetDisabledSubtitle", "Press" + MachStyleSupplier.GetButtonTag(Input.GameDigitalControlType.UI_ALT_2) + "to create a Lobby</size>");
                this.m_screen.DoImmediateAction<bool>("ShowDisabledIcon", false);
                this.m_screen.DoImmediateAction<bool>("ShowAcceptButton", false);
            }

            // Sent even when null, so the screen clears any previous rows.
            this.m_screen.DoImmediateAction<IList<INetLobby>>("SetLobbies", lobbies);

            if (lobbies != null)
            {
                // A non-null list may still be empty, in which case the selection check hides
                // accept.
                this.determine_accept_button_visibility();
            }
        }

        /// <summary>
        /// Browser pages are zero-based, and pageCount shows them one-based. For example, page 2
        /// with more pages gives pageCount 3, both bumpers shown, and showDisplay true.
        /// </summary>
        void set_page_display(INetGameModel ngm)
        {
            // A parameterless new on this struct yields zeroed fields, not the optional-argument
            // constructor's defaults. With no browser, pageCount stays 0 and nothing is shown.
            PageDisplayInfo pdi = new PageDisplayInfo();
            INetGameBrowser browser = ngm.Browser();

            if (browser != null)
            {
                int page = browser.GetPage();

                pdi.pageCount = page + 1;
                pdi.showLeftBumper = page > 0;
                pdi.showRightBumper = browser.HasMorePages();
                pdi.showDisplay = pdi.showLeftBumper || pdi.showRightBumper;
            }

            this.m_screen.DoImmediateAction<PageDisplayInfo>("SetPageDisplay", pdi);
        }

        /// <summary>
        /// Each league defaults to TournamentClass.Invalid. It takes the FinalRank class only when
        /// event info was returned, its state is final season or post-final season, and a final
        /// rank exists. A fetch with no value leaves Invalid.
        /// </summary>
        IEnumerator find_player_rank(INetGameModel ngm)
        {
            LeagueBundle<TournamentClass> tclass = new LeagueBundle<TournamentClass>();
            List<LeagueId> league_types = LeagueManager.GetOrderedLeagues();
            for (int i = 0; i < league_types.Count; i++)
            {
                LeagueId lt = league_types[i];
                tclass.SetByLeague(lt, TournamentClass.Invalid);
                string tournament_id = ngm.GetTournamentIdForLeague(lt);
                ProductiveCoroutine<TRNEventInfoResponse> get_player_class = new ProductiveCoroutine<TRNEventInfoResponse>(ngm.GetTournamentEventInfo(tournament_id));

                yield return get_player_class;

                if (get_player_class.HasValue())
                {
                    if (get_player_class.Value().EventInfo == null ||
                        (get_player_class.Value().EventInfo.State != TRNEventState.ES_FinalSeason &&
                        get_player_class.Value().EventInfo.State != TRNEventState.ES_PostFinalSeason))
                    {
                        tclass.SetByLeague(lt, TournamentClass.Invalid);
                    }
                    else
                    {
                        TRNRank final_rank = get_player_class.Value().FinalRank;
                        if (final_rank != null)
                        {
                            tclass.SetByLeague(lt, final_rank.RSClass);
                        }
                    }
                }
            }

            // One bundle covering every ordered league is sent after all requests finish.
            this.m_screen.DoImmediateAction<LeagueBundle<TournamentClass>>("SetPlayerClass", tclass);
        }

        /// <summary>
        /// ReportErrors calls catch_bounce_error for errors. If any error set drop_out, the screen
        /// exits with the current retVal. Otherwise the list is refreshed, since server
        /// connectivity may have been lost.
        /// </summary>
        IEnumerator handle_multiplayer_errors(INetGameModel ngm)
        {
            yield return MultiplayerErrorHelper.ReportErrors(ngm, catch_bounce_error);
            if (this.retVal.drop_out)
            {
                this.SetReturnValue(this.retVal);
                this.m_should_exit = true;
                yield break;
            }

            // If we did not bounce, we need to refresh the lobbies.  Connectivity to the server could have been lost.
            yield return this.refresh_lobbies();
        }

        /// <summary>
        /// Only errors that require a bounce to the main menu set drop_out; other errors leave
        /// retVal untouched.
        /// </summary>
        private void catch_bounce_error(INetError e)
        {
            if (e.UserShouldGetBouncedToMainMenu())
            {
                this.retVal.drop_out = true;
                this.SetReturnValue(this.retVal);
            }
        }
    }

    /// <summary>
    /// Paging state for the screen. showDisplay is true when either bumper is shown.
    /// </summary>
    public struct PageDisplayInfo
    {
        public int pageCount;
        public bool showLeftBumper;
        public bool showRightBumper;
        public bool showDisplay;

        /// <summary>
        /// showDisplay is derived here rather than passed in. For example, (2, true, false) gives
        /// showDisplay true.
        /// </summary>
        public PageDisplayInfo(int page_count = 1, bool show_left_bumper = false, bool show_right_bumper = false)
        {
            this.pageCount = page_count;
            this.showLeftBumper = show_left_bumper;
            this.showRightBumper = show_right_bumper;
            this.showDisplay = this.showLeftBumper || this.showRightBumper;
        }
    }
}
