/*
 * Builds the season standings list when the object is enabled and tells its
 * ISeasonStandingsVisualElement caller whether the player has been sorted into it. OnEnable
 * fetches standings from SeasonStandingsHelper and hands them to the DORNEMEXStandingsHelper on
 * the same GameObject, which creates the rows under m_attach_point; Activate later clears the
 * sorted flag.
 */
using UnityEngine;
using DORNEMEX;
using DORNEMEX.UI;

public class QuicklyFinishAnimation
{
    public bool shouldQuicklyFinishAnimation
    {
        get;
        set;
    }
}

public class DORNEMEXSeasonStandingsPresenter : MonoBehaviour, ISeasonStandingsVisualElement
{
    [SerializeField]
    private GameObject m_attach_point;
    QuicklyFinishAnimation m_quick_finish = new QuicklyFinishAnimation();
    private DORNEMEXStandingsHelper m_standings_helper;
    private const bool IS_CHASE = false;

    private float m_d_total;
    private float m_d;
    private float m_pos_slide_time;
    private float m_pos_slide_total_time;
    private float m_pos_slide_start_time;
    private int m_last_update_position;
    private SeasonStandingsHelper.DriverStandingsInfo[] m_standings;
    private bool m_is_player_sorted_into_standings;

    private void OnEnable()
    {
        // Enabling always starts with the skip flag set, so PleaseSkipAnimation finds nothing to
        // change until something clears it.
        m_quick_finish.shouldQuicklyFinishAnimation = true;
        m_standings_helper = GetComponent<DORNEMEXStandingsHelper>();
        m_standings = SeasonStandingsHelper.MakeSeasonStandings();
        m_is_player_sorted_into_standings = true;
        // Ten rows are visible, and the non-chase layout puts the player's row two below the top
        // of the window.
        m_standings_helper.GetStandingsRows(m_standings, m_attach_point, 10, IS_CHASE);
    }

    // --------- ISeasonStandingsVisualElement -----------------------------

    void ISeasonStandingsVisualElement.PleaseSkipAnimation()
    {
        if (!m_quick_finish.shouldQuicklyFinishAnimation)
        {
            m_quick_finish.shouldQuicklyFinishAnimation = true;
        }
    }

    bool ISeasonStandingsVisualElement.IsPlayerSortedIntoStandings()
    {
        return m_is_player_sorted_into_standings;
    }

    // -----------------------------------------------------------------------

    public void Activate()
    {
        m_is_player_sorted_into_standings = false;
    }
}
