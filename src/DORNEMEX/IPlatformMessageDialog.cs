using System.Collections;

namespace DORNEMEX
{
    /// <summary>
    /// Shows and hides system message dialogs.
    /// </summary>
    public interface IPlatformMessageDialog
    {
        // This yield statement returns when the dialog message has been dismissed:
        IEnumerator DisplayMessage(string msg);

        // Force a message to disappear:
        void CancelMessage();
    }
}
