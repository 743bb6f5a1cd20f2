/*
 * On each enable, shows the root only when DORNEMEXRaceResultsPresenter says the chase header is
 * active. In that case it first sets the logo to the chase graphic for the previous event index.
 */
using Overlay;
using UnityEngine;
using UnityEngine.UI;

public class DORNEMEXResultsChaseHeaderView : MonoBehaviour
{
	[SerializeField]
	private GameObject m_root;

	[SerializeField]
	private Image m_chase_logo;

	public const float RESULTS_CHASE_VERTICAL_OFFSET = -87f;

	public void OnEnable()
	{
		bool flag = DORNEMEXRaceResultsPresenter.IsResultsChaseHeaderActive();
		ISeasonStandingState seasonStandingState = DORNEMEXGameMaster.GetGlobal().GetSeasonStandingState();
		if (flag)
		{
			m_chase_logo.sprite = seasonStandingState.GetChaseGraphic(seasonStandingState.GetPreviousEventIdx());
		}
		m_root.SetActive(flag);
	}
}
