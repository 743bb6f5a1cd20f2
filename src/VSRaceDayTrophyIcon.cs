/*
 * Shows a trophy on a practice or qualify race-day tab on each enable. A current-award trophy
 * appears when this play has beaten that session's goal. Otherwise, the player's stored track
 * record for this league and track decides whether a past-award trophy shows. Both trophies are
 * hidden first, and neither shows when track settings are missing or the trophy difficulty level
 * is above EXPERT.
 */
using TMPro;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using UnityEngine;

using Overlay;

public class VSRaceDayTrophyIcon : MonoBehaviour, IVisualRequiringViewport
{
    public enum PanelType
    {
        PRACTICE = 0,
        QUALIFY,
        RACE,
        HEAT,
        QUALIFY_DASH,
        MAIN
    }

    private int m_viewport_idx;
    private TrackRecord m_record;

    [SerializeField] private PanelType m_PanelType;
    [SerializeField] private GameObject m_Award_Past;
    [SerializeField] private GameObject m_Award_Current;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }
    private void OnEnable()
    {
        // The record belongs to this viewport's default player, for the current league and the
        // current event's track.
        int playerIdx = OverlayHelper.GetDefaultPlayerForViewport(m_viewport_idx);
        LeagueId lid = LeagueManager.GetCurrentLeagueId();
        m_record = DORNEMEX.GameState.GSProxy.playerState.GetTrackRecord(lid, DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.id, playerIdx);

        m_Award_Past.SetActive(false);
        m_Award_Current.SetActive(false);

        DORNEMEX.GameState.TrackSettings.Data tsdata = DORNEMEX.GameState.GSProxy.gameState.GetTrackSettingsData();
        // Missing track settings yield EXPERT + 1, which fails the check below, so no trophy is
        // shown.
        DORNEMEX.TrackSettingsConfig.AIFactorType ai_type = (tsdata != null) ? DORNEMEX.TrackSettingsConfig.GetTrophyDifficultyLevel(tsdata.aiFactor, tsdata.custom_ai) : TrackSettingsConfig.AIFactorType.EXPERT + 1;
        if( ai_type <= TrackSettingsConfig.AIFactorType.EXPERT )
        {
            if (m_PanelType == PanelType.PRACTICE)
            {
                if( DORNEMEXGameMaster.GetGlobal().HasBeatenPracticeGoal())
                {
                    m_Award_Past.SetActive(false);
                    m_Award_Current.SetActive(true);
                }
                else 
                {
                    // Finds the highest difficulty index whose practice goal was ever beaten, or
                    // -1 if none was. That index is compared with the numeric value of the current
                    // difficulty level. For example, goals beaten at indices 0 and 2 with a level
                    // of 1 give 2 >= 1, so the past award shows.
                    int best_completed_dt = -1;
                    for( int i = 0; i < m_record.per_difficulty.Length; ++i )
                    {
                        if( m_record.per_difficulty[i].practice_goal_beaten == true )
                        {
                            best_completed_dt = i;
                        }
                    }

                    if (best_completed_dt >= (int)ai_type)
                    {
                        m_Award_Past.SetActive(true);
                        m_Award_Current.SetActive(false);
                    }
                }
            }
            else if (m_PanelType == PanelType.QUALIFY)
            {
                if (DORNEMEXGameMaster.GetGlobal().HasBeatenQualifyGoal())
                {
                    m_Award_Past.SetActive(false);
                    m_Award_Current.SetActive(true);
                }
                else
                {
                    int best_completed_dt = -1;
                    for (int i = 0; i < m_record.per_difficulty.Length; ++i)
                    {
                        if (m_record.per_difficulty[i].qualify_goal_beaten == true)
                        {
                            best_completed_dt = i;
                        }
                    }

                    if (best_completed_dt >= (int)ai_type)
                    {
                        m_Award_Past.SetActive(true);
                        m_Award_Current.SetActive(false);
                    }
                }
            }
        }
    }

}
