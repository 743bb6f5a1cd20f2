/*
 * Presents the race results banner. Activate arms it, and the next enable plays the present sound
 * and runs a coroutine that plays the exit animation, waits, switches the viewport 0 camera to TV,
 * waits again, then signals the slide. IsSlideComplete reports when that sequence has finished.
 * Every frame, Update writes the focus car's current place under a title chosen by heat stage.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using UnityEngine;

public class DORNEMEXRaceResultsPresenter : MachVisualComponent
{
	private DORNEMEXRaceResultsView m_view;

	private Animator m_animator;

	private bool m_slide_complete;

	private bool m_should_activate;

	private string m_title_of_finish_position;

	private int m_viewport_idx;

	/// <summary>
	/// This is true only when season standings exist and the player is in the chase. The results
	/// chase header view uses it to show or hide itself.
	/// </summary>
	public static bool IsResultsChaseHeaderActive()
	{
		Overlay.ISeasonStandingState seasonStandingState = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
		if (seasonStandingState.HasSeasonStandings())
		{
			return seasonStandingState.IsPlayerInChase();
		}
		return false;
	}

	private void Awake()
	{
		m_view = GetComponent<DORNEMEXRaceResultsView>();
		m_animator = GetComponent<Animator>();
		m_title_of_finish_position = "Finish Position";
	}

	protected override void OnEnable()
	{
		// Presentation runs only after Activate. The flag is cleared at once, so a later enable
		// without Activate does not replay the sequence.
		if (m_should_activate)
		{
			Overlay.OverlayHelper.PlaySound(UISound.Present);
			StartCoroutine(crt_present_screen());
			m_should_activate = false;
			if (PhysDLL.HMHeatsAreActive())
			{
				int num = PhysDLL.HMGetCurrentStageIdx();
				m_title_of_finish_position = HeatHelper.GetStageName(num) + " Finish Position";
			}
			else
			{
				m_title_of_finish_position = "Finish Position";
			}
		}
		base.OnEnable();
	}

	/// <summary>
	/// Runs in order: the animator state, 0.75 s, the camera change, 1 s, then the unpresent sound.
	/// m_slide_complete becomes true only after PlayTransition yields back.
	/// </summary>
	private IEnumerator crt_present_screen()
	{
		m_slide_complete = false;
		List<IAnimatableSequenceBlock> list = new List<IAnimatableSequenceBlock>();
		DORNEMEXAnimator dorneMexAnimator = new DORNEMEXAnimator(m_animator, "RaceResultsExitPos", false);
		list.Add(new DORNEMEXAnimSequenceAnimator(dorneMexAnimator, true));
		list.Add(new DORNEMEXAnimSequenceWait(0.75f));
		list.Add(new DORNEMEXAnimSequenceAction(notify_race_results_camera_change));
		list.Add(new DORNEMEXAnimSequenceWait(1f));
		list.Add(new DORNEMEXAnimSequenceAction(signal_slide));
		DORNEMEXAnimSequence seq = new DORNEMEXAnimSequence(list, false);
		Overlay.OverlayHelper.PlaySound(UISound.PresentBig);
		yield return m_anim_system.PlayTransition(seq, true);
		m_slide_complete = true;
	}

	private void notify_race_results_camera_change()
	{
		DORNEMEXGameMaster.GetGlobal().ForceCamera(m_viewport_idx, PhysType.CameraTypeEnum.CAMERA_TV);
		PhysDLL.CameraConfigureTV(PhysType.TVCamFlags.ClassicOnly);
	}

	public void Activate()
	{
		m_should_activate = true;
		m_slide_complete = false;
		// Activate can run before Unity has called Awake, for example while the object is
		// inactive, so Awake is run here to fetch the view and animator first.
		if (m_view == null)
		{
			Awake();
		}
		m_view.SetRaceResults("", "");
		m_viewport_idx = 0;
	}

	public void ActivateSecondStage()
	{
		m_animator.Play("RaceResultsExitPos_SecondStage");
	}

	public bool IsSlideComplete()
	{
		return m_slide_complete;
	}

	private void signal_slide()
	{
		Overlay.OverlayHelper.PlaySound(UISound.Unpresent);
	}

	private void Update()
	{
		// The zero-based place of viewport 0's focus car is shown one-based, so place 0 becomes
		// FormatOrdinal(1).
		int defaultFocusCar = DORNEMEXGameMaster.GetGlobal().GetDefaultFocusCar(0);
		int num = DORNEMEXProviderManager.GetGlobal().GetRecordProvider().GetPlaceByCar(defaultFocusCar) + 1;
		m_view.SetRaceResults(m_title_of_finish_position, VSUtil.FormatOrdinal(num));
	}
}
