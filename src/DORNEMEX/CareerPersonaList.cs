/*
 * Builds the driver grid for a career league. The player's own persona always comes first,
 * followed by the league's career personas from the LeagueManager data provider. Optionally, the
 * persona tied to a given car appearance is skipped. The finished list reaches the
 * SimplePersonaList base through SetList, because the base is constructed with null. The same
 * object answers ISelectedDrivers queries with one fixed driver info that reports the career
 * persona and career appearance ids for every player index and league, and it ignores Set. The
 * player persona reads its names and car number from game state on each access.
 */
using System.Collections.Generic;
using DORNEMEX.GameState;

namespace DORNEMEX
{
/// <summary>
///     Used for career and contract checking.
///     Log-in chases the left-most position in the career, but the default career
///     grid shouldn't contain the player's persona.
/// </summary>
public class CareerPersonaList : SimplePersonaList, GameState.ISelectedDrivers
{
    private CareerPlayerDriverInfo m_driver_info;
    private CareerPlayerPersona m_player_persona;
    private List<IPersona> m_list;

    private void add_career_personas_minus_lowest_chase_ranked_driver(LeagueId league)
    {
        var inst = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
        var lm = inst.GetLeagueDataProvider(league);

        var repl = lm.careerPersonaList;

        var lowest_chase_weight = int.MaxValue;
        var chase_position_of_lowest_chaseweighted_driver = -1;

        for (int i = 0; i < repl.Count; i++)
        {
            // add the one the player should beat
            m_list.Add(repl[i]);

            if (repl[i].aiSkill.chaseWeight < lowest_chase_weight)
            {
                lowest_chase_weight = repl[i].aiSkill.chaseWeight;
                chase_position_of_lowest_chaseweighted_driver = i + 1;
            }
        }

        m_list.RemoveAt(chase_position_of_lowest_chaseweighted_driver);
    }

    /// <summary>
    /// Appends the league's personas in their stored order. It skips any persona whose assetId
    /// equals the persona mapped to car_appearance_to_remove. When the appearance is null the
    /// lookup is skipped and the comparison is made against null.
    /// </summary>
    private void add_career_personas_minus_player_car(LeagueId league, CarAppearanceId car_appearance_to_remove)
    {
        var inst = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance;
        var lm = inst.GetLeagueDataProvider(league);

        var repl = lm.careerPersonaList;

        PersonaId persona_id_if_any = null;

        if (car_appearance_to_remove != null)
        {
            persona_id_if_any = CarAppearanceManager.GetPersonaForCarAppearance(car_appearance_to_remove);
        }

        for (int i = 0; i < repl.Count; i++)
        {
            // add the one the player should beat
            if (repl[i].assetId != persona_id_if_any)
            {
                m_list.Add(repl[i]);
            }
        } // for loop
    }

    /// <summary>
    /// The player persona is added before the league personas so it sits at index 0. SetList is
    /// called last, once the list is complete.
    /// </summary>
    public CareerPersonaList(LeagueId league)
        : base(null)
    {
        m_driver_info = new CareerPlayerDriverInfo();
        m_player_persona = new CareerPlayerPersona();
        m_list = new List<IPersona>();
        m_list.Add(m_player_persona);

        add_career_personas_minus_player_car(league, null);

        SetList(m_list);
    }

    /// <summary>
    /// Same as the other constructor, except it drops the league persona whose asset id matches the
    /// persona mapped to car_appearance_to_remove.
    /// </summary>
    public CareerPersonaList(LeagueId league, CarAppearanceId car_appearance_to_remove)
        : base(null)
    {
        m_driver_info = new CareerPlayerDriverInfo();
        m_player_persona = new CareerPlayerPersona();
        m_list = new List<IPersona>();
        m_list.Add(m_player_persona);

        add_career_personas_minus_player_car(league, car_appearance_to_remove);

        SetList(m_list);
    }

    // ISelectedDrivers implementations
    ISelectedDriverInfo GameState.ISelectedDrivers.this[int player_idx]
    {
        get
        {
            return m_driver_info;
        }
    }

    ISelectedDriverInfo GameState.ISelectedDrivers.GetForLeague(LeagueId t, int player_idx)
    {
        return m_driver_info;
    }

    /// <summary>
    /// Calls leave the indexer and GetForLeague results unchanged, because both return the fixed
    /// m_driver_info.
    /// </summary>
    void GameState.ISelectedDrivers.Set(int player_idx, PersonaId p, CarAppearanceId c)
    {
        // do nothing for now
    }

    /// <summary>
    /// Reports the fixed career persona id and career car appearance id, whatever slot or league
    /// asked.
    /// </summary>
    private class CareerPlayerDriverInfo : GameState.ISelectedDriverInfo
    {
        public PersonaId base_persona_id { get { return PersonaId.CAREER_PERSONA_ID; } }
        public CarAppearanceId appearance_id { get { return CarAppearanceId.CAREER_ID; } }
    }

    /// <summary>
    /// Player persona whose name, handle and car number are computed on every read rather than
    /// stored, so they follow the character creator and paint kit as those change.
    /// </summary>
    private class CareerPlayerPersona : IPersona, IDLCUnlockable
    {
        private static string get_car_number()
        {
            // The car number comes from the paint kit of the current league's chassis, so the
            // value depends on which league is current when the property is read.
            var li = LeagueManager.GetChassisForLeague(LeagueManager.GetCurrentLeagueId());
            return GameState.GSProxy.playerState.GetPaintKitDefinition(li.id).car_number;
        }

        private static string first_name()
        {
            return DORNEMEX.GameState.GSProxy.gameState.GetCareerCompany().GetCharacterCreatorControls().GetCharacterFirstName();
        }

        private static string last_name()
        {
            return DORNEMEX.GameState.GSProxy.gameState.GetCareerCompany().GetCharacterCreatorControls().GetCharacterLastName();

        }

        private static string driver_name()
        {
            return string.Format("{0} {1}", first_name(), last_name());
        }

        private static string twitter_handle()
        {
            // Spaces inside each name become underscores and the two parts are joined with no
            // separator: first name "Jo Ann" and last name "Smith" give "@Jo_AnnSmith".
            return string.Format("@{0}{1}", first_name().Replace(' ', '_'), last_name().Replace(' ', '_'));
        }

        public PersonaId id { get { return PersonaId.CAREER_PERSONA_ID; } }
        public PersonaId assetId { get { return PersonaId.CAREER_PERSONA_ID; } }

        public string driverName { get { return driver_name(); } }
        public string firstName { get { return first_name(); } }
        public string lastName { get { return last_name(); } }
        public string twitterHandle { get { return twitter_handle(); } }
        public bool isVerifiedPlayer { get { return false; } }
        public string homeTown { get { return "####INVALID####"; } }
        public string carNumberString { get { return get_car_number(); } }
        public string starDriverAssetName { get { return ""; } }
        public UnityEngine.TextAsset characterPreset { get { return null; } }
        public AISkill aiSkill { get { return AISkill.CreateBogus(); } }
        public bool playerSelectable { get { return true; } }
        string IDLCUnlockable.GetUniqueUnlockableId() { return "NO_UNLOCK"; }
        IDLCUnlockableInfo IDLCUnlockable.GetInfo() { return null; }
        public string unlockKey { get { return null; } }
    }

    /// <summary>
    /// Returns the same instance stored at index 0 of the grid list.
    /// </summary>
    public IPersona GetPlayerPersona()
    {
        return m_player_persona;
    }
};
}
