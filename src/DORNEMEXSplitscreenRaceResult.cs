/*
 * Shows the current place of the default focus car for the assigned viewport as an ordinal;
 * SetViewportIndex must run before enabling, or viewport 0 is used.
 */
using UnityEngine;
using TMPro;

public class DORNEMEXSplitscreenRaceResult : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField]
    private TextMeshProUGUI m_finish_pos;

    private int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int idx)
    {
        m_viewport_idx = idx;
    }

    private void Awake()
    {
    }

    private void OnEnable()
    {
        int car_index = DORNEMEXGameMaster.GetGlobal().GetDefaultFocusCar(m_viewport_idx);
        int place = DORNEMEXPhysXProvider.GetGlobal().GetCarPlace(car_index);
        m_finish_pos.text = VSUtil.FormatOrdinal(place);
    }
}
