/*
 * Shows the finish positions on the race summary. In split screen, both player cars are listed
 * with driver names, the better-placed car on the first line. Otherwise, only the default focus
 * car of viewport 0 is listed, under a fixed label. Two Inspector arrays of objects are then
 * switched so one set is active only in split screen and the other only outside it.
 */
using DORNEMEX;
using TMPro;
using UnityEngine;

public class DORNEMEXRaceSummaryView : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_objects_to_turn_on_for_splitscreen;

	[SerializeField]
	private GameObject[] m_objects_to_turn_off_for_splitscreen;

	[SerializeField]
	private TextMeshProUGUI m_player1_name;

	[SerializeField]
	private TextMeshProUGUI m_player1_pos;

	[SerializeField]
	private TextMeshProUGUI m_player2_name;

	[SerializeField]
	private TextMeshProUGUI m_player2_pos;

	private static IPersona get_persona_for_car(int car)
	{
		CarList global = CarList.GetGlobal();
		return global[car].persona;
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Reads the car's zero-based position from the race results handler by participant id and
	/// shows it one-based. The name is either the persona's driver name or the fixed label.
	/// </summary>
	private void set_result_line(TextMeshProUGUI name, TextMeshProUGUI pos, int car, bool use_persona_name)
	{
		DORNEMEXOptionsHub global = DORNEMEXOptionsHub.GetGlobal();
		CarList global2 = CarList.GetGlobal();
		int num = global.GetRaceResultsHandler().GetResultByParticipantId(global2[car].passport.participant_id).pos;
		pos.text = VSUtil.FormatOrdinal(num + 1);
		if (use_persona_name)
		{
			name.text = get_persona_for_car(car).driverName;
		}
		else
		{
			name.text = "My Finish Position";
		}
	}

	private void OnEnable()
	{
		DORNEMEXGameMaster global = DORNEMEXGameMaster.GetGlobal();
		bool flag = Overlay.OverlayHelper.IsSplitscreen();
		if (flag)
		{
			CRecordProvider recordProvider = DORNEMEXProviderManager.GetGlobal().GetRecordProvider();
			int placeByCar = recordProvider.GetPlaceByCar(global.GetPlayerCar(0));
			int placeByCar2 = recordProvider.GetPlaceByCar(global.GetPlayerCar(1));
			// A lower place value ranks higher, and a tie keeps player 0 on the first line. For
			// example, places 3 and 1 take the else branch and put player 1's car first.
			if (placeByCar <= placeByCar2)
			{
				set_result_line(m_player1_name, m_player1_pos, global.GetPlayerCar(0), true);
				set_result_line(m_player2_name, m_player2_pos, global.GetPlayerCar(1), true);
			}
			else
			{
				set_result_line(m_player1_name, m_player1_pos, global.GetPlayerCar(1), true);
				set_result_line(m_player2_name, m_player2_pos, global.GetPlayerCar(0), true);
			}
		}
		else
		{
			// Outside split screen, only the first line is written, and the player 2 texts keep
			// whatever they held.
			set_result_line(m_player1_name, m_player1_pos, global.GetDefaultFocusCar(0), false);
		}
		// Null array entries are skipped.
		for (int i = 0; i < m_objects_to_turn_on_for_splitscreen.Length; i++)
		{
			if (m_objects_to_turn_on_for_splitscreen[i] != null)
			{
				m_objects_to_turn_on_for_splitscreen[i].SetActive(flag);
			}
		}
		for (int j = 0; j < m_objects_to_turn_off_for_splitscreen.Length; j++)
		{
			if (m_objects_to_turn_off_for_splitscreen[j] != null)
			{
				m_objects_to_turn_off_for_splitscreen[j].SetActive(!flag);
			}
		}
	}
}
