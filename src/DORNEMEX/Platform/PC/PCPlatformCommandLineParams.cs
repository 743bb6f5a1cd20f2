/*
 * Answers the platform's launch-option queries by checking the process command line through
 * CommandLineArgumentHelper on every call, with nothing cached. Several answers are composed from
 * others. Either kiosk role turns on LAN discovery and the jump straight to multiplayer. The
 * automated QA flag enables screen-name reporting and the crazy button masher, and the headless
 * test flag drives the affirming masher. Options that take a value return null, -1, "" or leave
 * the ref argument unchanged when the parameter is absent or cannot be used.
 */
using System;


namespace DORNEMEX.Platform.PC {
	/// <summary>
	/// The reset-graphics flag uses the single-dash -DORNEMEX form shared with the Steam class,
	/// while all other flags here use two dashes.
	/// </summary>
	public class PCPlatformCommandLineParams : IPlatformCommandLineParams {
		static bool is_argument_present(string key) {
			return CommandLineArgumentHelper.ArgExists(key);
		}

		/// <summary>
		/// Rejects null, empty and any value that starts with "-", so GetUsernameOverride returns
		/// null instead of a value that looks like another flag.
		/// </summary>
		static bool is_plausible_username(string arg) {
			return !string.IsNullOrEmpty(arg) && !arg.StartsWith("-");
		}

		/// <summary>
		/// These testing hooks return false here, so the kiosk and pro-spectator answers that OR
		/// them in depend only on their command-line flags.
		/// </summary>
		static bool testing_lan_kiosk_client() {
			return false;
		}

		static bool testing_lan_kiosk_observer() {
			return false;
		}

		static bool testing_pro_spectator_mode() {
			return false;
		}

		static bool is_lan_kiosk_client() {
			return is_argument_present("--lan-kiosk-client")
				|| testing_lan_kiosk_client();
		}

		static bool is_lan_kiosk_lobby_observer() {
			return is_argument_present("--lan-kiosk-lobby-observer")
				|| testing_lan_kiosk_observer();
		}

		static bool is_headless_multiplayer_test_build() {
			return is_argument_present("--headless-multiplayer-test");
		}

		static bool is_automated_qa_test_build() {
			return is_argument_present("--automated-qa-test");
		}

		bool IPlatformCommandLineParams.ShouldResetGraphics() {
			return is_argument_present("-DORNEMEX-reset-graphics-settings");
		}

		bool IPlatformCommandLineParams.ShouldClearCloudSaveData() {
			return false;
		}

		bool IPlatformCommandLineParams.IsLANKioskClient() {
			return is_lan_kiosk_client();
		}

		bool IPlatformCommandLineParams.IsLANKioskLobbyObserver() {
			return is_lan_kiosk_lobby_observer();
		}

		/// <summary>
		/// Discovery can be requested directly, and it is also implied by either kiosk role, so a
		/// kiosk needs no separate --lan-discovery flag.
		/// </summary>
		bool IPlatformCommandLineParams.IsLANServiceDiscoveryEnabled() {
			return is_argument_present("--lan-discovery")
				|| is_lan_kiosk_client()
				|| is_lan_kiosk_lobby_observer();
		}

		bool IPlatformCommandLineParams.ShouldJumpDirectlyToMultiplayer() {
			return is_lan_kiosk_client()
				|| is_lan_kiosk_lobby_observer()
				|| is_headless_multiplayer_test_build();
		}

		bool IPlatformCommandLineParams.ShouldAutomaticallySpectate() {
			return is_argument_present("--auto-spectate");
		}

		/// <summary>
		/// Marketing and debug builds get these controls with no flag at all; other builds need the
		/// lobby-observer role or --enable-spectator-controls.
		/// </summary>
		bool IPlatformCommandLineParams.ShouldEnableDeluxeSpectatorControls() {
			return Policy.IsMarketingBuild()
				|| Policy.IsDebugBuild()
				|| is_lan_kiosk_lobby_observer()
				|| testing_pro_spectator_mode()
				|| is_argument_present("--enable-spectator-controls");
		}

