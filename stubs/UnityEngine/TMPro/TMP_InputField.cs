// Stand-in for TextMesh Pro's input field: holds the text the game sets and gives it back; no
// keyboard reaches it.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }
}
