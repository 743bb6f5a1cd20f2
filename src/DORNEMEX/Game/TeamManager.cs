/*
 * Answers team queries over the ITeamList it is built with. It filters by rank, exclusions and the
 * hot-seat flag, and reports which teams a player may join. Position, reputation and rival
 * requirements are checked by small private predicates. The predicates are combined one way for
 * normal availability, where the current team always counts, and another way for special invites.
 * Special invites drop the position check and add a friend-score check. Public wrappers expose
 * each predicate so callers can test a single requirement against a team's data.
 */
using System.Collections.Generic;
using DORNEMEX.EventData;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.Game
{
    public class TeamManager
    {
        private ITeamList m_teams;

        public TeamManager(ITeamList teams)
        {
            m_teams = teams;
        }

        // Finding avaliable teams ----
        private List<ITeamInfo> find_teams_by_rank_excluding_teams(ITeamList team_list, int rank, List<TeamId> exclude_team_ids)
        {
            // Scans in list order and keeps every team with a matching ranking that is not
            // excluded and has useForHotSeat set. An empty result is possible.
            List<ITeamInfo> return_team = new List<ITeamInfo>();
            // Loop the team_list to find the team with the rank
            for (int i = 0; i < team_list.Count; i++)
            {
                // The two conditions that must be met for a return team
                // is that the rank matches and the team id is not in the exclude list
                if (team_list[i].ranking == rank
                    && !exclude_team_ids.Contains(team_list[i].id)
                    && team_list[i].useForHotSeat)
                {
                    return_team.Add(team_list[i]);
                }
            }
            return return_team;
        }

        private ITeamInfo find_team_by_id_and_league(TeamId team_id)
        {
            // A lookup by id alone, and FindTeamById and FindTeamByIdAndLeague return the same
            // thing.
            return m_teams.GetById(team_id);
        }

        public ITeamInfo FindTeamById(TeamId team_id)
        {
            return find_team_by_id_and_league(team_id);
        }

        public ITeamInfo FindTeamByIdAndLeague(TeamId team_id)
        {
            return m_teams.GetById(team_id);
        }

        public ITeamInfo FindRandomTeamByRankExcludingTeams(int rank,
                        List<TeamId> exclude_team_ids)
        {
            List<ITeamInfo> teams =
                find_teams_by_rank_excluding_teams(m_teams, rank, exclude_team_ids);

            // Select a random return team
            return teams[Random.Range(0, teams.Count)];
        }

        public int CountTeamsByRankExcludingTeams(int rank,
                List<TeamId> exclude_team_ids)
        {
            List<ITeamInfo> teams =
                find_teams_by_rank_excluding_teams(m_teams, rank, exclude_team_ids);

           return teams.Count;
        }

        public List<ITeamInfo> FindTeamsByRank(int rank)
        {
            List<ITeamInfo> teams =
                find_teams_by_rank_excluding_teams(m_teams, rank, new List<TeamId>());

            return teams;
        }

        // for team and reputation display
        public List<TeamStatusDisplay> FindAvailableTeams(int position, int rep,
            List<PersonaId> rivals, TeamId current_team, List<TeamId> exclude_teams,
            SponsorManager sponsor_manager)
        {
            var return_statuses = new List<TeamStatusDisplay>();
            for (int i = 0; i < m_teams.Count; ++i)
            {
                ITeamInfo team = m_teams[i];
                TeamId team_id = team.id;
                if (exclude_teams.Contains(team_id) == false)
                {
                    TeamStatusDisplay status = new TeamStatusDisplay();
                    status.team = new TeamDisplay(m_teams[i], sponsor_manager.GetSponsorByTeam(team));
                    // Comparing against current_team lets the team the player is already on pass
                    // every requirement in is_team_available.
                    status.isCurrentTeam = (team_id == current_team);
                    status.metPosReq = is_pos_req_met(position, team.unlockFinishPos);
                    status.metRepReq = is_rep_req_met(rep, team.reputationReq);

                    bool team_has_rivals = false;
                    // Stops at the first member whose id is in rivals, since one rival is enough
                    // to trip the requirement.
                    for (int j = 0; j < team.members.Count; ++j)
                    {
                        Persona member = team.members[j];
                        if (rivals.Contains(member.id))
                        {
                            team_has_rivals = true;
                            break;
                        }
                    }

                    status.metNoRivalsReq = is_no_rival_req_met(team_has_rivals, team.noRivalsOnTeamReq);
                    int init_finish_pos = m_teams[i].unlockFinishPos;
                    bool team_available = is_team_available(status);
                    if (team_available)
                    {
                        // Only teams that pass are returned, each carrying the individual
                        // requirement flags for display.
                        return_statuses.Add(status);
                    }
                }
            }

            return return_statuses;
        }


        public List<TeamDisplay> FindSpecialInviteTeams(RelationManager relation_manager,
                                                        List<TeamId> excluded_teams,
                                                        SponsorManager sponsor_manager)
        {
            List<DORNEMEX.GameState.TeamDisplay> special_invite_teams = new List<GameState.TeamDisplay>();
            // Reputation is computed once and reused for every team in the loop.
            int reputation = relation_manager.CalcReputation();

            for (int i = 0; i < m_teams.Count; ++i)
            {
                ITeamInfo team = m_teams[i];
                if (excluded_teams.Contains(team.id) == false)
                {
                    int friend_score = relation_manager.CalcFriendScore(team.members);
                    bool has_rivals = relation_manager.HasRivalsInList(team.members);
                    // No position requirement applies here, unlike FindAvailableTeams.
                    if (special_invite_req_met(reputation, friend_score, has_rivals, team))
                    {
                        special_invite_teams.Add(new DORNEMEX.GameState.TeamDisplay(team, sponsor_manager.GetSponsorByTeam(team)));
                    }
                }
            }
            return special_invite_teams;
        }



        public bool CalcIsTeamAvailable(ITeamInfo team_info, int pos, int rep, bool has_rival_on_team, bool is_current_team)
        {
            return calc_is_team_available(team_info, pos, rep, has_rival_on_team, is_current_team);
        }

        public bool MeetsPosReq(int pos, ITeamInfo team_info)
        {
            return is_pos_req_met(pos, team_info.unlockFinishPos);
        }

        public bool MeetsRepReq(int rep, ITeamInfo team_info)
        {
            return is_rep_req_met(rep, team_info.reputationReq);
        }

        public bool MeetsNoRivalsReq(bool has_rivals_on_team, ITeamInfo team_info)
        {
            return is_no_rival_req_met(has_rivals_on_team, team_info.noRivalsOnTeamReq);
        }

        public bool MeetsInviteFriendReq(int friend_score, ITeamInfo team_info)
        {
            return is_friend_invite_req_met(friend_score, team_info.inviteFriendReq);
        }

        private bool is_pos_req_met(int pos, int pos_req)
        {
            // Lower finishing positions are better. With pos_req 5, position 3 passes and 6 fails.
            return pos <= pos_req;
        }

        private bool is_rep_req_met(int rep, int rep_req)
        {
            //  Negative reputation uses the requirement directly
            //  Each level can be individually calculated
            bool met_req = true;
            // A requirement of 0 is always met. Req 4 needs rep of 4 or more; req -2 needs rep of
            // -2 or less, so teams with a negative requirement accept only low-reputation players.
            if (rep_req > 0)
            {
                met_req = rep >= rep_req;
            }
            else if (rep_req < 0)
            {
                met_req = rep <= rep_req;
            }

            return met_req;
        }

        private bool is_no_rival_req_met(bool has_rivals, bool no_rival_req)
        {
            // Fails only when the team requires no rivals and one of its members is a rival.
            return ((has_rivals == false) || (no_rival_req == false));
        }

        private bool is_friend_invite_req_met(int friend_score, int friend_invite_req)
        {
            // A score equal to the requirement passes.
            return friend_score >= friend_invite_req;
        }

        private bool calc_is_team_available(ITeamInfo team_info, int pos, int rep, bool has_rival_on_team, bool is_current_team)
        {
            bool met_pos_req = is_pos_req_met(pos, team_info.unlockFinishPos);
            bool met_rep_req = is_rep_req_met(rep, team_info.reputationReq);
            bool met_no_rival_req = is_no_rival_req_met(has_rival_on_team, team_info.noRivalsOnTeamReq);

            return is_team_available(met_pos_req, met_rep_req, met_no_rival_req, is_current_team);
        }

        private bool is_team_available(bool pos_req_met, bool rep_req_met, bool rival_req_met, bool is_current_team)
        {
            bool meets_rest_of_reqs = pos_req_met & rep_req_met & rival_req_met;
            // Being on the team already overrides the other three checks. The non-short-circuit &
            // and | give the same result as && and ||, since every operand is a plain bool.
            return is_current_team | meets_rest_of_reqs;
        }

        private bool is_team_available(TeamStatusDisplay team_status)
        {
            return is_team_available(team_status.metPosReq, team_status.metRepReq,
                team_status.metNoRivalsReq, team_status.isCurrentTeam);
        }

        private bool special_invite_req_met(int rep, int friend_score, bool has_rivals_on_team, ITeamInfo team)
        {
            bool met_rep_req = is_rep_req_met(rep, team.reputationReq);
            bool met_no_rivals_req = is_no_rival_req_met(has_rivals_on_team, team.noRivalsOnTeamReq);
            bool met_friend_invite_req = is_friend_invite_req_met(friend_score, team.inviteFriendReq);

            // All three must hold. Position and current-team status play no part.
            return (met_rep_req && met_no_rivals_req && met_friend_invite_req);
        }

        public ITeamList GetAllTeamsByLeague()
        {
            return m_teams;
        }

		public int GetRankByPersonaAndLeague(PersonaId persona_id)
		{
			
			for(int tt = 0; tt < m_teams.Count; ++tt)
			{
                // The first team whose members include the persona determines the rank, so later
                // teams are not checked.
                var foundMember = m_teams[tt].members.FindIndex((Persona p) => { return p.id == persona_id; });
				if(foundMember >= 0)
				{
					return m_teams[tt].ranking;
				}
			}
			
			// Should only happen if the player is in Dev World, which doesn't have many teams.
			// Where the player's rank can't be looked up, pretend they're in the Unknown class.
			return 3;
	    }

		void validate_teams(ITeamList team_list) 
		{
            IGameDataProvider gdp = GameState.GSProxy.gameState.GetGameDataProvider();

			for (int team = 0; team < team_list.Count; ++team)
			{
                foreach (Persona tp in team_list[team].members)
				{
					for (int otherTeam = team + 1; otherTeam < team_list.Count; ++otherTeam)
					{
					}
				}
			}

		}


    }
}
