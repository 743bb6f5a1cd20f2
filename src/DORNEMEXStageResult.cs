/*
 * When enabled, shows the focus car's place for its viewport as an ordinal, together with the
 * current stage number; the viewport index should be set first.
 */
using UnityEngine;
using TMPro;

public class DORNEMEXStageResult : MonoBehaviour, IVisualRequiringViewport
{
    [SerializeField]
    private TextMeshProUGUI m_finish_pos;
    [SerializeField]
    private TextMeshProUGUI m_title_text;

    private int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int idx)
    {
        m_viewport_idx = idx;
    }

    private void OnEnable()
    {
        int car_index = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
        int place = DORNEMEXPhysXProvider.GetGlobal().GetCarPlace(car_index);
        m_finish_pos.text = VSUtil.FormatOrdinal(place);

        PhysType.StageStatus stage_status = new PhysType.StageStatus();
        PhysDLL.StageGetStatus(stage_status);
        // One is added, so a cur_stage of 0 is shown as STAGE 1.
        m_title_text.text = string.Format("STAGE {0}", stage_status.cur_stage+1);
    }
}
