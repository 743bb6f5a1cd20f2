/*
 * Runs the championship slot screen as a per-frame loop that continues a season, starts creating a
 * new one, deletes one, or backs out. Creating a season is a two-step state machine held in
 * m_create_season_state: a series popup (SELECT_SERIES), then a type popup (SELECT_RACE_COUNT).
 * Each popup is opened with DoScreen and can step back to the other or cancel. A screen darkener
 * keyed by season_darkener is pushed when creation starts and popped when creation ends, either by
 * cancelling the series popup or by confirming a type. Every read of the selected slot goes
 * through the screen's GetSelectedPayload request.
 */
using static DORNEMEX.UI.MachUI.MachUIWindowManager;
using System.Collections;

using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.Types;

using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Elements;

namespace DORNEMEX.UI.Screens.Championship_ChampionshipSelection
{
    public class Championship_ChampionshipSelectionHandler : AMachScreenHandler<Championship_ChampionshipSelectionReturn> {
        /// <summary>
        /// Season passed in when this screen is entered with a season id; null for a fresh visit.
        /// </summary>
        private SeasonId m_selected_season_type;

        public Championship_ChampionshipSelectionHandler(SeasonId returning_season_id) : base(typeof(Championship_ChampionshipSelection).ToString(), HandlerAction.HA_PRESENT) {
            // Fresh visit: no creation is in progress, so input drives the slot list.
            if (returning_season_id == null) {
                m_selected_season_type = null;
                m_create_season_state = CreateSeasonState.NOT_ACTIVE;
            }
            else {
                // Entering with a season id resumes creation at the type popup. The darkener is
                // pushed here to match the pop that ends creation, and the series is preselected
                // from that season's league.
                BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>().PushDarkener(season_darkener, false);
                m_selected_season_type = returning_season_id;
                if (returning_season_id != null) {
                    ISeasonInfo pc = returning_season_id.GetSeasonInfoBeforeSeasonProgressCreation();
                    m_selected_series_type = pc.leagueType;
                }
                m_create_season_state = CreateSeasonState.SELECT_RACE_COUNT;
            }
            
        }
        /// <summary>
        /// League preselected in the series popup and passed to the type popup. It starts as
        /// LeagueId.Invalid until a returning season or the series popup supplies one.
        /// </summary>
        private LeagueId m_selected_series_type = LeagueId.Invalid;
        private enum CreateSeasonState {
            NOT_ACTIVE
            , SELECT_SERIES
            , SELECT_RACE_COUNT
        }
        private CreateSeasonState m_create_season_state;

        private IChampionship get_championship_state() {
            return GSProxy.gameState.GetChampionship();
        }
        /// <summary>
        /// Deletes the slot's championship, then waits for the memory card save, so the slot is
        /// empty in the saved data before the caller rebuilds the button.
        /// </summary>
        private IEnumerator clear_save_game(int season_slot_idx)
        {
            GSProxy.gameState.GetChampionship().DeleteChampionship(season_slot_idx);
            yield return MemCardSystem.Save();
        }

