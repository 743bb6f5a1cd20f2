using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.AudioSystem;

namespace DORNEMEX
{
    /// <summary>
    /// Privileges checked through IPlatformPrivilegeChecker.CheckPrivilege.
    /// </summary>
    public enum PlatformPrivilegeTypes
    {
        MULTIPLAYER,
        VOICE_CHAT
    };

    /// <summary>
    /// Launch options read from the command line; most are for test, kiosk and debug runs.
    /// </summary>
    public interface IPlatformCommandLineParams
    {
        // Returns true if we should wipe the player's graphics options (resets rendering API, graphics
        // preset, fullscreen resolution, etc).
        //
        bool ShouldResetGraphics();

        // Returns true if the player's saved config information should be wiped when the game starts.
        // For the most part this should always return false.
        //
        bool ShouldClearCloudSaveData();

        // Returns true if this instance has been launched as a lan multiplayer client.
        //
        bool IsLANKioskClient();

        // Returns true if this instance has been launched as an observer in the multiplayer lobby.
        //
        bool IsLANKioskLobbyObserver();

        // Returns true if lan service discovery should be enabled
        //
        bool IsLANServiceDiscoveryEnabled();

        // Returns true if this instance has been launched in headless (no graphics) multiplayer test mode
        // This mode is for automated testing.
        //
        bool IsHeadlessMultiplayerTestBuild();

        // Returns true if the game should skip the main menu and go directly to multiplayer mode.
        //
        bool ShouldJumpDirectlyToMultiplayer();

        // Returns true if the game client has the permissions to use the career reset functionality.
        //
        bool IsCareerResetAllowed();

        // Returns true if we should only present career mode.
        //
        bool IsOnlyCareerModeAllowed();

        // Returns true if this instance is on an automated QA test launch.
        //
        bool IsAutomatedQATest();

        // Returns true if we should enable the automated QA testing button masher.
        bool IsCrazyButtonMasherEnabled();

        // Returns true if we should enable the affirming QA testing button masher.
        bool IsAffirmingButtonMasherEnabled();

        // Returns true if we should send popup screen names for all screens.
        bool ShouldReportAllScreenNames();

        // Requests that certain debug league availability states should be overridden.
        //
        void OverrideDebugLeagueAvailability(
            ref LeagueInfo.DebugLeagueAvailability dla,
            LeagueId id
        );

        // Returns true if the player should automatically spectate the first driver upon loading the track
        bool ShouldAutomaticallySpectate();

        // Returns true if the game has been started with the button-masher flag to use the spectator screen
        bool ShouldEnableDeluxeSpectatorControls();

        // Returns true if the game has been started with the button-masher flag to skip the join dialog when viewing
        // the browser screen
        bool CanBrowseAllMultiplayerGameSessions();

        // Returns true if the spectator UI (i.e. switching cars) should be hidden
        bool ShouldHideSpectatorUI();

        // Return '/tmp/backup_save_data.xml' or similar. If this returns non-empty path,
        // this is the location we should go to load the savedata from disk.
        string GetSavedataArchivePath();

        // Returns true if we should throw out our current working save data and pave the 
        // world with the PC archive for the player, whose path is specified with this 
        // command line param. 
        bool ShouldPaveTheWorld();

        // Returns true if we should completely dim the button prompts in UI.
        bool ShouldHideButtonPrompts();

        // Returns the number of laps to use instead of the default for multiplayer drag races.
        int GetMultiplayerRaceLapsOverride();

        /// <summary>
        /// Returns a name to use in place of the platform user name.
        /// </summary>
        string GetUsernameOverride();

        // Returns the value of a command line argument that IDS for esport test builds
        string EsportTestPlatformUserID();
    }

    /// <summary>
    /// Each platform reads only its own field, so the other two may stay unset.
    /// </summary>
    public struct MarketplaceProductPlatformId
    {
        // Meaningless on non-XB1.
        public string xb1_id;

        // Meaningless on non-PS4.
        public string ps4_id;

        // Meaningless on non-Steam.
        public string steam_id;
    };

