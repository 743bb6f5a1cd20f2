/*
 * Implements IRosterGenerator by asking the season progress for a pack-sized participant list,
 * then keeping only the entries that pass a filter delegate. The pack size comes from
 * DORNEMEXOptionsHub for the event under singleplayer rules. The with-players variant keeps every
 * entry, and the without-players variant drops any entry whose participant id matches the
 * player's.
 */
using System.Collections.Generic;

namespace DORNEMEX.Game
{
    //Please note - this should be "clean", no changes to "DORNEMEXOptionsHub
    public class SimpleRosterGenerator : IRosterGenerator
    {
        //delegate does following - verify if participant qualifies for roster, if not revert false
        private delegate bool f_Filter(ParticipantId participant, List<ParticipantId> target_participants);

        /// <summary>
        /// The filter runs on each entry's passport participant id in list order. The result keeps
        /// the generated order and can hold fewer entries than pack_size.
        /// </summary>
        private List<CarEntry> create_default_roster(GameState.ISeasonProgress season_progress, IEventInfo ei, f_Filter filter, List<ParticipantId> filter_personas)
        {
            int pack_size = DORNEMEXOptionsHub.GetRealPackSizeForEvent(ei, PackSizeRules.EventType.Singleplayer);
            List<CarEntry> total_list = season_progress.MakeParticipantList(pack_size);

            List<CarEntry> proper_pack_list = new List<CarEntry>();

            for( int i = 0; i < total_list.Count; i++ )
            {
                if(filter(total_list[i].passport.participant_id, filter_personas))
                {
                    proper_pack_list.Add(total_list[i]);
                }
            }

            return proper_pack_list;
        }

        /// <summary>
        /// Ignores both arguments, so the null target list passed by CreateRosterWithPlayers is
        /// accepted.
        /// </summary>
        bool filter_include_all_personas(ParticipantId participant, List<ParticipantId> target_participants)
        {
            return true;
        }

        /// <summary>
        /// Compares raw m_val values, and the target list must not be null. An empty list keeps
        /// every participant.
        /// </summary>
        bool filter_exclude_personas(ParticipantId participant, List<ParticipantId> target_participants)
        {
            for(int i=0; i < target_participants.Count; ++i)
            {
                if(participant.m_val == target_participants[i].m_val)
                    return false;
            }

            return true;
        }



        List<CarEntry> IRosterGenerator.CreateRosterWithoutPlayers( GameState.ISeasonProgress season_progress, IEventInfo event_info )
        {
            // A one-element list holding the player's id, which filter_exclude_personas matches
            // against.
            List<ParticipantId> player_tokens = new List<ParticipantId> { season_progress.GetPlayerParticipantId() };
            return create_default_roster(season_progress, event_info, this.filter_exclude_personas, player_tokens);
        }

        List<CarEntry> IRosterGenerator.CreateRosterWithPlayers( GameState.ISeasonProgress season_progress, IEventInfo event_info )
        {
            return create_default_roster(season_progress, event_info, this.filter_include_all_personas, null);
        }

        List<CarEntry> IRosterGenerator.CreateRosterWithPlayersReplacingPersonas( GameState.ISeasonProgress season_progress, List<PersonaProxy> proxies, IEventInfo event_info )
        {
            return null;
        }
    }
}
