/*
 * Runs the first-time intro as a coroutine state machine: each loop pass shows one screen through
 * MachUIWindowManager.DoScreen, waits for it to close, then picks the next state from that
 * screen's result. Each screen has a FROM_BEGINNING and a FROM_END state, so the handler knows
 * whether the player reached it by going forward or back. Choosing an experience applies default
 * settings and track settings for it. Only the advanced choice leads on to the settings tabs. Once
 * the loop reaches EXIT, the intro is marked as shown and saved to the memory card.
 */
using System.Collections;

using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.UI.Screens.Intro_Welcome;
using DORNEMEX.UI.Screens.Intro_InputSelection;
using DORNEMEX.UI.Screens.Options_AdjustSettings;
using DORNEMEX.UI.Screens.Intro_DifficultySelection;
using DORNEMEX.UI.Screens.Intro_WinJingle;
using DORNEMEX.UI.Screens.Options_TabRoot;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.Utility.MemCard;
using DORNEMEX.Types;
using Defaults = DORNEMEX.GameState.Settings.Defaults;

namespace DORNEMEX.UI {
	/*************************************************************************************************************/
	public class IntroRunner : AModeRunner {
		/*********************************************************************************************************/
		private enum STATE {
			WELCOME_FROM_BEGINNING,
			WELCOME_FROM_END,
			CHOOSE_EXPERIENCE_FROM_BEGINNING,
			CHOOSE_EXPERIENCE_FROM_END,
			ADJUST_SETTINGS_FROM_BEGINNING,
			ADJUST_SETTINGS_FROM_END,
			INPUT_SELECTION_FROM_BEGINNING,
			INPUT_SELECTION_FROM_END,
			CHOOSE_JINGLE_FROM_BEGINNING,
			CHOOSE_JINGLE_FROM_END,
			EXIT
		}

		/// <summary>
		/// Tracks the current screen and the direction the player came from; Run sets it again on
		/// entry, so a second run starts at the welcome screen.
		/// </summary>
		private STATE state = STATE.WELCOME_FROM_BEGINNING;

		/*********************************************************************************************************/
		private bool should_show_input_selection_screen() {
			// Only PC platforms ask which input device is used; other platforms skip from welcome
			// straight to the experience choice.
			return PlatformProxy.platformFeatures.GetPlatformType().isPC;
		}

