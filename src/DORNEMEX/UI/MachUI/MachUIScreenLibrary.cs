using DORNEMEX.Utility.Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VerboseDebug = System.Diagnostics.ConditionalAttribute;
using Object = UnityEngine.Object;

namespace DORNEMEX.UI.MachUI
{

public class MachUIScreenLibrary 
{
    private Dictionary<string, string> m_screen_map = new Dictionary<string, string>
    {
        // Do not edit between tags. These are updated via Perforce triggers
        // ------- AUTOGEN BEGIN -------
        {TEST_SCREEN_TYPE , TEST_SCREEN_PATH }
	,	{"DORNEMEX.UI.Screens.CareerCompany_EditActiveLeague.CareerCompany_EditActiveLeague" , "CareerCompany_EditActiveLeague" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_TeamSummary.CareerCompany_TeamSummary" , "CareerCompany_TeamSummary" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_RacingTeams.CareerCompany_RacingTeams" , "CareerCompany_RacingTeams" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_MyCars.CareerCompany_MyCars" , "CareerCompany_MyCars" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_Managers.CareerCompany_Managers" , "CareerCompany_Managers" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_Managers.CareerCompany_ManagerHire" , "CareerCompany_ManagerHire" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_ManagerAssignment.CareerCompany_ManagerAssignment" , "CareerCompany_ManagerAssignment" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_Accounting.CareerCompany_Accounting" , "CareerCompany_Accounting" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_History.CareerCompany_History" , "CareerCompany_History" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_TeamRatingSummary.CareerCompany_TeamRatingSummary" , "CareerCompany_TeamRatingSummary" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_TeamRatingAward.CareerCompany_TeamRatingAward" , "CareerCompany_TeamRatingAward" }
	,	{"DORNEMEX.UI.Screens.Career_AboutMe.Career_AboutMe" , "Career_AboutMe" }
	,	{"DORNEMEX.UI.Screens.Career_Agent.Career_Agent" , "Career_Agent" }
	,	{"DORNEMEX.UI.Screens.Career_CarPreview.Career_CarPreview" , "Career_CarPreview" }
	,	{"DORNEMEX.UI.Screens.Career_Event.Career_Event" , "Career_Event" }
	,	{"DORNEMEX.UI.Screens.Career_Garage.Career_Garage" , "Career_Garage" }
	,	{"DORNEMEX.UI.Screens.Career_IntroHub.Career_IntroHub" , "Career_IntroHub" }
	,	{"DORNEMEX.UI.Screens.Career_LogoSelection.Career_LogoSelection" , "Career_LogoSelection" }
	,	{"DORNEMEX.UI.Screens.Career_NewsHeadlines.Career_NewsHeadlines" , "Career_NewsHeadlines" }
	,	{"DORNEMEX.UI.Screens.Career_PartCatalog.Career_PartCatalog" , "Career_PartCatalog" }
	,	{"DORNEMEX.UI.Screens.Career_PostSeasonSplash.Career_PostSeasonSplash" , "Career_PostSeasonSplash" }
	,	{"DORNEMEX.UI.Screens.Career_PostSeasonConfirm.Career_PostSeasonConfirm" , "Career_PostSeasonConfirm" }
	,	{"DORNEMEX.UI.Screens.Career_SeasonSummary.Career_SeasonSummary" , "Career_SeasonSummary" }
	,	{"DORNEMEX.UI.Screens.Career_SeriesInvolvementSelection.Career_SeriesInvolvementSelection" , "Career_SeriesInvolvementSelection" }
	,	{"DORNEMEX.UI.Screens.Career_SponsorInterest.Career_SponsorInterest" , "Career_SponsorInterest" }
	,	{"DORNEMEX.UI.Screens.Career_SponsorSelection.Career_SponsorSelection" , "Career_SponsorSelection" }
	,	{"DORNEMEX.UI.Screens.Career_Stats.Career_Stats" , "Career_Stats" }
	,	{"DORNEMEX.UI.Screens.Career_TabRoot.Career_TabRoot" , "Career_TabRoot" }
	,	{"DORNEMEX.UI.Screens.Challenge_Selection.Challenge_Selection" , "Challenge_Selection" }
	,	{"DORNEMEX.UI.Screens.Challenge_SourceSelection.Challenge_SourceSelection" , "Challenge_SourceSelection" }
	,	{"DORNEMEX.UI.Screens.Championship_SeasonHome.Championship_SeasonHome" , "Championship_SeasonHome" }
	,	{"DORNEMEX.UI.Screens.Championship_ChampionshipSelection.Championship_ChampionshipSelection" , "Championship_ChampionshipSelection" }
	,	{"DORNEMEX.UI.Screens.Championship_SeasonScheduleUpdate.Championship_SeasonScheduleUpdate" , "Championship_SeasonScheduleUpdate" }
	,	{"DORNEMEX.UI.Screens.Championship_SeriesSelectionPopup.Championship_SeriesSelectionPopup" , "Championship_SeriesSelectionPopup" }
	,	{"DORNEMEX.UI.Screens.Championship_TypePopup.Championship_TypePopup" , "Championship_TypePopup" }
	,	{"DORNEMEX.UI.Screens.Championship_TabRoot.Championship_TabRoot" , "Championship_TabRoot" }
	,	{"DORNEMEX.UI.Screens.Common_CharacterCreator.Common_CharacterCreator" , "Common_CharacterCreator" }
	,	{"DORNEMEX.UI.Screens.Common_LoadingAssets.Common_LoadingAssets" , "Common_LoadingAssets" }
	,	{"DORNEMEX.UI.Screens.Common_GridMainMenu.Common_GridMainMenu" , "Common_GridMainMenu" }
	,	{"DORNEMEX.UI.Screens.Common_BasicScreen.Common_BasicScreen" , "Common_BasicScreen" }
	,	{"DORNEMEX.UI.Screens.Common_Demo.Common_Demo" , "Common_Demo" }
	,	{"DORNEMEX.UI.Screens.Common_DriverSelection.Common_DriverSelection" , "Common_DriverSelection" }
	,	{"DORNEMEX.UI.Screens.Common_LeagueSelection.Common_LeagueSelection" , "Common_LeagueSelection" }
	,	{"DORNEMEX.UI.Screens.Common_Title.Common_Title" , "Common_Title" }
	,	{"DORNEMEX.UI.Screens.Common_TrackSelection.Common_TrackSelection" , "Common_TrackSelection" }
	,	{"DORNEMEX.UI.Screens.Common_News.Common_News" , "Common_News" }
	,	{"DORNEMEX.UI.Screens.Common_Store.Common_Store" , "Common_Store" }
	,	{"DORNEMEX.UI.Screens.Common_TrophyGrid.Common_TrophyGrid" , "Common_TrophyGrid" }
	,	{"DORNEMEX.UI.Screens.Common_SeasonStandings.Common_SeasonStandings" , "Common_SeasonStandings" }
	,	{"DORNEMEX.UI.Screens.Common_PaintKit.Common_PaintKit" , "Common_PaintKit" }
	,	{"DORNEMEX.UI.Screens.Intro_WinJingle.Intro_WinJingle" , "Intro_WinJingle" }
	,	{"DORNEMEX.UI.Screens.Intro_ChooseSeason.Intro_ChooseSeason" , "Intro_ChooseSeason" }
	,	{"DORNEMEX.UI.Screens.Intro_InputSelection.Intro_InputSelection" , "Intro_InputSelection" }
	,	{"DORNEMEX.UI.Screens.Intro_DifficultySelection.Intro_DifficultySelection" , "Intro_DifficultySelection" }
	,	{"DORNEMEX.UI.Screens.Intro_Welcome.Intro_Welcome" , "Intro_Welcome" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_CompetitionStats.Multiplayer_CompetitionStats" , "Multiplayer_CompetitionStats" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_Home.Multiplayer_Home" , "Multiplayer_Home" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_Tournament.Multiplayer_Tournament" , "Multiplayer_Tournament" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_Leaderboards.Multiplayer_Leaderboards" , "Multiplayer_Leaderboards" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_LobbySelect.Multiplayer_LobbySelect" , "Multiplayer_LobbySelect" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_LobbyViewer.Multiplayer_LobbyViewer" , "Multiplayer_LobbyViewer" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate.Multiplayer_RollingSeasonUpdate" , "Multiplayer_RollingSeasonUpdate" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_TabRoot.Multiplayer_TabRoot" , "Multiplayer_TabRoot" }
	,	{"DORNEMEX.UI.Screens.Options_AgeVerification.Options_AgeVerification" , "Options_AgeVerification" }
	,	{"DORNEMEX.UI.Screens.Options_AgeVerificationQuestion.Options_AgeVerificationQuestion" , "Options_AgeVerificationQuestion" }
	,	{"DORNEMEX.UI.Screens.Options_ControllerMapping.Options_ControllerMapping" , "Options_ControllerMapping" }
	,	{"DORNEMEX.UI.Screens.Options_ControllerSettings.Options_ControllerSettings" , "Options_ControllerSettings" }
	,	{"DORNEMEX.UI.Screens.Options_AdjustSettings.Options_AdjustSettings" , "Options_AdjustSettings" }
	,	{"DORNEMEX.UI.Screens.Options_DrivingSettings.Options_DrivingSettings" , "Options_DrivingSettings" }
	,	{"DORNEMEX.UI.Screens.Options_SoundSettings.Options_SoundSettings" , "Options_SoundSettings" }
	,	{"DORNEMEX.UI.Screens.Options_VisualSettings.Options_VisualSettings" , "Options_VisualSettings" }
	,	{"DORNEMEX.UI.Screens.Options_VisualSettingsPC.Options_VisualSettingsPC" , "Options_VisualSettingsPC" }
	,	{"DORNEMEX.UI.Screens.Options_Legal.Options_Legal" , "Options_Legal" }
	,	{"DORNEMEX.UI.Screens.Options_TabRoot.Options_TabRoot" , "Options_TabRoot" }
	,	{"DORNEMEX.UI.Screens.Options_DifficultySelection.Options_DifficultySelection" , "Options_DifficultySelection" }
	,	{"DORNEMEX.UI.Screens.Popups.Career_IncentiveComplete_Popup.Career_IncentiveComplete_Popup" , "Career_IncentiveComplete_Popup" }
	,	{"DORNEMEX.UI.Screens.Popups.Career_IncentiveSelection_Popup.Career_IncentiveSelection_Popup" , "Career_IncentiveSelection_Popup" }
	,	{"DORNEMEX.UI.Screens.Popups.Career_RaceSummary_Popup.Career_RaceSummary_Popup" , "Career_RaceSummary_Popup" }
	,	{"DORNEMEX.UI.Screens.Popups.Career_SimDriverSelection.Career_SimDriverSelection" , "Career_SimDriverSelection" }
	,	{"DORNEMEX.UI.Screens.Popups.Career_SponsorImpressed.Career_SponsorImpressed" , "Career_SponsorImpressed" }
	,	{"DORNEMEX.UI.Screens.CareerCompany_LeagueCareerSelection.CareerCompany_LeagueCareerSelection" , "CareerCompany_LeagueCareerSelection" }
	,	{"DORNEMEX.UI.Screens.Popups.CareerCompany_LifetimeStats.CareerCompany_LifetimeStats" , "CareerCompany_LifetimeStats" }
	,	{"DORNEMEX.UI.Screens.Popups.CareerCompany_NewManager.CareerCompany_NewManager" , "CareerCompany_NewManager" }
	,	{"DORNEMEX.UI.Screens.Popups.Intro_WheelSetup.Intro_WheelSetup" , "Intro_WheelSetup" }
	,	{"DORNEMEX.UI.Screens.Popups.BasicPopup.BasicPopup" , "BasicPopup" }
	,	{"DORNEMEX.UI.Screens.Popups.Multiplayer_AdjustSettings.Multiplayer_AdjustSettings" , "Multiplayer_AdjustSettings" }
	,	{"DORNEMEX.UI.Screens.Multiplayer_CreateLobby.Multiplayer_CreateLobby" , "Multiplayer_CreateLobby" }
	,	{"DORNEMEX.UI.Screens.Popups.Options_MapAxis_Popup.Options_MapAxis_Popup" , "Options_MapAxis_Popup" }
	,	{"DORNEMEX.UI.Screens.Popups.Options_MapButton_Popup.Options_MapButton_Popup" , "Options_MapButton_Popup" }
	,	{"DORNEMEX.UI.Screens.Popups.TestInput_Popup.TestInput_Popup" , "TestInput_Popup" }
	,	{"DORNEMEX.UI.Screens.SplitScreen_RollingSeasonUpdate.SplitScreen_RollingSeasonUpdate" , "SplitScreen_RollingSeasonUpdate" }
	,	{"DORNEMEX.UI.Screens.Popups.PCTextInputPopup.PCTextInputPopup" , "PCTextInputPopup" }
	,	{"DORNEMEX.UI.Screens.Popups.TutorialScreens.BaseTutorialScreen_Incentives" , "Career_Tutorial_Incentives" }
	,	{"DORNEMEX.UI.Screens.Popups.TutorialScreens.BaseTutorialScreen_Event" , "Career_Tutorial_Event" }
	,	{"DORNEMEX.UI.Screens.Popups.TutorialScreens.BaseTutorialScreen_Managers" , "Career_Tutorial_Managers" }
	,	{"DORNEMEX.UI.Screens.Popups.Career_Tutorial_Manager_Tab.Career_Tutorial_Manager_Tab" , "Career_Tutorial_Manager_Tab" }
	,	{"DORNEMEX.UI.Screens.Options_HeatFormatRules.Options_HeatFormatRules" , "Options_HeatFormatRules" }
    // ------- AUTOGEN END -------
    };

