/*
 * Writes a title and a result string into two Inspector-set text fields. It also defines names for
 * the two animator states the results presenter plays.
 */
using TMPro;
using UnityEngine;

public class DORNEMEXRaceResultsView : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_race_result_text;

	[SerializeField]
	private TextMeshProUGUI m_race_result_title;

	public const string ANIM_STATE_RACE_RESULTS_EXIT_POS = "RaceResultsExitPos";

	public const string ANIM_STATE_RACE_RESULTS_EXIT_POS_SECOND_STAGE = "RaceResultsExitPos_SecondStage";

	public void SetRaceResults(string race_title, string race_results)
	{
		m_race_result_title.text = race_title;
		m_race_result_text.text = race_results;
	}
}