    /// <summary>
    /// Sends each audio mixer to speakers, controller or headphones, as GetCaps reports is
    /// possible.
    /// </summary>
    public interface IPlatformControllerAudio
    {
        /// <summary>
        /// Reports which outputs the hardware supports, before routing a mixer there.
        /// </summary>
        GameState.Settings.SpeakerOutput GetCaps();
        void RouteMixerToSpeakers(AudioSystem.Mixer m);
        void RouteMixerToController(AudioSystem.Mixer m);
        void RouteMixerToHeadphones(AudioSystem.Mixer m);
    }

    /// <summary>
    /// Mounts DLC content and reports its paths.
    /// </summary>
    public interface IPlatformDLCLoader
    {
        /// <summary>
        /// Runs as a coroutine and can take several frames.
        /// </summary>
        IEnumerator MountAllDLC();
        string[] GetAllDLCPaths();
        /// <summary>
        /// True when DLC that has not been mounted yet is available.
        /// </summary>
        bool IsNewDLCAvailable();
    }

    /// <summary>
    /// Entitlement checks; UpdateEntitlements must finish before counts are read or spent.
    /// </summary>
    public interface IPlatformEntitlements
    {
        // Updates what entitlements are available based on
        // the current platform.
        IEnumerator UpdateEntitlements();

        // Returns the number of remaining entitlements of this type
        int GetConsumableEntitlementsRemaining(EntitlementType ent);

        // Consumes one entitlement for a given segment of the game. This should
        // represent something the user will be able to use until they quit the game,
        // or restart the game on their platform. Call UpdateEntitlements before
        // calling this function.
        IEnumerator ConsumeEntitlement(EntitlementType ent);

        // Gets the overall license type for this product
        EntitlementLicenseType GetTitleLicenseType();

        // Does this platform handle entitlement to the game through the platform.
        // Older consoles require us to check for ourselves if the product is in trial
        bool PlatformUsesGameTrial();
    }

    /// <summary>
    /// Creates movie renderers that draw into a given render texture.
    /// </summary>
    public interface IPlatMoviePlayer
    {
        /// <summary>
        /// The renderer is returned to the caller, which passes it back to DestroyMovieRenderer
        /// when done.
        /// </summary>
        IPlatMovieRenderer CreateMovieRenderer(string movie_name, UnityEngine.RenderTexture target, PlatMoviePlaybackFlags flags);
        void DestroyMovieRenderer(IPlatMovieRenderer mr);
        /// <summary>
        /// Check before creating a renderer for a movie that may be missing.
        /// </summary>
        bool DoesMovieExist(string name);
    }

    /// <summary>
    /// Entry point to the per-platform services.
    /// </summary>
    public interface IPlatformFeatures
    {
        /// <summary>
        /// Identifies which platform build is running.
        /// </summary>
        PlatformType GetPlatformType();

        // Perform any basic platform initialization, plus setting up callbacks for additional platform queries.
        IEnumerator PlatformInit();

        /// <summary>
        /// The movie player for this platform.
        /// </summary>
        IPlatMoviePlayer GetMoviePlayer();

        /// <summary>
        /// Holds the platform state.
        /// </summary>
        IPlatformState GetPlatformState();

        /// <summary>
        /// Used to install a handler for when the network drops.
        /// </summary>
        IPlatformNetworkConnectionManager GetNetworkConnectionManager();

        /// <summary>
        /// Mounts DLC on this platform.
        /// </summary>
        IPlatformDLCLoader GetDLCLoader();

        /// <summary>
        /// Reads launch options from the command line.
        /// </summary>
        IPlatformCommandLineParams GetCommandLineParams();

        /// <summary>
        /// Gives directory locators for local storage.
        /// </summary>
        IPlatformLocalStorage GetLocalStorage();

        /// <summary>
        /// Reports whether a streaming install has finished.
        /// </summary>
        IPlatformStreamingInstall GetStreamingInstall();

        /// <summary>
        /// Shows system message dialogs.
        /// </summary>
        IPlatformMessageDialog GetMessageDialog();

