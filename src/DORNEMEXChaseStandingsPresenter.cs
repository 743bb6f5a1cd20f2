/*
 * Each time the object is enabled, builds the chase standings and has the DORNEMEXStandingsHelper
 * on the same GameObject create rows under m_attach_point. It then reports the player as sorted
 * into the standings; Activate clears that flag until the next enable.
 */
using UnityEngine;
using DORNEMEX;
using DORNEMEX.UI;

public class DORNEMEXChaseStandingsPresenter : MonoBehaviour, ISeasonStandingsVisualElement
{
	private DORNEMEXStandingsHelper m_standings_helper;

	[SerializeField]
	private GameObject m_attach_point;

	private const bool IS_CHASE = true;

	private SeasonStandingsHelper.DriverStandingsInfo[] m_standings;

	private bool m_is_player_sorted_into_standings;

	/// <summary>
	/// This needs a DORNEMEXStandingsHelper on this GameObject. The rows are rebuilt on every
	/// enable, not only the first.
	/// </summary>
	private void OnEnable()
	{
		m_standings_helper = GetComponent<DORNEMEXStandingsHelper>();
		m_standings = SeasonStandingsHelper.MakeChaseStandings();
		m_standings_helper.GetStandingsRows(m_standings, m_attach_point, 14, true);
		m_is_player_sorted_into_standings = true;
	}

	private bool in_promotion_zone(int idx)
	{
		return idx < 4;
	}

	private bool in_elimination_danger(int idx)
	{
		return idx > SeasonStandingsHelper.GetChaseCutoffIdx();
	}

	/// <summary>
	/// No animation runs here, so there is nothing to skip.
	/// </summary>
	void ISeasonStandingsVisualElement.PleaseSkipAnimation()
	{
		return;
	}

	bool ISeasonStandingsVisualElement.IsPlayerSortedIntoStandings()
	{
		return m_is_player_sorted_into_standings;
	}

	/// <summary>
	/// After this call, IsPlayerSortedIntoStandings returns false until OnEnable runs again.
	/// </summary>
	public void Activate()
	{
		m_is_player_sorted_into_standings = false;
	}
}
