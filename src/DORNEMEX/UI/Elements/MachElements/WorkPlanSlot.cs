/*
 * Shows or hides a work plan slot's text field object on request.
 */
using UnityEngine;


namespace DORNEMEX.UI.Elements.MachElements
{
public class WorkPlanSlot : MonoBehaviour
{
    [SerializeField] private GameObject m_text_field = null;

    public void ShowText(bool show)
    {
        m_text_field.SetActive(show);
    }
}
}
