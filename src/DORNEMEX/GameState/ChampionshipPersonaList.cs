using System.Collections.Generic;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// The current league's personas with one player persona per local player in front. Player i
    /// drives as GetPlayerPersonaId(i), built on the persona the player picked (its base), and
    /// that base persona is left out of the AI drivers.
    /// </summary>
    public class ChampionshipPersonaList : SimplePersonaList
    {
        public static PersonaId GetPlayerPersonaId(int player_idx)
        {
            return PersonaId.CustomPersonaIds[player_idx];
        }

        public ChampionshipPersonaList()
            : base(new List<IPersona>())
        {
        }

        public ChampionshipPersonaList(PersonaId base_player_id)
            : this()
        {
            UpdatePlayerSelection(new PersonaId[] { base_player_id });
        }

        private static IPersona find_base_persona(IPersonaList league_personas, PersonaId base_persona_id)
        {
            if (base_persona_id == PersonaId.CUSTOM_PLAYER_ID)
            {
                return new CustomPlayerPersona();
            }
            return league_personas.GetById(base_persona_id);
        }

        /// <summary>
        /// Rebuilds the list for the given base persona of each player, against the current league.
        /// </summary>
        protected void UpdatePlayerSelection(PersonaId[] base_persona_ids)
        {
            IPersonaList league_personas = GameDataManager.GetLeagueData().personaList;
            List<IPersona> l = new List<IPersona>();

            for (int i = 0; i < base_persona_ids.Length; i++)
            {
                l.Add(new PlayerPersona(GetPlayerPersonaId(i), i, find_base_persona(league_personas, base_persona_ids[i])));
            }

            for (int i = 0; i < league_personas.Count; i++)
            {
                if (System.Array.IndexOf(base_persona_ids, league_personas[i].id) < 0)
                {
                    l.Add(league_personas[i]);
                }
            }

            SetList(l);
        }
    }
}
