namespace DORNEMEX.Platform.PC {
	/* This class exists to giv Steam whisker-hosted PC builds the
	 * ability to overwrite their settings with a fresh set of defaults
	 * (down in the bowels of the settings system, only the Platform itself
	 * is allowed to set a DORNEMEX-prefixed commandline parameter), since we
	 * can only set Steam user launch parameters and not have them appear in
	 * the game executable command line.
	 * This is really only a concern for RC builds or other Whisker-started instances.
	 * */
	public class SteamPlatformCommandLineParams : IPlatformCommandLineParams {
		/// <summary>
		/// Only the reset-graphics and clear-cloud-save flags are read from the command line here.
		/// Every other query returns a fixed value, so Steam-launched builds never enter kiosk,
		/// spectator, QA or test modes.
		/// </summary>
		bool IPlatformCommandLineParams.ShouldResetGraphics() {
			return CommandLineArgumentHelper.ArgExists("-DORNEMEX-reset-graphics-settings");
		}

		bool IPlatformCommandLineParams.ShouldClearCloudSaveData() {
			return CommandLineArgumentHelper.ArgExists("-DORNEMEX-clear-cloud-save-data");
		}

		bool IPlatformCommandLineParams.IsLANKioskClient() {
			return false;
		}

		bool IPlatformCommandLineParams.IsLANKioskLobbyObserver() {
			return false;
		}

		bool IPlatformCommandLineParams.IsLANServiceDiscoveryEnabled() {
			return false;
		}

		bool IPlatformCommandLineParams.ShouldJumpDirectlyToMultiplayer() {
			return false;
		}

		bool IPlatformCommandLineParams.IsHeadlessMultiplayerTestBuild() {
			return false;
		}

		string IPlatformCommandLineParams.GetUsernameOverride() {
			return null;
		}

		/// <summary>
		/// -1 means no override, the same value the PC parser gives when --override-mp-laps is
		/// absent or unparsable.
		/// </summary>
		int IPlatformCommandLineParams.GetMultiplayerRaceLapsOverride() {
			return -1;
		}

		bool IPlatformCommandLineParams.ShouldAutomaticallySpectate() {
			return false;
		}

		bool IPlatformCommandLineParams.ShouldEnableDeluxeSpectatorControls() {
			return false;
		}

		bool IPlatformCommandLineParams.CanBrowseAllMultiplayerGameSessions() {
			return false;
		}

		bool IPlatformCommandLineParams.ShouldHideSpectatorUI() {
			return false;
		}

		bool IPlatformCommandLineParams.ShouldPaveTheWorld() {
			return false;
		}

		/// <summary>
		/// This returns an empty string rather than null, matching the PC parser's result when the
		/// argument is missing.
		/// </summary>
		string IPlatformCommandLineParams.EsportTestPlatformUserID()
		{
			return "";
		}

		/// <summary>
		/// Career reset stays allowed here; the PC parser only turns it off with --no-career-reset.
		/// </summary>
		bool IPlatformCommandLineParams.IsCareerResetAllowed() {
			return true;
		}

		bool IPlatformCommandLineParams.IsOnlyCareerModeAllowed()
		{
			return false;
		}

		bool IPlatformCommandLineParams.IsAutomatedQATest() {
			return false;
		}

		bool IPlatformCommandLineParams.IsCrazyButtonMasherEnabled() {
			return false;
		}

		bool IPlatformCommandLineParams.IsAffirmingButtonMasherEnabled() {
			return false;
		}

		bool IPlatformCommandLineParams.ShouldReportAllScreenNames() {
			return false;
		}

		bool IPlatformCommandLineParams.ShouldHideButtonPrompts() {
			return false;
		}

		string IPlatformCommandLineParams.GetSavedataArchivePath() {
			return null;
		}

		void IPlatformCommandLineParams.OverrideDebugLeagueAvailability(ref LeagueInfo.DebugLeagueAvailability dla, LeagueId id) {
			// Can't override league info; we always use the setting from the server
		}

	} // class SteamPlatformCommandLineParams

} // namespace DORNEMEX.Platform.PC