        /// <summary>
        /// Tells the platform when vsync needs may change.
        /// </summary>
        IPlatformVsyncPolicy GetVsyncPolicy();
    }

    // While it can, an app-to-game invite overwrite a normal save and is usually just meant to be used for "Start"
    // on a boot to game.
    //
    public interface IPlatformInviteManager
    {
        /// <summary>
        /// If this returns false, invitations and parties are not used.
        /// </summary>
        bool IsEnabled();
        /// <summary>
        /// An invitation stays pending until ClearInvitation is called.
        /// </summary>
        bool HasInvitation();
        /// <summary>
        /// Session id the invite points to; read it only when HasInvitation is true.
        /// </summary>
        string GetInvitedSessionId();
        /// <summary>
        /// Id of the invitation itself, apart from its session id.
        /// </summary>
        string GetInvitationId();
        /// <summary>
        /// Drop the invitation once it is handled so it is not acted on twice.
        /// </summary>
        void ClearInvitation();

        /// <summary>
        /// A party stays until ClearParty is called.
        /// </summary>
        bool HasParty();
        /// <summary>
        /// Platform ids of the party members to invite.
        /// </summary>
        string[] GetPartyInviteeIds();
        /// <summary>
        /// Clears the party so it is not invited again.
        /// </summary>
        void ClearParty();

        // This is used to simulate an invitation via command line params (on PC).
        // Do not use in production code.
        void AddInvitation(string session_id);
    }

    /// <summary>
    /// Shows an on-screen keyboard; the outcome is read back with GetLastResult.
    /// </summary>
    public interface IPlatformKeyboard
    {
        // Bring up a virtual system keyboard (for PS4) and wait for the user to finish their text input.
        // Title is the title displayed on the on-screen keyboard when it closes, e.g., "Name" for 'Enter your name here'.
        // Max length is the maximum number of characters in the result.
        IEnumerator ShowKeyboard(string title, string description, int max_length);

        // Get the last result returned by ShowKeyboard.
        PlatformKeyboardResult GetLastResult();

        // Cancels the keyboard (a no-op for PC).
        void CancelKeyboard();
    };

    /// <summary>
    /// Each storage type maps to a directory through its locator.
    /// </summary>
    public interface IPlatformLocalStorage
    {
        // Get the locator for local storage of the given type.
        LocalStorageLocator GetLocator(LocalStorageType type);
    }

    /// <summary>
    /// Per-user platform services, reached after UserBegin.
    /// </summary>
    public interface IPlatformUserFeatures
    {
        /// <summary>
        /// Starts the per-user session; runs as a coroutine.
        /// </summary>
        IEnumerator UserBegin();
        /// <summary>
        /// Ends the per-user session; runs as a coroutine.
        /// </summary>
        IEnumerator UserEnd();

        /// <summary>
        /// Refreshes the info that GetUserInfo returns.
        /// </summary>
        void UpdateUserInfo();
        /// <summary>
        /// Returns the user info as of the last UpdateUserInfo call.
        /// </summary>
        PlatformUserInfo GetUserInfo();

        /// <summary>
        /// Saves and loads game data for this user.
        /// </summary>
        IMemCardTransport GetMemCardTransport();
        /// <summary>
        /// Reports finished achievements to the platform.
        /// </summary>
        IPlatAchievements GetAchievements();
        /// <summary>
        /// Sends player stats to the platform.
        /// </summary>
        IPlatformStats GetStats();
        /// <summary>
        /// Sets the rich presence line shown to friends.
        /// </summary>
        IPlatformPresenceFeatures GetPresenceFeatures();
        /// <summary>
        /// Handles invites and parties for this user.
        /// </summary>
        IPlatformInviteManager GetInviteManager();
        /// <summary>
        /// Opens player profiles and the friend invite dialog.
        /// </summary>
        IPlatformPlayerTools GetPlayerTools();
        /// <summary>
        /// Checks multiplayer and voice chat privileges.
        /// </summary>
        IPlatformPrivilegeChecker GetPrivilegeChecker();
        /// <summary>
        /// Watches for local players who lose their controller.
        /// </summary>
        IDisconnectedControllerMonitor GetDisconnectedControllerMonitor();
        /// <summary>
        /// Checks the player's verified age.
        /// </summary>
        IPlatformAgeGate GetAgeGate();
        /// <summary>
        /// Opens the platform store and its product pages.
        /// </summary>
        IPlatformMarketplace GetMarketplace();
        /// <summary>
        /// Sends audio mixers to speakers, controller or headphones.
        /// </summary>
        IPlatformControllerAudio GetControllerAudio();
        /// <summary>
        /// Shows the on-screen text keyboard.
        /// </summary>
        IPlatformKeyboard GetKeyboard();
        /// <summary>
        /// Checks the license and consumable entitlements.
        /// </summary>
        IPlatformEntitlements GetEntitlements();
    }

