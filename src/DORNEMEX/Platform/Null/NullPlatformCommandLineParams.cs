/*
 * Answers every command-line query with a fixed default and reads no actual arguments. Feature
 * switches are off, overrides are absent as null or -1, and career reset is the only switch that
 * returns true.
 */
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.Platform.Null
{
	public class NullPlatformCommandLineParams : IPlatformCommandLineParams
	{
		bool IPlatformCommandLineParams.ShouldResetGraphics() { return false; }
		bool IPlatformCommandLineParams.ShouldClearCloudSaveData() { return false; }
		bool IPlatformCommandLineParams.IsLANKioskClient() { return false; }
		bool IPlatformCommandLineParams.IsLANKioskLobbyObserver() { return false; }
		bool IPlatformCommandLineParams.IsLANServiceDiscoveryEnabled() { return false; }
		bool IPlatformCommandLineParams.ShouldJumpDirectlyToMultiplayer() { return false; }
		bool IPlatformCommandLineParams.IsHeadlessMultiplayerTestBuild() { return false; }
		string IPlatformCommandLineParams.GetUsernameOverride() { return null; }
		/// <summary>
		/// -1 means no lap override, in the same way that null does for the username and savedata
		/// path.
		/// </summary>
		int IPlatformCommandLineParams.GetMultiplayerRaceLapsOverride() { return -1; }
		bool IPlatformCommandLineParams.ShouldAutomaticallySpectate() { return false; }
		bool IPlatformCommandLineParams.ShouldEnableDeluxeSpectatorControls() { return false; }
		bool IPlatformCommandLineParams.CanBrowseAllMultiplayerGameSessions() { return false; }
		bool IPlatformCommandLineParams.ShouldHideSpectatorUI() { return false; }
		bool IPlatformCommandLineParams.ShouldPaveTheWorld() { return false; }
        /// <summary>
        /// Returns an empty string rather than the null used by the other string queries here.
        /// </summary>
        string IPlatformCommandLineParams.EsportTestPlatformUserID() { return ""; }
        /// <summary>
        /// This is the one query in this class that returns true, so career reset stays permitted.
        /// </summary>
        bool IPlatformCommandLineParams.IsCareerResetAllowed() { return true; }
        bool IPlatformCommandLineParams.IsOnlyCareerModeAllowed() { return false; }
        bool IPlatformCommandLineParams.IsAutomatedQATest() { return false; }
        bool IPlatformCommandLineParams.IsCrazyButtonMasherEnabled() { return false; }
        bool IPlatformCommandLineParams.IsAffirmingButtonMasherEnabled() { return false; }
        bool IPlatformCommandLineParams.ShouldHideButtonPrompts() { return false; }
        bool IPlatformCommandLineParams.ShouldReportAllScreenNames() { return false; }
        string IPlatformCommandLineParams.GetSavedataArchivePath() { return null; }

        /// <summary>
        /// Leaves the ref argument untouched, so the caller's availability value passes through as
        /// it was.
        /// </summary>
        void IPlatformCommandLineParams.OverrideDebugLeagueAvailability(ref LeagueInfo.DebugLeagueAvailability dla, LeagueId id) { }
	}
}
