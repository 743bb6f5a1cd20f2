/*
 * On enable with heats enabled, shows the name of the pending heat stage and the focus car's
 * starting position in it. Once the pending stage index reaches the stage count, both labels read
 * Event Complete instead. Without heats, the labels keep their previous text.
 */
using TMPro;
using UnityEngine;

public class VSQualifyAdvance : MonoBehaviour, IVisualRequiringViewport
{
    TextMeshProUGUI m_next_race_style_text;
    TextMeshProUGUI m_starting_pos_text;

    int m_viewport_idx;
    void IVisualRequiringViewport.SetViewportIndex( int viewport_idx )
    {
        m_viewport_idx = viewport_idx;
    }

    void Awake()
    {
        m_next_race_style_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "NextRaceStyleText");
        m_starting_pos_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "StartingPosText");
    }

    void OnEnable()
    {
        int focus_car = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);

        if ( DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled() )
        {
			int cur_stage = PhysDLL.HMGetPendingStageIdx();
			int max_stage = DORNEMEX.HeatHelper.GetStageCount();
			if ( cur_stage < max_stage )
			{
				string heat_name = DORNEMEX.HeatHelper.GetStageName(cur_stage);
				m_next_race_style_text.text = heat_name;

				// Adding 1 turns the zero-based slot into the shown position, so slot 0 becomes 1.
				int starting_pos = PhysDLL.HMGetStageStartingPositionForCar(cur_stage, focus_car) + 1;
				m_starting_pos_text.text = "Starting " + DORNEMEX.Utility.StringUtil.MakeOrdinalString(starting_pos);
			}
			else
			{
				m_next_race_style_text.text = "Event Complete";
				m_starting_pos_text.text = "Event Complete";
			}
        }
    }
}