		bool IPlatformCommandLineParams.CanBrowseAllMultiplayerGameSessions() {
			return is_argument_present("--mp-browse-all-platforms")
				|| testing_pro_spectator_mode();
		}

		bool IPlatformCommandLineParams.ShouldHideSpectatorUI() {
			return is_argument_present("--hide-spectator-ui")
				|| testing_pro_spectator_mode();
		}

		/// <summary>
		/// The testing hook's fixed name wins over any --username value; here it returns false, so
		/// the parameter decides.
		/// </summary>
		string IPlatformCommandLineParams.GetUsernameOverride() {
			if (testing_lan_kiosk_client()) {
				return "CHEEZE";
			}

			string arg = CommandLineArgumentHelper.GetArgParameter("--username");
			if (!is_plausible_username(arg)) {
				return null;
			}

			return arg;
		}

		/// <summary>
		/// Returns "" rather than null when the parameter is absent.
		/// </summary>
		string IPlatformCommandLineParams.EsportTestPlatformUserID() {
			string arg = CommandLineArgumentHelper.GetArgParameter("--esport-platform-user-id");
			return arg ?? "";
		}

		/// <summary>
		/// -1 means no override. A missing value and unparseable text both give -1, so "abc" gives
		/// -1 and "5" gives 5. Only parse failure is checked, so "0" comes back as 0.
		/// </summary>
		int IPlatformCommandLineParams.GetMultiplayerRaceLapsOverride() {
			if (testing_lan_kiosk_observer()) {
				return 2;
			}

			string arg = CommandLineArgumentHelper.GetArgParameter("--override-mp-laps");
			if (arg == null) {
				return -1;
			}

			int laps;
			if (!int.TryParse(arg, out laps)) {
				return -1;
			}

			return laps;
		}

		/// <summary>
		/// The logic is inverted: reset is allowed unless --no-career-reset is present.
		/// </summary>
		bool IPlatformCommandLineParams.IsCareerResetAllowed() {
			return !is_argument_present("--no-career-reset");
		}

		bool IPlatformCommandLineParams.IsOnlyCareerModeAllowed() {
			return is_argument_present("--only-career-mode");
		}

		bool IPlatformCommandLineParams.IsAutomatedQATest() {
			return is_automated_qa_test_build();
		}

		bool IPlatformCommandLineParams.ShouldReportAllScreenNames() {
			return is_automated_qa_test_build() ||
					is_argument_present("--report-screen-names");
		}

		/// <summary>
		/// The flag name is built from the id's string form, giving one --force-league-&lt;id&gt;
		/// flag per league. Enum.TryParse accepts a case-sensitive member name or a number. On a
		/// missing or unparseable value, dla keeps whatever the caller passed in.
		/// </summary>
		void IPlatformCommandLineParams.OverrideDebugLeagueAvailability(ref LeagueInfo.DebugLeagueAvailability dla, LeagueId id) {
			string arg = CommandLineArgumentHelper.GetArgParameter($"--force-league-{id}");
			if (arg == null) {
				return;
			}

			if (!Enum.TryParse<LeagueInfo.DebugLeagueAvailability>(arg, out var v)) {
				return;
			}

			dla = v;
		}

		bool IPlatformCommandLineParams.IsCrazyButtonMasherEnabled() {
			return is_automated_qa_test_build();
		}

		bool IPlatformCommandLineParams.IsAffirmingButtonMasherEnabled() {
			return is_headless_multiplayer_test_build();
		}

		bool IPlatformCommandLineParams.IsHeadlessMultiplayerTestBuild() {
			return is_headless_multiplayer_test_build();
		}

		bool IPlatformCommandLineParams.ShouldPaveTheWorld() {
			// Release builds ignore the flag entirely.
			return !Policy.IsReleaseBuild() && is_argument_present("--pave-the-world");
		}

		bool IPlatformCommandLineParams.ShouldHideButtonPrompts() {
			return is_argument_present("--hide-button-prompts");
		}

		string IPlatformCommandLineParams.GetSavedataArchivePath() {
			// Returns null when the parameter is absent.
			return CommandLineArgumentHelper.GetArgParameter("--savedata-archive-path");
		}

	} // class PCPlatformCommandLineParams

} // namespace DORNEMEX.Platform.PC
