/// <summary>
/// The career upgrade type a league gives a track instead of the track's own.
/// </summary>
[System.Serializable]
public class CareerUpgradeTypeLeagueOverride
{
    public LeagueId league;
    public DORNEMEX.GameState.CareerTrackUpgradeType upgradeType;
}
