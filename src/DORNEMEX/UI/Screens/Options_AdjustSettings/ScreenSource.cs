/*
 * Enumerates the screens a settings screen can be tied to, with NONE for none of them; the values
 * run from 0 to 6 in order.
 */
namespace DORNEMEX.UI.Screens.Options_AdjustSettings {
	public enum ScreenSource {
		INTRO,
		OPTIONS,
		RACE,
		CHAMPIONSHIP,
		CAREER,
		CAREER_INTRO,
		NONE
	}
}