		/*********************************************************************************************************/
		public override IEnumerator Run() {
			state = STATE.WELCOME_FROM_BEGINNING;

			while (state != STATE.EXIT) {
				switch (state) {
					/***********************************************************************************************/
					case STATE.WELCOME_FROM_BEGINNING:
					case STATE.WELCOME_FROM_END: {
						// The welcome result is never read, so leaving this screen always moves
						// forward.
						Intro_WelcomeHandler welcome_handler = new Intro_WelcomeHandler(state == STATE.WELCOME_FROM_BEGINNING ? HandlerAction.HA_NEXT : HandlerAction.HA_BACK);
						yield return MachUIWindowManager.DoScreen(welcome_handler);

						if (should_show_input_selection_screen()) {
							state = STATE.INPUT_SELECTION_FROM_BEGINNING;
						}
						else {
							state = STATE.CHOOSE_EXPERIENCE_FROM_BEGINNING;
						}
					}
						break;
					/***********************************************************************************************/
					case STATE.INPUT_SELECTION_FROM_BEGINNING:
					case STATE.INPUT_SELECTION_FROM_END: {
						// Going back from here returns to welcome; any other selection stores the
						// input choice and moves on.
						Intro_InputSelectionHandler input_selection_handler = new Intro_InputSelectionHandler(false, state == STATE.INPUT_SELECTION_FROM_BEGINNING ? HandlerAction.HA_NEXT : HandlerAction.HA_BACK);
						yield return MachUI.MachUIWindowManager.DoScreen(input_selection_handler);
						Intro_InputSelectionReturn results = input_selection_handler.GetReturnValue();
						if (results.selection == Intro_InputSelectionReturn.ReturnValue.BACK) {
							state = STATE.WELCOME_FROM_END;
						}
						else {
							// Only player 0's settings are changed: the wheel hint is true for a
							// WHEEL selection and false for any other non-back selection.
							GSProxy.playerState.GetPerPlayerSettingsData(0).wheelHint = results.selection == Intro_InputSelectionReturn.ReturnValue.WHEEL;
							state = STATE.CHOOSE_EXPERIENCE_FROM_BEGINNING;
						}
					}
						break;
					/***********************************************************************************************/
					case STATE.CHOOSE_EXPERIENCE_FROM_BEGINNING:
					case STATE.CHOOSE_EXPERIENCE_FROM_END: {
						Intro_DifficultySelectionHandler intro_mach_choose_experience = new Intro_DifficultySelectionHandler(state == STATE.CHOOSE_EXPERIENCE_FROM_BEGINNING ? HandlerAction.HA_NEXT : HandlerAction.HA_BACK);

						yield return MachUIWindowManager.DoScreen(intro_mach_choose_experience);

						// EXIT steps back to whichever screen came before on this platform, using
						// the same PC check as the welcome step.
						if (intro_mach_choose_experience.GetReturnValue().selection == Intro_DifficultySelectionReturn.ReturnValue.EXIT) {
							if (should_show_input_selection_screen()) {
								state = STATE.INPUT_SELECTION_FROM_END;
							}
							else {
								state = STATE.WELCOME_FROM_END;
							}
						}
						else {
							// EXIT is the default, so a selection not listed below ends the intro
							// without applying any settings.
							state = STATE.EXIT;  // will override to adjust settings for advanced
							switch (intro_mach_choose_experience.GetReturnValue().selection) {
								case Intro_DifficultySelectionReturn.ReturnValue.CASUAL:
									set_all_settings(Experience.Casual);
									break;

								case Intro_DifficultySelectionReturn.ReturnValue.NORMAL:
									set_all_settings(Experience.Normal);
									break;

								case Intro_DifficultySelectionReturn.ReturnValue.SKILLED:
									set_all_settings(Experience.Skilled);
									break;

								case Intro_DifficultySelectionReturn.ReturnValue.EXPERT:
									set_all_settings(Experience.Expert);
									break;

								case Intro_DifficultySelectionReturn.ReturnValue.ADVANCED:
									set_all_settings(Experience.Advanced);
									// Advanced defaults are applied before the settings screen
									// opens, so the tabs start from them; backing out of the tabs
									// keeps them until another experience is chosen.
									state = STATE.ADJUST_SETTINGS_FROM_BEGINNING;
									break;
							}
						}
					}
						break;
					/***********************************************************************************************/
					case STATE.ADJUST_SETTINGS_FROM_BEGINNING:
					case STATE.ADJUST_SETTINGS_FROM_END: {
						// The top bar is shown with a scrim only while the settings tabs are open
						// and is switched off once they close.
						ModeTopBar.Instance.SetMode(ModeTopBar.BarMode.ON_WITH_SCRIM);
						Options_TabRootHandler intro_adjust_settings =
							new Options_TabRootHandler(ScreenSource.INTRO);

						yield return MachUIWindowManager.DoScreen(intro_adjust_settings);

						ModeTopBar.Instance.SetMode(ModeTopBar.BarMode.OFF);

						// Only HA_BACK_OUT returns to the experience choice; every other exit
						// action ends the intro.
						if (intro_adjust_settings.GetReturnValue().actionToExit == HandlerAction.HA_BACK_OUT) {
							state = STATE.CHOOSE_EXPERIENCE_FROM_END;
						}
						else {
							state = STATE.EXIT;
						}
					}
						break;
					/***********************************************************************************************/
					case STATE.CHOOSE_JINGLE_FROM_BEGINNING:
					case STATE.CHOOSE_JINGLE_FROM_END: {
						Intro_WinJingleHandler winJingleHandler = new Intro_WinJingleHandler(true,
							state == STATE.CHOOSE_JINGLE_FROM_BEGINNING ?
							HandlerAction.HA_NEXT :
							HandlerAction.HA_BACK);

						yield return MachUIWindowManager.DoScreen(winJingleHandler);

						if (winJingleHandler.GetReturnValue().selection ==
							Intro_WinJingleReturn.ReturnValue.BACK) {
							// Back from this screen goes to the experience choice.
							state = STATE.CHOOSE_EXPERIENCE_FROM_END;
						}
						else {
							state = STATE.EXIT;
						}
					}
						break;
				}
			}

			// Runs only after the loop has reached EXIT, so the flag and the save happen once per
			// run.
			yield return prep_for_exit();

			yield return null;
		}

		/*********************************************************************************************************/
		private static IEnumerator prep_for_exit() {
			GSProxy.playerState.SetHasShownIntro(true);
			// The SetHasShownIntro flag above is set before the save starts, so the save includes
			// it.
			yield return MemCardSystem.Save();
		}

		/*********************************************************************************************************/
		private static void set_all_settings(Experience experience) {
			// General settings come from the experience defaults first, then track settings are
			// applied for each game mode.
			Defaults.SetDefaultsForExperience(GSProxy.playerState.GetSettingsData(), experience);
			set_all_track_settings(experience);
		}

		/*********************************************************************************************************/
		private static void set_all_track_settings(Experience experience) {
			// Each mode is made current before its track settings are fetched and reset, so every
			// one of the three modes gets the experience's track defaults.
			GSProxy.SetCurrentGameMode(GSProxy.GameMode.QUICK_RACE);
			set_track_settings_for_experience(experience);

			GSProxy.SetCurrentGameMode(GSProxy.GameMode.CHAMPIONSHIP);
			set_track_settings_for_experience(experience);

			GSProxy.SetCurrentGameMode(GSProxy.GameMode.CAREER);
			set_track_settings_for_experience(experience);

			// The current mode is always left as MAIN_MENU, whatever mode was current before this
			// call.
			GSProxy.SetCurrentGameMode(GSProxy.GameMode.MAIN_MENU);
		}

		/*********************************************************************************************************/
		private static void set_track_settings_for_experience(Experience experience) {
			// Writes the experience's track defaults into whatever GetTrackSettingsData returns
			// while the current game mode is active.
			TrackSettingsDefaults.SetDefaultsForExperience(
				GSProxy.gameState.GetTrackSettingsData(),
				experience);
		}
	}
}