        private IEnumerator set_delete_button_visibility()
        {
            // The delete prompt is shown only when the selected slot has a season in progress.
            // This runs on transition on and after every move or deletion.
            bool is_visible = get_championship_state().ChampionshipIsInProgress(m_screen.GetValue<int>("GetSelectedPayload"));
            yield return m_screen.DoAction("ShowDeleteButton", is_visible);
        }
        protected override IEnumerator mach_transition_on()
        {
            yield return set_delete_button_visibility();
            yield return base.mach_transition_on();
        }
        private const string season_darkener = "CREATE_SEASON_DARKNER";
        protected override IEnumerator mach_update() {
            bool should_exit = false;
            // Each pass handles one creation state or one input. Only the idle branch yields a
            // bare frame; branches that open popups or run actions yield inside them, and exit
            // branches end the loop by setting should_exit.
            while (!should_exit) {
                var cs = get_championship_state();
                if (m_create_season_state == CreateSeasonState.SELECT_SERIES) {
                    var selectASeriesHandler = new Screens.Championship_SeriesSelectionPopup.Championship_SeriesSelectionPopupHandler(
                        m_selected_series_type);
                    yield return DoScreen(selectASeriesHandler);
                    // Choosing a series advances to the type popup; any other result ends creation
                    // and pops the darkener.
                    if (selectASeriesHandler.GetReturnValue().selection == Screens.Championship_SeriesSelectionPopup.Championship_SeriesSelectionPopupReturn.ReturnValue.SEASON_SELECTED) {
                        m_selected_series_type = selectASeriesHandler.GetReturnValue().league_selection;
                        m_create_season_state = CreateSeasonState.SELECT_RACE_COUNT;
                    }
                    else {
                        m_create_season_state = CreateSeasonState.NOT_ACTIVE;
                        BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>().PopDarkener(season_darkener);
                    }
                }
                else if (m_create_season_state == CreateSeasonState.SELECT_RACE_COUNT) {
                    var sl = GSProxy.gameState.GetGameDataProvider().championshipSeasonList;
                    var selectATypeHandler = new Screens.Championship_TypePopup.Championship_TypePopupHandler(
                        m_selected_series_type, m_selected_season_type, sl, true);
                    yield return DoScreen(selectATypeHandler);
                    // A confirmed type ends the screen with HA_CONFIRM and CREATE for the selected
                    // slot, and selectedSeasonId ends up holding the popup's season_selection.
                    if (selectATypeHandler.GetReturnValue().selection == Screens.Championship_TypePopup.Championship_TypePopupReturn.ReturnValue.SEASON_SELECTED) {
                        var icsr = new Championship_ChampionshipSelectionReturn(HandlerAction.HA_CONFIRM);
                        icsr.selection = m_screen.GetValue<int>("GetSelectedPayload");
                        icsr.selectedSeasonId = cs.PeekAtChampionshipStats(icsr.selection).seasonInfo.id;

                        icsr.nextScreen = Championship_ChampionshipSelectionReturn.NEXT_SCREEN.CREATE;
                        icsr.selectedSeasonId = selectATypeHandler.GetReturnValue().season_selection;
                        SetReturnValue(icsr);
                        should_exit = true;
                        m_create_season_state = CreateSeasonState.NOT_ACTIVE;
                        BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>().PopDarkener(season_darkener);
                    }
                    else {
                        // Backing out of the type popup returns to series selection, preselecting
                        // the returning season's league when one was passed in.
                        if (m_selected_season_type != null) {
                            ISeasonInfo pc = m_selected_season_type.GetSeasonInfoBeforeSeasonProgressCreation();
                            m_selected_series_type = pc.leagueType;
                        }
                        m_create_season_state = CreateSeasonState.SELECT_SERIES;
                    }
                }
                else if (m_input_state.ACCEPT_BTN) {
                    // Each input branch calls ClearInput before acting, so the input state is
                    // reset before any popup or action runs.
                    ClearInput();
                    var icsr = new Championship_ChampionshipSelectionReturn(HandlerAction.HA_ACCEPT);
                    icsr.selection = m_screen.GetValue<int>("GetSelectedPayload");
                    icsr.selectedSeasonId = cs.PeekAtChampionshipStats(icsr.selection).seasonInfo.id;
                    // Accept on an in-progress slot leaves with CONTINUE. On an empty slot it
                    // plays the interact action, pushes the darkener and starts creation at the
                    // series popup.
                    if (cs.ChampionshipIsInProgress(icsr.selection)) {

                        icsr.nextScreen = Championship_ChampionshipSelectionReturn.NEXT_SCREEN.CONTINUE;
                        SetReturnValue(icsr);
                        should_exit = true;
                    }
                    else {
                        DORNEMEXAudio.PlayUISound(UISound.Action);
                        yield return m_screen.DoAction("OnInteract");
                        BaseMonoSingleton<UI_Attach, UI_Attach>.Instance.GetScreenDarkenerAttachPoint().GetComponent<ScreenDarkener>().PushDarkener(season_darkener, false);
                        m_create_season_state = CreateSeasonState.SELECT_SERIES;
                    }
                }
                else if (m_input_state.CANCEL_BTN) {
                    ClearInput();
                    var icsr = new Championship_ChampionshipSelectionReturn(HandlerAction.HA_BACK);
                    icsr.nextScreen = Championship_ChampionshipSelectionReturn.NEXT_SCREEN.EXIT;
                    SetReturnValue(icsr);
                    should_exit = true;
                }
                else if (m_input_state.LEFT) {
                    ClearInput();
                    m_screen.DoImmediateAction("SelectLeft");
                    yield return set_delete_button_visibility();
                }
                else if (m_input_state.RIGHT) {
                    ClearInput();
                    m_screen.DoImmediateAction("SelectRight");
                    yield return set_delete_button_visibility();
                }

                else if (m_input_state.ALT2_BTN) {
                    ClearInput();
                    int season_slot_idx = m_screen.GetValue<int>("GetSelectedPayload");
                    // Deletion is offered only for an in-progress slot, and only after the
                    // confirmation popup is accepted. The order (delete and save, rebuild the
                    // button, then refresh the delete prompt) keeps the card and the prompt in
                    // step with the saved state.
                    if (cs.ChampionshipIsInProgress(season_slot_idx)) {
                        ISeasonInfo season_info = cs.PeekAtChampionshipStats(season_slot_idx).seasonInfo;
                        var popup = new Popups.BasicPopup.BasicPopupHandler(HandlerAction.HA_OPTION, "Confirm Deletion"
                                                                            , "Are you sure you want to\ndelete the " + season_info.seasonName + " season?"
                                                                            , "Accept", "Cancel", true);
                        DORNEMEXAudio.PlayUISound(UISound.Warning);
                        yield return DoScreen(popup);
                        if (popup.retval.Accepted()) {
                            yield return clear_save_game(season_slot_idx);
                            yield return m_screen.DoAction("ResetButton", season_slot_idx);
                            yield return set_delete_button_visibility();
                        }
                    }
                } else {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Returns HA_EXIT with EXIT and leaves the slot and season fields unset.
        /// </summary>
        public override Championship_ChampionshipSelectionReturn GetExitValue() {
            return new Championship_ChampionshipSelectionReturn(HandlerAction.HA_EXIT) { nextScreen = Championship_ChampionshipSelectionReturn.NEXT_SCREEN.EXIT };
        }
    }
}
