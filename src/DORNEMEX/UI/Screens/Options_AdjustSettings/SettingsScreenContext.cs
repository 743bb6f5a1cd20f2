/*
 * Tells whether the settings screen runs inside a tabbed interface or stands alone.
 */
namespace DORNEMEX.UI.Screens.Options_AdjustSettings
{
    public enum SettingsScreenContext
    {
        TABBED_INTERFACE,
		STANDALONE
    }
}
