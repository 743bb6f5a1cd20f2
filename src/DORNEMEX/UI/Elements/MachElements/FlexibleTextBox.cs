using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    // allows us to hide what we don't want
    public class FlexibleTextBox : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_text;

        public void SetData(string text_body)
        {
            // Null or empty text hides the whole box instead of leaving an empty frame.
            gameObject.SetActive(!string.IsNullOrEmpty(text_body));
            m_text.text = text_body;
        }
    }
}
