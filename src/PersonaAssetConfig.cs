
/// <summary>
/// Value-type record pairing a persona and a league with four asset name strings.
/// </summary>
public struct PersonaAssetConfig
{
    public PersonaId _id;
    public LeagueId _league;
    public string _bundle_name;
    public string _headshot_name;
    public string _team_logo_name;
    public string _car_number_name;
}
