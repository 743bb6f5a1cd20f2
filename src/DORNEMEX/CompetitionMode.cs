/*
 * Holds a process-wide competition flag that callers set and clear, and separately decides whether
 * the competition button may be offered, which needs the global allowance, a custom AI factor and
 * a custom AI level of at least 105.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using UnityEngine;

namespace DORNEMEX
{
public static class CompetitionMode
{
    static bool m_is_enabled;

    static bool is_competition_mode_allowed_at_all()
    {
        return false;
    }

    public static void EnableCompetitionMode()
    {
        m_is_enabled = true; 
    }

    public static void ClearCompetitionMode()
    {
        m_is_enabled = false; 
    }

    public static bool IsCompetitionModeEnabled()
    {
        return m_is_enabled; 
    }

    public static bool IsCompetitionButtonAllowed()
    {
        if (is_competition_mode_allowed_at_all()==false)
        {
            return false; 
        }

        DORNEMEX.GameState.TrackSettings.Data data = GSProxy.gameState.GetTrackSettingsData();
        if (data.aiFactor != TrackSettingsConfig.AIFactorType.CUSTOM)
        {
            return false; 
        }

        // Custom AI below 105 rejects the button; exactly 105 passes.
        if (data.custom_ai < 105)
        {
            return false; 
        }

        return true; 
    }
}
}
