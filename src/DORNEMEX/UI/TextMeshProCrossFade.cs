/*
 * Text counterpart of the sprite cross-fade: the previous text moves to the old label, the new
 * text goes to the new label, and the inherited canvas-group fade runs.
 */
using DORNEMEX.Utility.Coroutines;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI
{
    public class TextMeshProCrossFade : CanvasGroupCrossFade
    {
        // Properties ----------------
        [SerializeField] TextMeshProUGUI m_text_old;
        [SerializeField] TextMeshProUGUI m_text_new;

        public void SetNewText(string new_text, bool animate)
        {
            // Identical text is ignored, so no fade restarts.
            if (m_text_new.text != new_text)
            {
                m_text_old.text = m_text_new.text;
                m_text_new.text = new_text;
                SetCanvasGroup(animate);
            }
        }
    }
}
