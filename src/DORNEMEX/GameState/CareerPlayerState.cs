/*
 * Tracks one career player's progress: league membership and rank, hot seat unlocks, team picks,
 * sponsors, incentives, momentum, fans, and money through an injected wallet. Game flow drives it
 * through the ICareerPlayerStateController notifications (new season, post season, committed race
 * results, ready to race), while ICareerPlayerState answers screen queries and handles a few
 * player actions such as practice payouts and accepting an incentive. Plain values live in the
 * serializable Data instance. Live objects such as teams, the hot seat, incentives and fans live
 * in ModData and are saved as id-based snapshots. Loading is two steps: NotifyLoad restores Data
 * and fans, then LoadExtraData rebuilds the live objects from the managers passed in, reading the
 * restored sponsor name along the way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.Game;
using static DORNEMEX.Util;
using DORNEMEX.Utility;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Implements both the read-side interface and the controller interface. Most members take a
    /// LeagueId but ignore it and work on the single set of fields below.
    /// </summary>
    public class CareerPlayerState : ICareerPlayerState, ICareerPlayerStateController
    {
        [Serializable]
        public class Data
        {
            /// <summary>
            /// Stays -1 until a rank is assigned. SetLeagueRank and DoFirstLeagueStartUpWork
            /// overwrite it. AddSponsorAvailable and update_league_rank only ever raise it, through
            /// a max.
            /// </summary>
            public int                  leagueRank = -1;
            public bool                 isInLeague;
            public bool                 isInHotSeatSeason;
            public bool                 hotSeatIsActive;
            /// <summary>
            /// Only meaningful while isInHotSeatSeason is true; is_in_hot_seat_league compares
            /// against it.
            /// </summary>
            public LeagueId             hotSeatLeague;
            public List<TeamId>         hotSeatTeams = new List<TeamId>();
            /// <summary>
            /// Valid ranks run from 1 to MAX_LEAGUE_RANK, because code indexes arrays with
            /// hotSeatRank - 1. It is reset to -1 at each new season.
            /// </summary>
            public int                  hotSeatRank = -1;

            // hot seat teams indexed by ranking relative to hotSeatLeague.
            public int[]                hotSeatTeamCount = new int[MAX_LEAGUE_RANK];
            /// <summary>
            /// Set from MomentumCalculator after each committed race result, and reset to 0 at both
            /// season start and post season.
            /// </summary>
            public int                  momentum;
            /// <summary>
            /// Both deltas stay -1 until the first committed race result copies them from the
            /// player's result.
            /// </summary>
            public float                recentPosUpRaceTimeDelta = -1;
            public float                recentPosDownRaceTimeDelta = -1;
            /// <summary>
            /// Written only when the appearance changes during POST_SEASON, and cleared when a new
            /// season starts.
            /// </summary>
            public CarAppearanceId      nextSeasonVehicle;

            /// <summary>
            /// Each earned pick first gets a null slot at the end, which is then filled with the
            /// team id.
            /// </summary>
            public List<TeamId>         teamPicks = new List<TeamId>();

            /// <summary>
            /// Kept in step with the player-owned team's sponsor display name, and reapplied to
            /// that sponsor when the team is rebuilt on load.
            /// </summary>
            public string               sponsorName = "";
            /// <summary>
            /// Holds no duplicate ids, because AddSponsorAvailable checks Contains before adding.
            /// </summary>
            public List<SponsorId>      sponsorsAvailable = new List<SponsorId>();

            public TeamId               specialInviteTeam;

            public string characterFirstName = "Dirt";     // default
            public string characterLastName = "Racer";
        }

        /// <summary>
        /// NotifyLoad replaces this instance wholesale. GetSaveData hands out this same reference,
        /// so later changes still show in an unsaved snapshot.
        /// </summary>
        Data m_data = new Data();

        /// <summary>
        /// Runtime objects that cannot be serialized as they are. GetSaveData converts them to id
        /// snapshots, and LoadExtraData rebuilds them.
        /// </summary>
        private ModData          m_mod_data = new ModData();
        /// <summary>
        /// Set by update_momentum and cleared by NotifyReadyToRace. JustGainedMomentum reports it
        /// only in the POST_EVENT state.
        /// </summary>
        private bool                m_just_gained_momentum = false;

        /// <summary>
        /// Replaced by the wallet passed to Activate. Until then, transactions go to this private
        /// default wallet.
        /// </summary>
        private IWallet          m_wallet = new Wallet();
        /// <summary>
        /// The three recent-completed fields keep a finished goal visible to displays after it
        /// leaves ModData, until ClearRecentlyCompletedGoals runs.
        /// </summary>
        private IHotSeat            m_recent_completed_hot_seat;
        private Incentive           m_recent_completed_incentive;
        private IncentiveOffer      m_recent_completed_incentive_offer;
        /// <summary>
        /// Per-rank thresholds, indexed by rank - 1, that update_hot_seat_rank compares with the
        /// unlocked team count to decide promotion.
        /// </summary>
        private int[]               m_hot_seat_ladder = new int[MAX_LEAGUE_RANK];
        /// <summary>
        /// Set in setup_for_intro. is_intro_season is true while the hot seat league equals this
        /// series.
        /// </summary>
        private LeagueId            m_intro_series;
        /// <summary>
        /// Prevents the practice payout from being awarded or cancelled twice. It is cleared after
        /// each committed race so the next practice can pay again.
        /// </summary>
        private bool                m_awarded_practice_payout;

        /// <summary>
        /// The outcome of one hot seat attempt. Results are collected per season and saved as
        /// HotSeatResultSavable.
        /// </summary>
        public struct HotSeatResult
        {
            public IHotSeat hotSeat;
            public bool success;
            public EventId eventId;
            public int finishPos;

            public HotSeatResult(IHotSeat hot_seat, bool _success, EventId event_id, int finish_pos)
            {
                hotSeat = hot_seat;
                success = _success;
                eventId = event_id;
                finishPos = finish_pos;
            }
        }

        private class ModData
        {
            public ITeamDisplay                 currentTeam;
            public ITeamDisplay                 teamDuringSeason;

            public IHotSeat                     hotSeat;
            public List<HotSeatResult>          hotSeatsThisSeason = new List<HotSeatResult>();

            public Incentive                    currentIncentive;
            public IncentiveOffer               currentIncentiveOffer;

            public PlayerOwnedTeam              playerOwnedTeam;

            /// <summary>
            /// Saves and loads its own data through GetSaveData and NotifyLoad, separately from
            /// Data.
            /// </summary>
            public IFansTracker                 fanTracker = new FansTracker();
        }
        
        /// <summary>
        /// Sizes the per-rank arrays, so ranks above this value would index past their end.
        /// </summary>
        public const int MAX_LEAGUE_RANK = 5;
        /// <summary>
        /// The floor for a rank derived from hot seat progress, and the fallback rank when there is
        /// no custom team.
        /// </summary>
        public const int MIN_LEAGUE_RANK = 3;
        private const CareerProgressState VALID_JUST_GAINED_MOMENTUM_STATE = CareerProgressState.POST_EVENT;

        public CareerPlayerState()
        {
        }

        /// <summary>
        /// setup_for_intro runs first, so the intro series, fresh pick and sponsor lists and a
        /// recomputed rank are in place before the wallet is swapped in.
        /// </summary>
        public void Activate(IWallet wallet)
        {
            setup_for_intro();
            m_wallet = wallet;
        }

        /// <summary>
        /// Momentum is updated from the player's result before the time deltas are copied. A null
        /// handler leaves both momentum and the deltas unchanged.
        /// </summary>
        void ICareerPlayerStateController.NotifyCommitRaceResults(RaceResultsHandler race_results, LeagueId league)
        {
            m_awarded_practice_payout = false;   // mark it to be recalculated for next time.
            if (race_results != null)
            {
                update_momentum(race_results.GetPlayerResult(), league);
                m_data.recentPosUpRaceTimeDelta = race_results.GetPlayerResult().PosUpRaceTimeDelta;
                m_data.recentPosDownRaceTimeDelta = race_results.GetPlayerResult().PosDownRaceTimeDelta;
            }
        }

        void ICareerPlayerStateController.NotifyReadyToRace()
        {
            m_just_gained_momentum = false;
        }

        /// <summary>
        /// update_league_rank must run before update_hot_seat_season. Rank calculation reads
        /// isInHotSeatSeason, hotSeatRank and hotSeatTeamCount, which the hot seat reset wipes.
        /// </summary>
        void ICareerPlayerStateController.NotifyStartNewSeason()
        {
            m_mod_data.teamDuringSeason = null;

            update_league_participation();
            update_league_rank();
            update_hot_seat_season();

            m_mod_data.hotSeatsThisSeason.Clear();
            m_mod_data.hotSeat = null;
            
            m_data.hotSeatTeams.Clear();
            m_data.nextSeasonVehicle = null;

            m_data.teamPicks.Clear();
            m_data.sponsorsAvailable.Clear();
            m_data.specialInviteTeam = null;

            // Momentum starts each season at zero.
            reset_momentum();
        }

        void ICareerPlayerStateController.NotifyStartPostSeason()
        {
            // Snapshots the team before currentTeam is cleared, so post-season screens can still
            // read it through GetTeamDuringSeasonCompletelyIgnoringPassedInLeague.
            m_mod_data.teamDuringSeason = m_mod_data.currentTeam;

            reset_momentum();

            m_mod_data.currentTeam = null;
            reset_league_participation();
        }

        /// <summary>
        /// Overwrites the rank directly, unlike the max-based updates elsewhere.
        /// </summary>
        void ICareerPlayerStateController.SetLeagueRank(int rank, LeagueId league)
        {
            m_data.leagueRank = rank;
        }

        IHotSeat ICareerPlayerStateController.GetHotSeat()
        {
            return m_mod_data.hotSeat;
        }

        /// <summary>
        /// Requires a scheduled hot seat; the result records m_mod_data.hotSeat, and success reads
        /// its team. The team's ranking must be between 1 and MAX_LEAGUE_RANK, because it indexes
        /// hotSeatTeamCount at ranking - 1.
        /// </summary>
        void ICareerPlayerStateController.CompleteHotSeat(bool success, EventId event_id, int finish_pos)
        {
            m_mod_data.hotSeatsThisSeason.Add(new HotSeatResult(m_mod_data.hotSeat, success, event_id, finish_pos));

            if (success)
            {
                // A success unlocks the team, raises the count for its ranking, may promote
                // hotSeatRank, and grants a free team pick filled with that team.
                m_data.hotSeatTeams.Add(m_mod_data.hotSeat.team.id);
                m_data.hotSeatTeamCount[m_mod_data.hotSeat.team.ranking - 1]++;

                update_hot_seat_rank();
                add_team_pick_slot(m_data.hotSeatLeague);

                // free pick was earned.
                int new_team_pick_index = m_data.teamPicks.Count - 1;      // the pick is earned at the last index.
                set_team_pick(m_data.hotSeatLeague, m_mod_data.hotSeat.team.id, new_team_pick_index);
            }

            // The hot seat stays readable as recently completed, so GetActiveHotSeat keeps showing
            // it until ClearRecentlyCompletedGoals.
            m_recent_completed_hot_seat = m_mod_data.hotSeat;
            m_mod_data.hotSeat = null;
            m_data.hotSeatIsActive = false;
        }

        /// <summary>
        /// Called after CompleteHotSeat has already counted the new team, so the count includes it.
        /// Example: with hotSeatRank 3, a ladder value of 2 at index 2 and 2 unlocked rank-3 teams,
        /// the rank becomes 4.
        /// </summary>
        private void update_hot_seat_rank()
        {
            int rank_before_sweep_increment = m_data.hotSeatRank - 1;
            int my_hot_seat_team_count_before_sweep_increment = count_my_hot_seat_teams_by_rank(m_data.hotSeatRank);
            
            if (m_hot_seat_ladder[rank_before_sweep_increment] <= my_hot_seat_team_count_before_sweep_increment)
            {
                m_data.hotSeatRank++;
            }
        }

        /// <summary>
        /// Takes a 1-based rank. Values outside 1 to MAX_LEAGUE_RANK fall outside the array.
        /// </summary>
        private int count_my_hot_seat_teams_by_rank(int rank)
        {
            int index = rank - 1;    // hot_seat_ladder is zero-indexed.
            return m_data.hotSeatTeamCount[index];
        }

        /// <summary>
        /// Afterwards get_active_hot_seat and get_current_incentive fall back to the live hot seat
        /// and incentive.
        /// </summary>
        void ICareerPlayerStateController.ClearRecentlyCompletedGoals()
        {
            m_recent_completed_hot_seat = null;
            m_recent_completed_incentive = null;
            m_recent_completed_incentive_offer = null;
        }

        Incentive ICareerPlayerStateController.GetIncentive(LeagueId league)
        {
            return m_mod_data.currentIncentive;
        }

        IncentiveOffer ICareerPlayerStateController.GetIncentiveOffer(LeagueId league)
        {
            return m_mod_data.currentIncentiveOffer;
        }

        void ICareerPlayerStateController.SetIncentiveOffer(IncentiveOffer incentive_offer, LeagueId league)
        {
            m_mod_data.currentIncentiveOffer = incentive_offer;
        }

        /// <summary>
        /// Moves the incentive to the recent-completed fields only when its complete flag is set.
        /// Otherwise the call leaves everything unchanged.
        /// </summary>
        void ICareerPlayerStateController.CompleteIncentive(LeagueId league)
        {
            if( (m_mod_data.currentIncentive != null) && m_mod_data.currentIncentive.complete)
            {
                m_recent_completed_incentive = m_mod_data.currentIncentive;
                m_recent_completed_incentive_offer = m_mod_data.currentIncentiveOffer;

                m_mod_data.currentIncentive = null;
                m_mod_data.currentIncentiveOffer = null;
            }
        }

        int ICareerPlayerStateController.GetLeagueRank(LeagueId league)
        {
            return m_data.leagueRank;
        }

        /// <summary>
        /// Unlike GetActiveHotSeat, this ignores the active flag and recent completions and reports
        /// only the scheduled hot seat, wrapped with a null sponsor.
        /// </summary>
        HotSeatDisplay ICareerPlayerStateController.GetScheduledHotSeat()
        {
            if (m_mod_data.hotSeat != null)
            {
                return new HotSeatDisplay(m_mod_data.hotSeat, new TeamDisplay(m_mod_data.hotSeat.team, null));
            }

            return null;
        }

        void ICareerPlayerStateController.ActivateHotSeat()
        {
            m_data.hotSeatIsActive = true;
        }

        /// <summary>
        /// Returns the live list, so callers that modify it change the saved state.
        /// </summary>
        List<TeamId> ICareerPlayerStateController.GetUnlockedHotSeatTeamIds()
        {
            return m_data.hotSeatTeams;
        }


        List<TeamId> ICareerPlayerStateController.GetTeamPicks(LeagueId league)
        {
            return m_data.teamPicks;
        }

        void ICareerPlayerStateController.SetPlayerOwnedTeamForLeague(PlayerOwnedTeam team, LeagueId league)
        {
            m_mod_data.playerOwnedTeam = team;
        }

        PlayerOwnedTeam ICareerPlayerStateController.GetPlayerOwnedTeamForLeague(LeagueId league)
        {
            return m_mod_data.playerOwnedTeam;
        }

        /// <summary>
        /// Sets isInLeague even when no player-owned team is stored; currentTeam then becomes null.
        /// </summary>
        void ICareerPlayerStateController.ActivatePlayerOwnedTeamForLeague(LeagueId league)
        {
            PlayerOwnedTeam team = m_mod_data.playerOwnedTeam;
            m_mod_data.currentTeam = team;
            m_data.isInLeague = true;
        }

        /// <summary>
        /// Leaves the player out of the league, with no current or stored player-owned team.
        /// </summary>
        void ICareerPlayerStateController.DeletePlayerOwnedTeamForLeague(LeagueId league)
        {
            m_mod_data.currentTeam = null;
            m_data.isInLeague = false;

            m_mod_data.playerOwnedTeam = null;
        }

        bool ICareerPlayerStateController.IsIntroSeason()
        {
            return is_intro_season();
        }

        /// <summary>
        /// The award check runs after the transaction, so it counts this deposit. It fires on every
        /// AddMoney call once lifetime earnings reach the threshold.
        /// </summary>
        void ICareerPlayerStateController.AddMoney(LeagueId league, TransactionCategory category, int money, string description)
        {
            add_transaction(league, category, money, description);

            if (m_wallet.GetTotalEarnings() >= 5000000)
            {
                AwardManager.NotifyAwardCompleted(AwardType.EARN_A_LOT_OF_MONEY);
            }
        }

        /// <summary>
        /// Takes a positive amount and records it negated.
        /// </summary>
        void ICareerPlayerStateController.RemoveMoney(LeagueId league, TransactionCategory category, int money, string description)
        {
            add_transaction(league, category, -money, description);
        }

        void ICareerPlayerStateController.AddFans(int fans)
        {
            m_mod_data.fanTracker.AddFans(fans);
        }

        /// <summary>
        /// Returns false when the payload is not a CareerPlayerStateSaveable. The player-owned team
        /// is rebuilt first because both saved teams reuse that same instance when they were player
        /// owned.
        /// </summary>
        bool ICareerPlayerStateController.LoadExtraData( CPS_ExtraDataParams p )
        {
            CareerPlayerStateSaveable save_data = p.data as CareerPlayerStateSaveable;

            if (save_data == null)
            {
                // corrupted save data.
                return false;
            }

            m_mod_data.playerOwnedTeam = make_custom_team_from_save(save_data.playerOwnedTeam, p.sponsor_manager);

            if (save_data.currentTeam != null)
            {
                ITeamDisplay team;

                if (save_data.currentTeam.isPlayerOwned == false)
                {
                    // this is a real IDL team.
                    ITeamInfo team_info = p.team_manager.FindTeamById(save_data.currentTeam.id);

                    team = new TeamDisplay( team_info, p.sponsor_manager.GetSponsorByTeam(team_info) );

                    // remove drivers who have left.
                    for (int i = team.members.Count - 1; i >= 0; --i)
                    {
                        if (System.Array.IndexOf(save_data.currentTeam.memberIds, team.members[i].id) < 0)
                        {
                            team.members.RemoveAt(i);
                        }
                    }


                    // must add the resident career player.
                    team.members.Add(GSProxy.gameState.GetGameDataProvider().personaList.GetById(PersonaId.CAREER_PERSONA_ID));
                }
                else
                {
                    LeagueId league = save_data.currentTeam.league;

                    // Requires the save to include playerOwnedTeam. Otherwise team is null and
                    // SetFacility is called on null.
                    team = m_mod_data.playerOwnedTeam;

                    // The facility is configured only once. A facility that is already configured
                    // is attached as it stands.
                    if (p.team_facility.IsConfigured() == false)
                    {
                        TeamFacilityConfig facilityConfig = TeamDataLibrary.GetFacilityConfigForTeam(team);

                        p.team_facility.ConfigureFacility(facilityConfig);
                    }

                    ((PlayerOwnedTeam)team).SetFacility(p.team_facility);
                }

                m_mod_data.currentTeam = team;
            }

            if (save_data.teamDuringSeason != null)
            {
                // A player-owned season team reuses the same instance rebuilt above, instead of
                // making a copy.
                if (save_data.teamDuringSeason.isPlayerOwned)
                {
                    m_mod_data.teamDuringSeason = m_mod_data.playerOwnedTeam;
                }
                else
                {
                    ITeamInfo season_team_info = p.team_manager.FindTeamById(save_data.teamDuringSeason.id);
                    ITeamDisplay season_team = new TeamDisplay( season_team_info, p.sponsor_manager.GetSponsorByTeam(season_team_info) );

                    // remove drivers who have left.
                    for (int j = season_team.members.Count - 1; j >= 0; --j)
                    {
                        if (System.Array.IndexOf(save_data.teamDuringSeason.memberIds, season_team.members[j].id) < 0)
                        {
                            season_team.members.RemoveAt(j);
                        }
                    }

                    // must add the resident career player.
                    season_team.members.Add(GSProxy.gameState.GetGameDataProvider().personaList.GetById(PersonaId.CAREER_PERSONA_ID));
                    m_mod_data.teamDuringSeason = season_team;
                }
            }

            if (save_data.hotSeat != null)
            {
                // Hot seats use the league from the loaded save's Data, not from the current
                // m_data.
                m_mod_data.hotSeat = make_hot_seat(p.hot_seat_scheduler, p.team_manager, save_data.hotSeat, save_data.data.hotSeatLeague);
            }

            // Cleared before refilling, so a repeated load does not duplicate results.
            m_mod_data.hotSeatsThisSeason.Clear();
            for (int i = 0; i < save_data.hotSeatsThisSeason.Length; i++)
            {
                HotSeatResultSavable save = save_data.hotSeatsThisSeason[i];
                IHotSeat hot_seat = make_hot_seat(p.hot_seat_scheduler, p.team_manager, save.hotSeat, save_data.data.hotSeatLeague);
                
                HotSeatResult result = new HotSeatResult(hot_seat, save.success, save.eventId, save.finishPos);
                m_mod_data.hotSeatsThisSeason.Add(result);
            }

            if (save_data.currentIncentive != null)
            {
                IncentiveSaveable save = save_data.currentIncentive;
                IIncentiveInfo incentive_info = p.incentive_list.GetById(save.id);
                // Static incentive info is looked up by id. Progress, payout and goals come from
                // the save.
                m_mod_data.currentIncentive = new Incentive(incentive_info, save.payout, save.racesCompleted, save.success, save.goals);
            }

            if ( save_data.currentIncentiveOffer != null)
            {
                // The offer is regenerated rather than restored. It runs after currentTeam is
                // rebuilt because load_incentive_offer reads the team's ranking.
                m_mod_data.currentIncentiveOffer = load_incentive_offer(save_data.currentIncentiveOffer, LeagueManager.GetCurrentLeagueId(), p.incentive_factory);
            }

            return true;
        }

        /// <summary>
        /// Uses the saved driver when that persona is still on the team, and otherwise the first
        /// member, so the team needs at least one member.
        /// </summary>
        private IHotSeat make_hot_seat(HotSeatScheduler hot_seat_scheduler, TeamManager team_manager, HotSeatSavable hot_seat, LeagueId hot_seat_league)
        {
            ITeamInfo team = team_manager.FindTeamByIdAndLeague(hot_seat.teamId);
            IPersona persona = null;
            persona = team.members.Find(p => { return p.id == hot_seat.driverToReplaceId; });

            if (persona == null)
            {
                persona = team.members[0];
            }

            return hot_seat_scheduler.MakeHotSeat(hot_seat.hotSeatId, team, persona, hot_seat_league);
        }

        CarAppearanceId ICareerPlayerStateController.GetNextSeasonCar(LeagueId league)
        {
            return m_data.nextSeasonVehicle;
        }

        /// <summary>
        /// Updates the stored name and, when a player-owned team exists, its sponsor display name,
        /// so both read the same.
        /// </summary>
        void ICareerPlayerStateController.SetSponsorName(LeagueId league, string sponsor_name)
        {
            m_data.sponsorName = sponsor_name;

            PlayerOwnedTeam team = m_mod_data.playerOwnedTeam;
            if (team != null)
            {
                team.GetSponsor().name = sponsor_name;
            }
        }

        string ICareerPlayerStateController.GetSponsorName(LeagueId league)
        {
            return m_data.sponsorName;
        }

        /// <summary>
        /// Returns true only when the sponsor is new. A new sponsor can raise leagueRank but never
        /// lower it. Example: rank 3 with sponsor rank 4 gives 4, while sponsor rank 2 keeps 3.
        /// </summary>
        bool ICareerPlayerStateController.AddSponsorAvailable(LeagueId league, SponsorDisplay sponsor)
        {
            List<SponsorId> sponsors_available = m_data.sponsorsAvailable;

            if (!sponsors_available.Contains(sponsor.id))
            {
                sponsors_available.Add(sponsor.id);

                int rank = DORNEMEXMath.iMax(m_data.leagueRank, sponsor.rank);
                m_data.leagueRank = rank;

                return true;
            }

            return false;
        }

        List<SponsorId> ICareerPlayerStateController.GetSponsorsAvailable(LeagueId league)
        {
            return m_data.sponsorsAvailable;
        }

        /// <summary>
        /// Clears any hot seat state and marks the player as in the league before assigning the
        /// starting rank and a fan grant.
        /// </summary>
        void ICareerPlayerStateController.DoFirstLeagueStartUpWork(LeagueId league_id)
        {
            m_data.hotSeatIsActive = false;
            m_data.isInHotSeatSeason = false;
            m_data.isInLeague = true;

            bool is_current_league = LeagueManager.GetCurrentLeagueId() == league_id;
            int new_rank = is_current_league ? 3 : 5;    // special case, we are in tier 1 league, but are new so we assign lowest starting position.
            m_data.leagueRank = new_rank;

            m_mod_data.fanTracker.AddFans(EventUtil.CalculateFansEarned(league_id, 5, 40, false));  // "average" fans awarded for a event on new (lowest) tier.
        }

        #region ICareerPlayerState

        /// <summary>
        /// Reads the appearance from season progress, not from nextSeasonVehicle.
        /// </summary>
        CarAppearanceId ICareerPlayerState.GetNextEventAppearance()
        {
            return GSProxy.gameState.GetSeasonProgress().GetPlayerCarAppearanceId();
        }

        Sprite ICareerPlayerState.GetPlayerPic()
        {
            return null;
        }

        bool ICareerPlayerState.PlayerIsInHotSeatLeague()
        {
            return m_data.isInHotSeatSeason;
        }

        LeagueId ICareerPlayerState.GetHotSeatLeague()
        {
            return m_data.hotSeatLeague;
        }

        bool ICareerPlayerState.PlayerIsInLeague(LeagueId league)
        {
            return m_data.isInLeague;
        }

        int ICareerPlayerState.GetPlayerRank(LeagueId league)
        {
            return get_player_rank(league);
        }

        int ICareerPlayerState.GetMoney()
        {
            return m_wallet.GetBalance();
        }

        int ICareerPlayerState.GetLifetimeEarnings()
        {
            return m_wallet.GetTotalEarnings();
        }

        int ICareerPlayerState.CalculateMoneySum(int value_a, int value_b)
        {
            return m_wallet.CalculateMoneySum(value_a, value_b);
        }


        /// <summary>
        /// The amount is computed at the moment of award under the SPONSORS category. The flag
        /// prevents a second award until the next race commit or a cancel.
        /// </summary>
        void ICareerPlayerState.AwardPracticePayout()
        {
            if (m_awarded_practice_payout == false)
            {
                int money = calc_practice_payout();
                add_transaction(LeagueManager.GetCurrentLeagueId(), TransactionCategory.SPONSORS, money, null);
                m_awarded_practice_payout = true;
            }
        }

        /// <summary>
        /// Recomputes the amount rather than storing it, so the refund matches the award only while
        /// the incentive or hot seat behind it is unchanged.
        /// </summary>
        void ICareerPlayerState.CancelPracticePayout()
        {
            if (m_awarded_practice_payout == true)
            {
                int money = calc_practice_payout();
                add_transaction(LeagueManager.GetCurrentLeagueId(), TransactionCategory.SPONSORS, -money, null);
                m_awarded_practice_payout = false;
            }
        }

        int ICareerPlayerState.CalcPracticeAwardPayout()
        {
            return calc_practice_payout();
        }

        /// <summary>
        /// Returns 0 unless a payout is currently awarded.
        /// </summary>
        int ICareerPlayerState.GetPracticeAwardMoney()
        {
            return m_awarded_practice_payout ? calc_practice_payout() : 0;
        }

        int ICareerPlayerState.GetFans()
        {
            return m_mod_data.fanTracker.GetFanCount();
        }

        bool ICareerPlayerState.HasMomentum()
        {
            return has_momentum(m_data.momentum);
        }

        /// <summary>
        /// True only in POST_EVENT and only before NotifyReadyToRace clears the flag.
        /// </summary>
        bool ICareerPlayerState.JustGainedMomentum()
        {
            return (GSProxy.gameState.GetCareerProgress().GetCurrentState() == VALID_JUST_GAINED_MOMENTUM_STATE) && (m_just_gained_momentum);
        }

        /// <summary>
        /// Holds at most one team, the current one.
        /// </summary>
        List<ITeamDisplay> ICareerPlayerState.GetJoinedTeams()
        {
            List<ITeamDisplay> teams = new List<ITeamDisplay>();

            if (m_mod_data.currentTeam != null)
            {
                teams.Add(m_mod_data.currentTeam);
            }

            return teams;
        }

        bool ICareerPlayerState.HasTeam()
        {
            return (get_this_career_progress_team() != null);
        }

        ITeamDisplay ICareerPlayerState.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(LeagueId league)
        {
            return get_this_career_progress_team();
        }

        ITeamDisplay ICareerPlayerState.GetTeamDuringSeasonCompletelyIgnoringPassedInLeague(LeagueId league)
        {
            return m_mod_data.teamDuringSeason;
        }

        CarAppearanceId ICareerPlayerState.GetPlayerTeamAppearance(LeagueId league_type)
        {
            return GSProxy.gameState.GetCareerProgress().GetSeasonProgressByLeague(league_type).GetPlayerCarAppearanceId();
        }

        /// <summary>
        /// Always updates the league's season progress. During POST_SEASON it also records the
        /// appearance as next season's vehicle.
        /// </summary>
        void ICareerPlayerState.SetPlayerTeamAppearance(LeagueId league_type, CarAppearanceId car_appearance_id)
        {
            ICareerProgress career_progress = GSProxy.gameState.GetCareerProgress();
            career_progress.GetSeasonProgressByLeague(league_type).SetPlayerCarAppearanceId(car_appearance_id);

            if (career_progress.GetCurrentState() == CareerProgressState.POST_SEASON)
            {
                m_data.nextSeasonVehicle = car_appearance_id;
            }
        }

        /// <summary>
        /// A recently completed incentive takes priority, so result screens show it after it leaves
        /// currentIncentive.
        /// </summary>
        IncentiveDisplay ICareerPlayerState.GetCurrentIncentive(LeagueId league)
        {
            Incentive incentive = get_current_incentive(league);

            if (incentive != null)
            {
                return new IncentiveDisplay(incentive);
            }

            return null;
        }

        int ICareerPlayerState.GetGoalPos(LeagueId league)
        {
            // See Jira IDL-3211. We are forcing hot seat goal data for the event if
            // the player is in a hot seat and that hot seat is active. It is not
            // the active incentive.
            bool should_use_hot_seat_goal_data =    m_data.isInHotSeatSeason &&
                                                    is_in_hot_seat_league(league) &&
                                                    m_data.hotSeatIsActive;

            // Requires a scheduled hot seat whenever the flag is set.
            if (should_use_hot_seat_goal_data)
            {
                return m_mod_data.hotSeat.finishPosRequired;
            }

            Incentive incentive = m_mod_data.currentIncentive;
            if (incentive == null)
            {
                return -1;
            }

            // Returns the position of the first goal not yet met on every race, or -1 when all are
            // met or there is no incentive. Example: goals at 2 of 2 and 1 of 3 give the second
            // goal's position.
            for (int i = 0; i < incentive.goals.Count; ++i)
            {
                IncentiveGoal goal = incentive.goals[i];
                if (goal.successes != goal.races)
                {
                    return goal.goal.position;
                }
            }
            
            return -1;
        }

        /// <summary>
        /// Always uses the first goal regardless of progress, and returns 0 rather than -1 when
        /// there is none.
        /// </summary>
        int ICareerPlayerState.GetPracticeQualifyGoalPos(LeagueId league)
        {
            // See Jira IDL-3211. We are forcing hot seat goal data for the event if
            // the player is in a hot seat and that hot seat is active. It is not
            // the active incentive.
            bool should_use_hot_seat_goal_data = m_data.isInHotSeatSeason &&
                                                 is_in_hot_seat_league(league) &&
                                                 m_data.hotSeatIsActive;

            if (should_use_hot_seat_goal_data)
            {
                return m_mod_data.hotSeat.finishPosRequired;
            }

            Incentive incentive = m_mod_data.currentIncentive;
            if ((incentive != null) && (incentive.goals.Count > 0))
            {
                return incentive.goals[0].goal.position;
            }

            return 0;
        }

        /// <summary>
        /// Requires a current offer. The accepted incentive is whatever FindIncentive returns for
        /// the id.
        /// </summary>
        void ICareerPlayerState.AcceptIncentiveContract(IncentiveId incentive_id, LeagueId league)
        {
            IncentiveOffer incentive_offer = m_mod_data.currentIncentiveOffer;
            m_mod_data.currentIncentive = incentive_offer.FindIncentive(incentive_id);
        }

        /// <summary>
        /// A hot seat counts as active when one was just completed or the flag is set. The recently
        /// completed one is preferred.
        /// </summary>
        HotSeatDisplay ICareerPlayerState.GetActiveHotSeat()
        {
            HotSeatDisplay display = null;

            if (get_hot_seat_is_active())
            {
                if (get_active_hot_seat() != null)
                {
                    display = new HotSeatDisplay(get_active_hot_seat(), new TeamDisplay( get_active_hot_seat().team, null));
                }
                else
                {
                    m_data.hotSeatIsActive = false; // try to correct the state if we got corrupted somehow.
                }
            }

            return display;
        }

        float ICareerPlayerState.GetRecentPosUpRaceTimeDelta()
        {
            return m_data.recentPosUpRaceTimeDelta;
        }
        
        float ICareerPlayerState.GetRecentPosDownRaceTimeDelta()
        {
            return m_data.recentPosDownRaceTimeDelta;
        }

        #endregion

        /// <summary>
        /// Built by GetSaveData. Only Data is stored as the live object; everything else is an id
        /// snapshot. The fans field holds whatever the fan tracker produced.
        /// </summary>
        [Serializable]
        private class CareerPlayerStateSaveable
        {
            public Data                     data;
            public TeamDisplaySaveable      currentTeam;
            public TeamDisplaySaveable      teamDuringSeason;
            public HotSeatSavable           hotSeat;
            public HotSeatResultSavable[]   hotSeatsThisSeason;
            public object                   fans;
            public IncentiveSaveable        currentIncentive;
            public IncentiveOfferSaveable   currentIncentiveOffer;
            public PlayerOwnedTeamSavable   playerOwnedTeam;
        }

        /// <summary>
        /// Stores only ids. On load the team is rebuilt from the team manager and trimmed to these
        /// member ids.
        /// </summary>
        [Serializable]
        private class TeamDisplaySaveable
        {
            public TeamId       id;
            public PersonaId[]  memberIds;
            public bool         isPlayerOwned;
            public LeagueId     league;

            public TeamDisplaySaveable() { }

            public TeamDisplaySaveable(ITeamDisplay team_display)
            {
                id = team_display.id;

                memberIds = new PersonaId[team_display.members.Count];
                for (int i = 0; i < team_display.members.Count; ++i)
                {
                    memberIds[i] = team_display.members[i].id;
                }

                isPlayerOwned = team_display.isPlayerOwned;
                league = team_display.league;
            }
        }

        /// <summary>
        /// Pairs a hot seat snapshot with its result, mirroring HotSeatResult.
        /// </summary>
        [Serializable]
        private class HotSeatResultSavable
        {
            public HotSeatSavable    hotSeat;
            public bool            success;
            public EventId         eventId;
            public int             finishPos;

            public HotSeatResultSavable() { }

            public HotSeatResultSavable(HotSeatSavable hot_seat, bool _success, EventId event_id, int finish_pos)
            {
                hotSeat = hot_seat;
                success = _success;
                eventId = event_id;
                finishPos = finish_pos;
            }

            public HotSeatResultSavable(HotSeatResult hot_seat_result)
            {
                hotSeat = new HotSeatSavable(hot_seat_result.hotSeat);
                success = hot_seat_result.success;
                eventId = hot_seat_result.eventId;
                finishPos = hot_seat_result.finishPos;
            }
        }

        /// <summary>
        /// Stores the ids needed to rebuild a hot seat through HotSeatScheduler.MakeHotSeat.
        /// </summary>
        [Serializable]
        private class HotSeatSavable
        {
            public HotSeatId            hotSeatId;
            public TeamId               teamId;
            public PersonaId            driverToReplaceId;
            public TeamChassis          allChassis;

            public HotSeatSavable() { }

            public HotSeatSavable(IHotSeat hot_seat)
            {
                hotSeatId = hot_seat.id;
                teamId = hot_seat.team.id;
                driverToReplaceId = hot_seat.personaToReplace.id;
                allChassis = hot_seat.allChassis;
            }
        }

        /// <summary>
        /// Stores only what load_incentive_offer needs to regenerate the offer through the factory.
        /// </summary>
        [Serializable]
        private class IncentiveOfferSaveable
        {
            public IncentiveOfferId id;
            public int              standingsPositionAtCreation;

            public IncentiveOfferSaveable() { }

            public IncentiveOfferSaveable(IncentiveOfferId _id, int standings_position_at_creation)
            {
                id = _id;
                standingsPositionAtCreation = standings_position_at_creation;
            }
        }

        /// <summary>
        /// Holds incentive progress. Static details are looked up by id when it is rebuilt.
        /// </summary>
        [Serializable]
        private class IncentiveSaveable
        {
            public IncentiveId              id;
            public IncentiveGoalSaveable[]  goals;
            public int                      payout;   // money earned for completing incentive.
            public int                      racesCompleted;
            public bool                     success;

            public IncentiveSaveable() { }

            public IncentiveSaveable(IncentiveId _id, List<IncentiveGoal> _goals, int _payout, int races_completed, bool _success)
            {
                id = _id;
                payout = _payout;
                racesCompleted = races_completed;
                success = _success;

                goals = new IncentiveGoalSaveable[_goals.Count];
                for (int i=0; i<_goals.Count; ++i)
                {
                    goals[i] = new IncentiveGoalSaveable(_goals[i].goal.id, _goals[i].successes, _goals[i].performanceHistory);
                }
            }
        }

        /// <summary>
        /// The history array is copied into a new array, so later changes to the live history do
        /// not alter the snapshot.
        /// </summary>
        [Serializable]
        public class IncentiveGoalSaveable
        {
            public GoalId   goalId;
            public int      successes;
            public bool[]   history;

            public IncentiveGoalSaveable() { }

            public IncentiveGoalSaveable(GoalId goal_id, int _successes, bool[] _history)
            {
                goalId = goal_id;
                successes = _successes;

                history = new bool[_history.Length];
                Array.Copy(_history, history, _history.Length);
            }
        }

        /// <summary>
        /// Stores name, logo and sponsor id. The sponsor's display name is restored from
        /// Data.sponsorName instead.
        /// </summary>
        [Serializable]
        public class PlayerOwnedTeamSavable
        {
            public string               teamName;
            public CustomTeamLogoId     teamLogoId;
            public SponsorId            sponsorId;

            public PlayerOwnedTeamSavable() { }

            public PlayerOwnedTeamSavable(PlayerOwnedTeam team)
            {
                teamName = team.teamName;
                teamLogoId = team.GetTeamLogoId();
                sponsorId = team.GetSponsor().id;
            }
        }

        /// <summary>
        /// Optional parts are left null when absent, and LoadExtraData skips null parts.
        /// </summary>
        public object GetSaveData()
        {
            CareerPlayerStateSaveable save_data = new CareerPlayerStateSaveable();

            save_data.data = m_data;
            save_data.currentTeam = m_mod_data.currentTeam != null ? new TeamDisplaySaveable(m_mod_data.currentTeam) : null;
            save_data.teamDuringSeason = m_mod_data.teamDuringSeason != null ? new TeamDisplaySaveable(m_mod_data.teamDuringSeason) : null;
            save_data.fans = m_mod_data.fanTracker.GetSaveData();

            if (m_mod_data.currentIncentive != null)
            {
                Incentive inc = m_mod_data.currentIncentive;
                save_data.currentIncentive = new IncentiveSaveable(inc.id, inc.goals, inc.payout, inc.racesCompleted, inc.success);
            }

            if (m_mod_data.currentIncentiveOffer != null)
            {
                IncentiveOffer offer = m_mod_data.currentIncentiveOffer;
                save_data.currentIncentiveOffer = new IncentiveOfferSaveable(offer.id, offer.standingsPositionAtCreation);
            }

            save_data.hotSeat = m_mod_data.hotSeat != null ? new HotSeatSavable(m_mod_data.hotSeat) : null;

            save_data.hotSeatsThisSeason = new HotSeatResultSavable[m_mod_data.hotSeatsThisSeason.Count];
            for (int i = 0; i < m_mod_data.hotSeatsThisSeason.Count; ++i)
            {
                save_data.hotSeatsThisSeason[i] = new HotSeatResultSavable(m_mod_data.hotSeatsThisSeason[i]);
            }

            if (m_mod_data.playerOwnedTeam != null)
            {
                save_data.playerOwnedTeam = new PlayerOwnedTeamSavable(m_mod_data.playerOwnedTeam);
            }

            return save_data;
        }

        /// <summary>
        /// The fan tracker loads first. If it rejects its data, m_data keeps its previous value and
        /// the call returns false.
        /// </summary>
        public bool NotifyLoad(object data)
        {
            CareerPlayerStateSaveable save_data = data as CareerPlayerStateSaveable;

            if (save_data == null)
            {
                return false;
            }
            

            if (m_mod_data.fanTracker.NotifyLoad(save_data.fans) == false)
            {
                return false;
            }

            m_data = save_data.data;

            return true;
        }

        /// <summary>
        /// Fills fixed defaults. The logo comes from members[0], so the new TeamDisplay must
        /// already contain a member.
        /// </summary>
        private TeamDisplay create_default_team(LeagueId league_type)
        {
            ILeagueInfo league = LeagueManager.Instance.GetLeagueInfo(league_type);
            TeamDisplay team = new TeamDisplay();

            team.incentiveRating = 0;
            team.league = league_type;
            team.leagueLogo = league.logo;
            team.payout = 1000;
            team.ranking = league.careerData.GetDefaultTeamRanking();
            team.teamName = "Team Name";
            team.teamLogo = PersonaAssetWarehouse.GetTeamLogo(team.members[0]);

            return team;
        }

        private void reset_league_participation()
        {
            m_data.isInLeague = false;
        }

        /// <summary>
        /// In-league status follows whether a current team survived the post-season clear.
        /// </summary>
        private void update_league_participation()
        {
            reset_league_participation();
            if (m_mod_data.currentTeam != null)
            {
                m_data.isInLeague = true;
            }
        }

        /// <summary>
        /// Precedence runs hot seat progress first, then custom team, then the best offered
        /// contract.
        /// </summary>
        private int calc_new_league_rank(LeagueId league)
        {
            if (is_in_hot_seat_league(league))
            {
                return calc_new_league_rank_from_hot_seat();
            }

            if (is_on_custom_team())
            {
                return calc_new_league_rank_from_custom_team(league);
            }

            return calc_new_league_rank_from_available_team(league);
        }

        /// <summary>
        /// Takes the highest ranking value among offered contracts, or -1 when none are offered.
        /// Example: rankings 2, 4, 3 give 4.
        /// </summary>
        private int calc_new_league_rank_from_available_team(LeagueId league_id)
        {
            List<TeamContractDisplay> all_teams = GSProxy.gameState.GetCareerProgress().GetTeamContracts(league_id);

            int best_team_rank_seen_so_far = -1;

            for (int i=0; i<all_teams.Count; ++i)
            {
                if (all_teams[i].team.ranking > best_team_rank_seen_so_far)
                    best_team_rank_seen_so_far = all_teams[i].team.ranking;
            }

            return best_team_rank_seen_so_far;
        }

        /// <summary>
        /// Keeps hotSeatRank if a team was unlocked at that rank, otherwise drops one, never going
        /// below MIN_LEAGUE_RANK. Example: hotSeatRank 3 with none unlocked gives 2, which is
        /// raised to 3.
        /// </summary>
        private int calc_new_league_rank_from_hot_seat()
        {
            int rank_index = m_data.hotSeatRank - 1;
            int new_rank = (m_data.hotSeatTeamCount[rank_index] > 0) ? m_data.hotSeatRank : m_data.hotSeatRank - 1;
            return DORNEMEXMath.iMax(new_rank, MIN_LEAGUE_RANK);
        }

        private int calc_new_league_rank_from_custom_team(LeagueId league)
        {
            PlayerOwnedTeam team = m_mod_data.playerOwnedTeam;
            if (team != null)
            {
                return team.ranking;
            }

            // With no custom team stored, falls back to the minimum rank.
            return MIN_LEAGUE_RANK;
        }

        private LeagueId find_highest_league()
        {
            return LeagueManager.GetCurrentLeagueId();
        }

        /// <summary>
        /// Visits leagues from the current one and keeps the max, so this only ever raises
        /// leagueRank.
        /// </summary>
        private void update_league_rank()
        {
            LeagueManager.ForAllValidLeaguesStartingAt(
                find_highest_league(),
                (LeagueId l) =>
                {
                    m_data.leagueRank = DORNEMEXMath.iMax(calc_new_league_rank(l), m_data.leagueRank);
                }
            );
        }

        private void update_hot_seat_season()
        {
            // Hot seat season is end now.  continue to end of career as non-jokers.
            m_data.isInHotSeatSeason = false;

            // After this, is_in_hot_seat_league is false for every league, and rank indexing needs
            // hotSeatRank set to a valid value again.
            m_data.hotSeatRank = -1;
            m_data.hotSeatTeamCount = new int[MAX_LEAGUE_RANK];

        }

        private bool is_in_hot_seat_league(LeagueId league)
        {
            return m_data.isInHotSeatSeason && (league == m_data.hotSeatLeague);
        }

        private bool is_on_custom_team()
        {
            ITeamDisplay team = get_this_career_progress_team();

            if (team == null) {
                return false;
            }
            return team.isPlayerOwned;
        }

        /// <summary>
        /// In the league, the stored rank is returned. Out of it, only the hot seat league gets a
        /// projected rank; anything else gives -1.
        /// </summary>
        private int get_player_rank_by_league(bool is_in_league, int rank, LeagueId league)
        {
            if (is_in_league)
            {
                return rank;
            }

            if (is_in_hot_seat_league(league))
            {
                return calc_new_league_rank(league);
            }

            return -1;
        }

        private int get_player_rank(LeagueId league)
        {
            var is_in_league = m_data.isInLeague;
            var rank = m_data.leagueRank;

            return get_player_rank_by_league(is_in_league, rank, league);
        }

        private int get_players_team_rank()
        {
            ITeamDisplay team = get_this_career_progress_team();

            if (team == null)
            {
                return -1;  // no team, no rank.
            }

            return team.ranking;
        }

        /// <summary>
        /// Each field of the creation struct is assigned before use. The rank is the current team's
        /// ranking, or -1 without a team.
        /// </summary>
        private IncentiveOffer load_incentive_offer(IncentiveOfferSaveable offer, LeagueId league, IncentiveFactory incentive_factory)
        {
            IncentiveOfferCreationParams p;

            p.incentiveOfferId = offer.id;
            p.leagueRank = get_players_team_rank();
            p.standingsPosition = offer.standingsPositionAtCreation;

            IncentiveOffer offer_display = incentive_factory.MakeIncentiveOffer(p);
            return offer_display;
        }

        /// <summary>
        /// Skipped during the intro season. A null result leaves momentum unchanged, so the
        /// just-gained flag ends up false.
        /// </summary>
        private void update_momentum(PlayerRaceResult pr, LeagueId league)
        {
            if (is_intro_season())
            {
                return;
            }

            int momentum_before = m_data.momentum;
            bool had_momentum;
            bool has_momentum_now;

            if (pr != null)
            {
                CalcMomentumParams p;

                p.finishPos = pr.RecentFinishPlace;
                p.league = league;
                p.momentum = m_data.momentum;

                // The calculator gets the team ranking when in the league, else -1. In the hot
                // seat league, hotSeatRank replaces it.
                p.rank = m_data.isInLeague ? get_players_team_rank() : -1;
                p.rank = is_in_hot_seat_league(league) ? m_data.hotSeatRank : p.rank;

                m_data.momentum = MomentumCalculator.CalcMomentum(p);
            }

            had_momentum = has_momentum(momentum_before);
            has_momentum_now = has_momentum(m_data.momentum);

            m_just_gained_momentum = !had_momentum & has_momentum_now;
        }

        /// <summary>
        /// Returns false for every input, so HasMomentum and the just-gained flag are false
        /// whatever the momentum value.
        /// </summary>
        private bool has_momentum(int momentum)
        {
            return false;
        }

        private void reset_momentum()
        {
            m_data.momentum = 0;
        }

        private bool is_first_season(LeagueId league)
        {
            return (is_in_hot_seat_league(league) && m_data.isInLeague);
        }

        private ITeamDisplay get_this_career_progress_team()
        {
            return m_mod_data.currentTeam;
        }

        private List<TeamId> get_team_ids(List<ITeamDisplay> teams)
        {
            List<TeamId> team_ids = new List<TeamId>(teams.Count);

            teams.ForEach(t => team_ids.Add(t.id));

            return team_ids;
        }

        private ITeamDisplay get_team_by_league(List<ITeamDisplay> teams, LeagueId league)
        {
            for (int i=0; i<teams.Count; ++i)
            {
                if (teams[i].league == league)
                {
                    return teams[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a missing save. The sponsor name comes from m_data, so NotifyLoad must
        /// run first for the saved name to apply.
        /// </summary>
        private PlayerOwnedTeam make_custom_team_from_save(PlayerOwnedTeamSavable saved_team, SponsorManager sponsor_manager)
        {
            if (saved_team == null)
            {
                return null;
            }

            ISponsorInfo sponsor_info = sponsor_manager.GetSponsor(saved_team.sponsorId);
            SponsorDisplay sponsor = new SponsorDisplay(sponsor_info, sponsor_manager.GetLogo(sponsor_info.id));
            sponsor.name = m_data.sponsorName;

            return new PlayerOwnedTeam(saved_team.teamName, saved_team.teamLogoId, LeagueManager.GetCurrentLeagueId(), sponsor);
        }

        /// <summary>
        /// A recently completed hot seat takes priority over the scheduled one until
        /// ClearRecentlyCompletedGoals.
        /// </summary>
        private IHotSeat get_active_hot_seat()
        {
            if (m_recent_completed_hot_seat != null)
            {
                return m_recent_completed_hot_seat;
            }

            return m_mod_data.hotSeat;
        }

        private bool get_hot_seat_is_active()
        {
            return (m_recent_completed_hot_seat != null) || m_data.hotSeatIsActive;
        }

        private Incentive get_current_incentive(LeagueId league)
        {
            if (m_recent_completed_incentive != null)
            {
                return m_recent_completed_incentive;
            }

            return m_mod_data.currentIncentive;
        }

        private bool is_intro_season()
        {
            return is_in_hot_seat_league(m_intro_series);
        }

        private void add_team_pick_slot(LeagueId league)
        {
            // Appends a null placeholder, which set_team_pick fills afterwards.
            m_data.teamPicks.Add(null);
        }

        private void set_team_pick(LeagueId league, TeamId team_id, int slot_idx)
        {
            // slot_idx must be below teamPicks.Count.
            m_data.teamPicks[slot_idx] = team_id;
        }

        /// <summary>
        /// In the hot seat league, pays 75% of the hot seat payout; example: 1000 gives 750.
        /// </summary>
        private int calc_practice_payout()
        {
            LeagueId leagueId = LeagueManager.Instance.GetCurrentLeagueInfo().id;
            if (m_data.isInHotSeatSeason && is_in_hot_seat_league(leagueId))
            {
                int payout = Mathf.RoundToInt(m_mod_data.hotSeat.payout * 0.75f);
                return payout;
            }

            Incentive incentive = m_mod_data.currentIncentive;

            if (incentive != null)
            {
                // Integer division runs before scaling. Example: payout 1000 over 3 races gives
                // 333, then 249.75, and a factor of 1.2 gives 299.7, which rounds to 300. races
                // must be above zero.
                float payout = (incentive.payout / incentive.races) * 0.75f;

                ICompanyManager manager = GSProxy.gameState.GetCareerProgress().GetCompanyManagerTeam().GetManager(CompanyManagerType.BUSINESS);
                if (manager != null)
                {
                    payout *= manager.GetIncentivePayoutFactor();
                }

                // Never pays less than 10 while an incentive exists. With no incentive and no hot
                // seat, it pays 0.
                return DORNEMEXMath.iMax(Mathf.RoundToInt(payout), 10);
            }

            return 0;
        }

        private void add_transaction(LeagueId league, TransactionCategory category, int money, string description)
        {
            // The wallet takes money before category, which is the reverse of this method's
            // parameter order.
            m_wallet.AddTransaction(league, money, category, description);
        }

        /// <summary>
        /// Starts with fresh pick and sponsor lists, then raises the rank from the current league
        /// state.
        /// </summary>
        private void setup_for_intro()
        {
            m_intro_series = CareerProgressUtil.GetMiscCareerData().GetIntroSeries();
            m_data.teamPicks = new List<TeamId>();
            m_data.sponsorsAvailable = new List<SponsorId>();
            update_league_rank();
        }
    }
}
