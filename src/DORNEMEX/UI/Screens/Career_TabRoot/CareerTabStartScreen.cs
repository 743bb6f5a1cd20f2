namespace DORNEMEX.UI.Screens.Career_TabRoot
{
    /// <summary>
    /// The tab that the career tab root opens on: its default tab, or the about-me tab when
    /// coming back from the character creator or paint kit.
    /// </summary>
    public enum CareerTabStartScreen
    {
        DEFAULT,
        ABOUT,
    }
}
