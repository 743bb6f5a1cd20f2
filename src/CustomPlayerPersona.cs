using DORNEMEX;
using DORNEMEX.GameState;

/// <summary>
/// The driver the player creates: named after the player, with the number of the player's paint
/// kit for the current league's chassis. Every property is read from game state on each call.
/// </summary>
public class CustomPlayerPersona : IPersona, IDLCUnlockable, IIdResourceType<PersonaId>
{
    private static string get_car_number()
    {
        var chassis = LeagueManager.GetChassisForLeague(LeagueManager.GetCurrentLeagueId());
        return GSProxy.playerState.GetPaintKitDefinition(chassis.id).car_number;
    }

    public PersonaId id { get { return PersonaId.CUSTOM_PLAYER_ID; } }
    public PersonaId assetId { get { return PersonaId.CUSTOM_PLAYER_ID; } }

    public string driverName { get { return GSProxy.GetPlayerName(0); } }
    /// <summary>
    /// Like PlayerPersona, the first name is empty and the last name is the whole name.
    /// </summary>
    public string firstName { get { return ""; } }
    public string lastName { get { return GSProxy.GetPlayerName(0); } }
    public string twitterHandle { get { return ""; } }
    public bool isVerifiedPlayer { get { return false; } }
    public string homeTown { get { return ""; } }
    public string carNumberString { get { return get_car_number(); } }
    public string starDriverAssetName { get { return ""; } }
    public UnityEngine.TextAsset characterPreset { get { return null; } }
    public AISkill aiSkill { get { return AISkill.CreateBogus(); } }
    public bool playerSelectable { get { return true; } }
    public string unlockKey { get { return null; } }

    string IDLCUnlockable.GetUniqueUnlockableId() { return "NO_UNLOCK"; }
    IDLCUnlockableInfo IDLCUnlockable.GetInfo() { return null; }
}
