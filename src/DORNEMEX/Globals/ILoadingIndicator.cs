namespace DORNEMEX.Globals
{
    /// <summary>
    /// A loading indicator; StartLoad and EndLoad bracket one load.
    /// </summary>
    public interface ILoadingIndicator
    {
        string Name();
        void StartLoad();
        void EndLoad();
        // displays the provided text inside the text field if it is supported
        void SetLoadingText(string text);
    }
}