    /// <summary>
    /// Each enter call should be paired with its leave call.
    /// </summary>
    public interface IPlatformVsyncPolicy
    {
        // Call during transitions from the menu to a track.
        void NotifyEnterTrack();

        // Call during transitions from a track to the menu.
        void NotifyLeaveTrack();

        // Call during transitions from the menu (or track) to any full-screen movie.
        void NotifyEnterFullscreenMovie();

        // Call during transitions from any full-screen movie to the menu.
        void NotifyLeaveFullscreenMovie();
    }

    // This is only intended for use by BugReportController!
    //
    public interface IRollingSeasonTracker
    {
        // Must be called before any calls to AddResult.
        void StartAddingResults();

        // Adds a result with the participant, track, and place.
        void AddResult(global::ParticipantId id, global::TrackId track_id, int place, IStageResultHandler srh);

        // Must be called after all calls to AddResults, before any calls to GetTotalPoints or GetList.
        void FinishAddingResults();

        // Returns the total points added from any calls to AddResult for the participant.
        int GetTotalPoints(global::ParticipantId id);

        // Returns, of course, the current list of events for use by the sub-menu.
        IList<RollingSeasonEvent> GetList(global::ParticipantId id);

        // Removes all results for a participant:
        void Remove(global::ParticipantId id);

        // Removes everything:
        void Clear();
    }

    /// <summary>
    /// A story picked for one car in a race, with its effect on that car.
    /// </summary>
    public interface IRaceStory
    {
        /// <summary>
        /// Index of the car the story applies to.
        /// </summary>
        int GetTargetCar();
        string GetCategory();
        string GetTitle();
        string GetEffectText();
        RaceStoryEffect GetEffect();
    };

    /// <summary>
    /// Holds every story definition and the categories that group them.
    /// </summary>
    public interface IRaceStoryAssetManager
    {
        IList<IRaceStoryDefinition> GetStoryDefs();
        IList<IRaceStoryCategory> GetCategories();
    };

    /// <summary>
    /// Stories are drawn from a category by chance, capped by GetMaximumInstances.
    /// </summary>
    public interface IRaceStoryCategory
    {
        string GetName();

        /// <summary>
        /// Relative weight used when picking this category.
        /// </summary>
        int GetChance();

        bool HasFlag(RaceStoryCategoryFlags f);

        /// <summary>
        /// Most stories from this category that can run at once.
        /// </summary>
        int GetMaximumInstances();

        /// <summary>
        /// Whether the stories apply before practice or before the race.
        /// </summary>
        RaceStoryApplyTime GetApplyTime();

        /// <summary>
        /// The story definitions in this category.
        /// </summary>
        IList<IRaceStoryDefinition> GetStoryDefs();
    };

    /// <summary>
    /// Template for one story; GetParam sets how strong its effect is.
    /// </summary>
    public interface IRaceStoryDefinition
    {
        string GetTitle();
        /// <summary>
        /// Relative weight used when picking this story within its category.
        /// </summary>
        int GetChance();
        string GetDesc();
        RaceStoryEffect GetEffect();
        /// <summary>
        /// Strength of the effect; what it means depends on the effect.
        /// </summary>
        float GetParam();
        /// <summary>
        /// The category this story belongs to.
        /// </summary>
        IRaceStoryCategory GetCategory();
    };
}
