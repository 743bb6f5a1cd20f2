/*
 * Shows the race-day showcase sponsor panel only when a career is in progress and the event is a
 * showcase. It fetches the showcase display for the current league and event. It then fills the
 * current-series and next-series sponsor slots assigned in the inspector, each with a goal
 * description and a logo. This work repeats on every enable.
 */
using TMPro;
using Overlay;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.Types;
using UnityEngine.UI;
using UnityEngine;

public class VSRaceDayShowcase : MonoBehaviour
{
    [SerializeField] private VSRaceDayShowcaseSponsor[] m_current_series_sponsors;
    [SerializeField] private VSRaceDayShowcaseSponsor[] m_next_series_sponsors;

    private void init()
    {
        GameObject root_go = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;

        ICareerStatus cs = DORNEMEXGameMaster.GetGlobal().GetCareerStatus();
        bool isShowcase = DORNEMEXOptionsHub.GetGlobal().GetIsShowcase();

        // Outside a career or a showcase event, the whole Root child is turned off and no sponsor
        // data is read.
        if (cs.HasCareerProgress() && isShowcase)
        {
            root_go.SetActive(true);

            ICareerProgress cpg = DORNEMEX.GameState.GSProxy.gameState.GetCareerProgress();
            LeagueId lid = LeagueManager.GetCurrentLeagueId();
            EventId eid = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().id;
            ShowcaseDisplay sd = cpg.GetShowcaseByEventId(lid, eid);
            set_showcase_sponsors(sd);
        }
        else
        {
            root_go.SetActive(false);
        }
    }

    /// <summary>
    /// A null display or a null sponsor list counts as zero sponsors, which hides the matching
    /// series group. Slots are filled in order up to the sponsor count and the rest are hidden:
    /// with 2 sponsors and 3 slots, slots 0 and 1 get data and slot 2 is hidden. Sponsors beyond
    /// the slot count are not shown.
    /// </summary>
    private void set_showcase_sponsors( ShowcaseDisplay sd )
    {
        var leagueInfo = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();

        int cur_series_cnt = 0;
        if (sd != null && sd.currentSeriesSponsors != null)
            cur_series_cnt = sd.currentSeriesSponsors.Count;

        GameObject current_series_go = VSUtil.FindChildComponent<Transform>(gameObject, "CurrentSeries").gameObject;
        if (cur_series_cnt > 0)
        {
            current_series_go.SetActive(true);

            for (int i = 0; i < m_current_series_sponsors.Length; i++)
            {
                if (i < cur_series_cnt)
                {
                    m_current_series_sponsors[i].SetActive(true);
                    SponsorDisplay sponsor = sd.currentSeriesSponsors[i];
                    // The goal text is built from the sponsor's standings position requirement.
                    string goal = StringUtil.MakeGoalDescription(sponsor.standingsPosRequirement,false);
                    m_current_series_sponsors[i].SetData(goal, sponsor.logo);
                }
                else
                {
                    m_current_series_sponsors[i].SetActive(false);
                }
            }
        }
        else
        {
            current_series_go.SetActive(false);
        }

		// Same pass as for the current series, applied to the next-series sponsors and slots.
		int next_series_cnt = 0;
		if (sd != null && sd.nextSeriesSponsors != null)
		    next_series_cnt = sd.nextSeriesSponsors != null ? sd.nextSeriesSponsors.Count : 0;

        GameObject next_series_go = VSUtil.FindChildComponent<Transform>(gameObject, "NextSeries").gameObject;
        if (next_series_cnt > 0)
        {
            next_series_go.SetActive(true);

            for (int i = 0; i < m_next_series_sponsors.Length; i++)
            {
                if (i < next_series_cnt)
                {
                    m_next_series_sponsors[i].SetActive(true);
                    SponsorDisplay sponsor = sd.nextSeriesSponsors[i];
                    string goal = StringUtil.MakeGoalDescription(sponsor.standingsPosRequirement, false);
                    m_next_series_sponsors[i].SetData(goal, sponsor.logo);
                }
                else {
                    m_next_series_sponsors[i].SetActive(false);
                }
            }
        }
        else
        {
            next_series_go.SetActive(false);
        }
    }

    private void OnEnable()
    {
        init();
    }
}

/// <summary>
/// One sponsor slot; its children are looked up by name on every call.
/// </summary>
public class VSRaceDayShowcaseSponsor : MonoBehaviour
{
    public void SetData( string _goal, Sprite _logo )
    {
        VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "Goal").text = _goal;
        VSUtil.FindChildComponent<Image>(gameObject, "SponsorLogo").sprite = _logo;
    }

    /// <summary>
    /// Toggles the Container child rather than this object, so the component itself stays active.
    /// </summary>
    public void SetActive(bool active)
    {
        VSUtil.FindChildComponent<Transform>(gameObject, "Container").gameObject.SetActive(active);
    }
}
