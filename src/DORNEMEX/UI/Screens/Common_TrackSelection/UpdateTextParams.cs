/*
 * Pairs a text field with the string to place in it, for a later text write.
 */
namespace DORNEMEX.UI.Screens.Common_TrackSelection
{
    using TMPro;

    public class UpdateTextParams
    {
        public TextMeshProUGUI txt;
        public string txtVal;

        public UpdateTextParams(TextMeshProUGUI t, string txt_val)
        {
            txt = t;
            txtVal = txt_val;
        }
    }
}