    string get_path_for_screen(string screen_type)
    {
        string null_screen_path = TEST_SCREEN_PATH; // HACK we really should not load a harness screen in the release build, and analytics will
                                                    // start hating on the path to the test-only screen...
        return m_screen_map.ContainsKey(screen_type) ? m_screen_map[screen_type] : null_screen_path;
    }

    private const string TEST_SCREEN_PATH = "TestScreen";
    private const string TEST_SCREEN_TYPE = "DORNEMEX.UI.TestScreen";
    static AsyncOperation s_last_unload_op = null;
    [VerboseDebug("VERBOSE")]
    void verbose_log(string fmt, params object[] args) { }

    // This is a proxy to some external object which supplies a single attach point for all new screens to be
    // parented to
    private IUIAttachPoint m_ui_attach_point;

    private IEnumerator do_get_screen(string screen_type, bool? popup_override)
    {
        string screen_path = get_path_for_screen(screen_type);

        verbose_log("Loading scene at path {0}", screen_path);
        m_new_screen_is_popup = popup_override;

        yield return SceneManager.LoadSceneAsync(screen_path, LoadSceneMode.Additive);

        // This is the coroutine handshake point. We are waiting for the screen to notify us that
        // it is loaded, and to give us something to return to the calling coroutine
        while (m_newly_loaded_screen == null) { yield return null; }

        IMachScreen result = m_newly_loaded_screen;
        m_newly_loaded_screen = null;
        m_new_screen_is_popup = null;

        yield return result;
    }

