/*
 * Sets a y-axis label's text and shows or hides the label; the text is assigned even when the
 * label is hidden.
 */
using UnityEngine;
using TMPro;


namespace DORNEMEX.UI.Elements.MachElements
{
public class GraphYAxisLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_label = null;

    public void SetData(string text, bool show_label)
    {
        m_label.text = text;
        m_label.gameObject.SetActive(show_label);
    }
}
}
