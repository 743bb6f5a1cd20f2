using DORNEMEX;
using DORNEMEX.GameState;

// a player persona is a persona specifically assigned to the user to 
// allow them to change their name
public class PlayerPersona : IPersona, IDLCUnlockable, IIdResourceType<PersonaId>
{
    /// <summary>
    /// m_id is this persona's identity. Art and driver details come from the base persona in m_cfg.
    /// </summary>
    PersonaId m_id;
    PlayerPersonaConfig m_cfg;

    /// <summary>
    /// Copied by value into m_cfg, so changing the caller's copy later has no effect here.
    /// </summary>
    public struct PlayerPersonaConfig
    {
        public IPersona base_persona;
        public string handle;
        public bool is_verified_player;
        public int player_idx;
    }; 

    void init(PersonaId id, PlayerPersonaConfig cfg) 
    {
        m_id = id;
        m_cfg = cfg;
    }

    static PlayerPersonaConfig make_player_config(int player_idx, IPersona base_persona)
    {
        PlayerPersonaConfig cfg;
        cfg.base_persona = base_persona;
        cfg.handle = null;
        cfg.player_idx = player_idx;
        cfg.is_verified_player = false;
        return cfg;
    }

    /// <summary>
    /// A null handle means the player's name is read from GSProxy on every access, so name changes
    /// show at once.
    /// </summary>
    string safe_get_handle()
    {
        if (m_cfg.handle != null)
        {
            return m_cfg.handle;
        }

        return GSProxy.GetPlayerName(m_cfg.player_idx);
    }

    public PersonaId id { get { return m_id; } }

    public string driverName { get { return safe_get_handle(); } }
    /// <summary>
    /// The first name is empty and the last name is the handle, so SortByLastName orders player
    /// personas by handle.
    /// </summary>
    public string firstName { get { return ""; } }
    public string lastName { get { return safe_get_handle(); } }
    public bool playerSelectable { get { return true; } }
    public string unlockKey { get { return null; } }
    /// <summary>
    /// These read through base_persona, which must not be null.
    /// </summary>
    public string homeTown { get { return m_cfg.base_persona.homeTown; } }
    public string twitterHandle { get { return m_cfg.base_persona.twitterHandle; } }
    public string carNumberString { get { return m_cfg.base_persona.carNumberString; } }
    public string starDriverAssetName { get { return m_cfg.base_persona.starDriverAssetName; } }
    public UnityEngine.TextAsset characterPreset { get { return m_cfg.base_persona.characterPreset; } }
    public AISkill aiSkill { get { return m_cfg.base_persona.aiSkill; } }

    //This is used by CarNumberImage and TeamLogoImage since a new persona was created above (the player persona). Since we still need to refer back to the original
    // original persona to get assets like does the carnumber, team logo and headshot (since we don't change it currently) then use the assetId instead of id.
    public PersonaId assetId { get { return m_cfg.base_persona.id; } }
    public bool isVerifiedPlayer { get { return m_cfg.is_verified_player; } }

    public PlayerPersona(PersonaId id, int player_idx, IPersona base_persona) 
    { 
        init(id, make_player_config(player_idx, base_persona));
    }

    public PlayerPersona(PersonaId id, PlayerPersonaConfig config) 
    { 
        init(id, config);
    }

    string IDLCUnlockable.GetUniqueUnlockableId() 
    { 
        // Every player persona shares this id. GetInfo returns null, so callers must handle a
        // missing info.
        return "NO_UNLOCK";
    }

    IDLCUnlockableInfo IDLCUnlockable.GetInfo() 
    { 
        return null;
    }
}