    public IEnumerator CheckOutScreen(IMachScreenHandler sh)
    {
        PlatformProxy.platformFeatures.GetCommandLineParams().ShouldReportAllScreenNames();

        // Tag the screen with its source zone
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> on_scene_loaded = (scene_x, loadscenemode_y) => {
            sh.SetUnityScene(scene_x);
        };

        SceneManager.sceneLoaded += on_scene_loaded;

        var coro = new ProductiveCoroutine<IMachScreen>(new NestedCoroutineIterator(do_get_screen(sh.GetScreenName(), sh.OverrideAsPopup())));
        IEnumerator handle = coro;

        while (handle.MoveNext()) { yield return null; }

        SceneManager.sceneLoaded -= on_scene_loaded;
        yield return coro.Value();
    }

    IMachScreen m_newly_loaded_screen = null;
    bool? m_new_screen_is_popup = null;

    public void NotifyScreenLoaded(IMachScreen screen, GameObject screen_attach_point_override)
    {
        // NOTE we must not 'Init' the screen until all its scene interdependencies have been resolved...
        m_newly_loaded_screen = screen;

        if (m_new_screen_is_popup != null)
        {
            screen.OverridePopup((bool)m_new_screen_is_popup);
            if (m_new_screen_is_popup == false)
            {
                ScreenDarkenerController darkener = screen.GetGameObject().GetComponent<ScreenDarkenerController>();
                if (darkener != null)
                {
                    darkener.enabled = false;
                }
            }
        }

        // NOTE we can't set the 'parent' of the prefab until it is not occluded... perhaps this notification will prevent that
        // information from getting back out... 
        var attach_point = screen.IsPopup() ? m_ui_attach_point.GetPopupAttachPoint().transform : m_ui_attach_point.GetScreenAttachPoint().transform;

        if (screen_attach_point_override != null)
        {
            attach_point = screen_attach_point_override.transform;
        };

        var screen_root_transform = screen.GetGameObject().transform;
        screen_root_transform.GetComponent<CanvasScaler>().screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

        if (screen.IsPopup())
        {
            screen_root_transform.GetComponent<Canvas>().sortingOrder = 20; // Put popups in a higher sorted layer than normal screens
        }

        screen_root_transform.SetParent(attach_point);
        screen_root_transform.localScale = Vector2.one;
    }

    public void CheckInScreen(IMachScreenHandler screen_handler)
    {
        UnityEngine.Object.Destroy(screen_handler.GetScreen().GetGameObject(), 0);
        if (screen_handler.GetUnityScene().isLoaded)
        {
            s_last_unload_op = SceneManager.UnloadSceneAsync(screen_handler.GetUnityScene());
        }
    }

    public void SetUIAttachPoint(IUIAttachPoint ui_attach_point)
    {
        m_ui_attach_point = ui_attach_point;
    }

    public static bool LastUnloadOpIsStillInProgress()
    {
        return s_last_unload_op != null && !s_last_unload_op.isDone;
    }
}

} // namespace DORNEMEX.UI.MachUI
