/*
 * Defines popup button choices and shown or hidden button states, plus a separate screen-state
 * enum for competition stats.
 */
namespace DORNEMEX.UI.Screens.Popups.BasicPopup {
    /// <summary>
    /// Each value has two names, such as OPTION1 and ACCEPT, which are both 0, so a switch can list
    /// only one name per value.
    /// </summary>
    public enum OptionChosen
	{
        OPTION1 = 0,
        ACCEPT = 0,

        OPTION2 = 1,
        BACK = 1, 

        OPTION3 = 2,
        CANCEL = 2
    }

	public enum PopupButtonState
	{
        SHOW,
        HIDE
    }
}
namespace DORNEMEX.UI.Screens.Multiplayer_CompetitionStats
{
    internal enum ScreenState
    {
        NORMAL,
        USER_SELECT
    }
}
