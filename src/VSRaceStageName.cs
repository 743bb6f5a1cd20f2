/*
 * On each enable, labels the current stage: the heat stage name when heats are on, "Race" in race
 * mode, and blank otherwise. The text component is cached in Awake, which runs before OnEnable.
 */
using UnityEngine;
using TMPro;

using DORNEMEX;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSRaceStageName : MonoBehaviour
{
	TextMeshProUGUI t;

	void Awake()
	{
		t = GetComponent<TextMeshProUGUI>();
	}

	void OnEnable()
	{
		if (DORNEMEXGameMaster.GetGlobal().AreHeatsEnabled())
		{
			int stageIdx = PhysDLL.HMGetCurrentStageIdx();
			t.text = HeatHelper.GetStageName(stageIdx);
		}
		else if (Overlay.RacedayRaceModeHelper.GetCurrentRacedayMode() == Overlay.RacedayRaceModeType.RACE)
		{
			t.text = "Race"; 
		}
		else
		{
			t.text = "";
		}
	}
}
