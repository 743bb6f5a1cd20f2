/// <summary>
/// The name a league gives a track's type instead of the usual one.
/// </summary>
[System.Serializable]
public class TrackTypeNameLeagueOverride
{
    public LeagueId league;
    public string name;
}
