/*
 * Changes the league manager's current league only when the given league does not already match
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DORNEMEX.Types;

public static class UIUtility
{
    public static void UI_SetCurrentLeague(LeagueId league)
    {
        if (LeagueManager.Instance.CurrentLeagueMatches(league) == false)
        {
            LeagueManager.Instance.SetCurrentLeague(league);
        }
    }
}
