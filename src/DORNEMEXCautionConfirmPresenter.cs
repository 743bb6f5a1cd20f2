/*
 * Puts a title and message from the Inspector on a caution confirmation prompt for each Mode, and
 * shows or hides the prompt's back button. SetMode is the single entry point: it finds the view on
 * the same GameObject and passes it one title and message pair.
 */
using UnityEngine;

/// <summary>
/// Fills the DORNEMEXCautionConfirmView on this same GameObject with the Inspector-set title and message
/// for each prompt mode.
/// </summary>
public class DORNEMEXCautionConfirmPresenter : MonoBehaviour
{
	/// <summary>
	/// Each mode has an explicit number, so an integer stored or passed elsewhere keeps meaning the
	/// same mode even if the members are reordered. SetMode picks its string pair by these values.
	/// </summary>
	public enum Mode
	{
		PracticeRestart = 0,
		QualifyRestart = 1,
		QualifySimResults = 2,
		QualifyDNFResults = 3,
		QualifyAbandon = 4,
		RaceRestart = 5,
		RaceAbandon = 6,
		LeaveTrack = 7,
		RestartEvent = 8,
		OvertimeLineFinish = 9,
		AbandonMultiplayerRace = 10,
		GoToSeasonContenderSelect = 11
	}

	/// <summary>
	/// These fields come in title and message pairs, one pair per mode that SetMode handles, and
	/// SetMode passes them to the view unchanged.
	/// </summary>
	[SerializeField]
	private string m_practice_restart_title_str;

	[SerializeField]
	private string m_practice_restart_msg_str;

	[SerializeField]
	private string m_qualify_restart_title_str;

	[SerializeField]
	private string m_qualify_restart_msg_str;

	[SerializeField]
	private string m_qualify_sim_results_title_str;

	[SerializeField]
	private string m_qualify_sim_results_msg_str;

	/// <summary>
	/// This pair serves Mode.QualifyDNFResults, not QualifySimResults.
	/// </summary>
	[SerializeField]
	private string m_qualify_sim_results_dnf_title_str;

	[SerializeField]
	private string m_qualify_sim_results_dnf_msg_str;

	[SerializeField]
	private string m_qualify_abandon_title_str;

	[SerializeField]
	private string m_qualify_abandon_msg_str;

	[SerializeField]
	private string m_race_restart_title_str;

	[SerializeField]
	private string m_race_restart_msg_str;

	[SerializeField]
	private string m_race_abandon_title_str;

	[SerializeField]
	private string m_race_abandon_msg_str;

	[SerializeField]
	private string m_leave_track_title_str;

	[SerializeField]
	private string m_leave_track_msg_str;

	/// <summary>
	/// This pair serves Mode.RestartEvent.
	/// </summary>
	[SerializeField]
	private string m_event_restart_title_str;

	[SerializeField]
	private string m_event_restart_msg_str;

	[SerializeField]
	private string m_race_overtime_line_finish_title_str;

	[SerializeField]
	private string m_race_overtime_line_finish_msg_str;

	/// <summary>
	/// Mode.AbandonMultiplayerRace uses this field as its title and the next one as its message.
	/// </summary>
	[SerializeField]
	private string m_abandon_multiplayer_race_title;

	[SerializeField]
	private string m_abandon_multiplayer_race_str;

	/// <summary>
	/// Needs an DORNEMEXCautionConfirmView on this GameObject. Each case sets the title, the message and
	/// the back-button state, so no text from an earlier mode is left behind.
	/// </summary>
	public void SetMode(Mode m)
	{
		// The view is looked up on every call rather than cached. If no view is on this
		// GameObject, the first SetTitle call fails.
		DORNEMEXCautionConfirmView component = GetComponent<DORNEMEXCautionConfirmView>();
		switch (m)
		{
		case Mode.PracticeRestart:
			component.SetTitle(m_practice_restart_title_str);
			component.SetMsg(m_practice_restart_msg_str);
			component.EnableBackButton();
			break;
		case Mode.QualifyRestart:
			component.SetTitle(m_qualify_restart_title_str);
			component.SetMsg(m_qualify_restart_msg_str);
			component.EnableBackButton();
			break;
		case Mode.QualifySimResults:
			component.SetTitle(m_qualify_sim_results_title_str);
			component.SetMsg(m_qualify_sim_results_msg_str);
			component.EnableBackButton();
			break;
		case Mode.QualifyDNFResults:
			component.SetTitle(m_qualify_sim_results_dnf_title_str);
			component.SetMsg(m_qualify_sim_results_dnf_msg_str);
			component.EnableBackButton();
			break;
		case Mode.QualifyAbandon:
			component.SetTitle(m_qualify_abandon_title_str);
			component.SetMsg(m_qualify_abandon_msg_str);
			component.EnableBackButton();
			break;
		case Mode.RaceRestart:
			component.SetTitle(m_race_restart_title_str);
			component.SetMsg(m_race_restart_msg_str);
			component.EnableBackButton();
			break;
		case Mode.RaceAbandon:
			component.SetTitle(m_race_abandon_title_str);
			component.SetMsg(m_race_abandon_msg_str);
			component.EnableBackButton();
			break;
		case Mode.LeaveTrack:
			component.SetTitle(m_leave_track_title_str);
			component.SetMsg(m_leave_track_msg_str);
			component.EnableBackButton();
			break;
		case Mode.RestartEvent:
			component.SetTitle(m_event_restart_title_str);
			component.SetMsg(m_event_restart_msg_str);
			component.EnableBackButton();
			break;
		// This is the only case that hides the back button, so this prompt offers no way back.
		case Mode.OvertimeLineFinish:
			component.SetTitle(m_race_overtime_line_finish_title_str);
			component.SetMsg(m_race_overtime_line_finish_msg_str);
			component.DisableBackButton();
			break;
		case Mode.AbandonMultiplayerRace:
			component.SetTitle(m_abandon_multiplayer_race_title);
			component.SetMsg(m_abandon_multiplayer_race_str);
			component.EnableBackButton();
			break;
		// A mode with no case trips the debug assert and leaves the view showing whatever it
		// showed before.
		default:
			DORNEMEXDebug.Assert(false);
			break;
		}
	}
}
