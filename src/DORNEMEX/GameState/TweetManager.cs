/*
 * Chooses at most one career message of a given kind for the display layer and records which
 * messages the player has looked at. Each public query calls pick for its message kind. pick runs
 * every entry of the game data's message list through is_offered and keeps the highest priority
 * survivor, which is then wrapped as a list of zero or one display entry. Two pieces of state feed
 * the filter: m_viewed, filled by the Notify*Viewed calls and saved and loaded as a list, and
 * m_last_event, set by SetLastEvent. Call SetLastEvent after a race and before querying, or
 * post-race and race-result messages stay hidden.
 */
using System;
using System.Collections.Generic;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Picks the career messages (tweets, mentor and agent messages, news) to show from the game's
    /// message list, and remembers which the player has seen (saved). A message is offered when:
    /// it is of the asked kind; it was not seen yet, or may repeat; its prerequisite was seen; its
    /// league, if any, is the current one; if it is post-race only, a race has just been run; and
    /// each further career condition it sets holds in the current career progress. Conditions that
    /// no class of the game keeps (the finish and streak factors, a newly joined team) are never
    /// met. Of the messages left, the one of highest priority is offered.
    /// </summary>
    public class TweetManager : ITweetManager
    {
        /// <summary>
        /// Holds the viewed ids as a plain list for saving. GetSaveData sorts it, so the same
        /// viewed set always gives the same saved order.
        /// </summary>
        [Serializable]
        private class TweetManagerSaveable
        {
            public List<int> viewed = new List<int>();
        }

        /// <summary>
        /// Ids of messages the player has viewed. It decides which messages may not repeat and
        /// which prerequisites are met. Adding an id twice changes nothing.
        /// </summary>
        private HashSet<int> m_viewed = new HashSet<int>();
        /// <summary>
        /// Null until SetLastEvent is called. Null means no race has just been run: post-race
        /// messages are blocked, and last_event_place returns -1, so any race-result condition
        /// fails.
        /// </summary>
        private EventId m_last_event;

        /// <summary>
        /// Passing null clears the last event and hides post-race messages again.
        /// </summary>
        public void SetLastEvent(EventId event_id)
        {
            m_last_event = event_id;
        }

        public object GetSaveData()
        {
            TweetManagerSaveable save = new TweetManagerSaveable();
            save.viewed.AddRange(m_viewed);
            // The hash set has no fixed order, so sorting keeps the save data stable.
            save.viewed.Sort();
            return save;
        }

        public bool NotifyLoad(object data)
        {
            // A null or wrongly typed object fails the cast. False is then returned and the
            // current viewed set is left untouched.
            TweetManagerSaveable save = data as TweetManagerSaveable;
            if (save == null)
            {
                return false;
            }
            // Replaces the viewed set rather than merging into it, and duplicate ids in the saved
            // list collapse into one.
            m_viewed = new HashSet<int>(save.viewed);
            return true;
        }

        private static bool sets_no_other_condition(ITweetInfo t)
        {
            // Each field is compared with its 'not set' value. Note that some fields use 0 and
            // others use -1. True means the message asks nothing of career progress, so is_offered
            // skips meets_career_conditions and offers it even when there is no career.
            return !t.racingInLeague && t.seasonCount == 0 && !t.isSeasonFinished && !t.isPostSeason
                && t.seasonStanding == 0 && t.maxSeasonStanding == -1 && t.fansRequired == 0 && t.careerEarnings == 0
                && t.didWin == WinMessageRequirement.DOESNT_MATTER && !t.gotTop5 && !t.gotTop10 && !t.gotTop20
                && t.numberOfWins == 0 && t.lifetimeWins == -1 && t.numberOfRaces == 0 && t.winsInARow == 0
                && t.incidentCount == 0 && t.incidentSeverity == PhysType.AIIncidentType.None
                && !t.recentRival && !t.recentFriend && t.rivalLevel == 0 && t.rivalCount == 0
                && t.friendLevel == -1 && t.friendCount == -1 && t.badFinishFactor == -1 && t.goodFinishFactor == -1
                && t.slumpFactor == -1 && t.streakFactor == -1 && t.closeWinFactor == -1 && t.closeLossFactor == -1
                && !t.gainedMomentum && !t.isInChase && !t.joinedNewTeam && t.teamId == null && t.teamRanking == -1
                && t.isHotSeat != HotSeatMessageRequirement.IS_A_HOT_SEAT;
        }

        /// <summary>
        /// When this is true, meets_career_conditions returns false, and sets_no_other_condition is
        /// false as well, so such a message is never offered.
        /// </summary>
        private static bool sets_unkept_condition(ITweetInfo t)
        {
            // No class of the game keeps these.
            return t.badFinishFactor != -1 || t.goodFinishFactor != -1 || t.slumpFactor != -1 || t.streakFactor != -1
                || t.joinedNewTeam;
        }

        private static bool incident_count_matches(int recorded, ITweetInfo t)
        {
            // Any other comparison value asks for an exact match. Example: incidentCount 2 with
            // EQUAL_OR_WORSE passes when 3 incidents are recorded, and with EQUAL_OR_BETTER it
            // fails.
            switch (t.incidentComparison)
            {
                case IncidentComparison.EQUAL_OR_WORSE: return recorded >= t.incidentCount;
                case IncidentComparison.EQUAL_OR_BETTER: return recorded <= t.incidentCount;
            }
            return recorded == t.incidentCount;
        }

        // A finishing margin of -1 (no car there) is never close.
        private static bool is_close(float margin, float factor)
        {
            // Example: with a factor of 0.5, a margin of 0.3 is close and 0.7 is not.
            return margin >= 0 && margin <= factor;
        }

        // The player's 0-based place in the event that the career progress handed in, or -1.
        private int last_event_place(ICareerProgress cp)
        {
            if (m_last_event == null)
            {
                return -1;
            }
            ISeasonProgressPlayerViewModel vm = cp.GetCurrentSeasonProgressPlayerViewModel();
            // Finds the last event in the season schedule by id. The index is -1 when the event is
            // not part of this season.
            int idx = cp.GetCurrentSeasonProgress().GetSeasonSchedule().FindIndex(e => e.eventInfo.id == m_last_event);
            // Only races already counted have a finish position. Example: if the event is at
            // schedule index 4 and 3 races have been raced, the result is -1.
            return idx >= 0 && idx < vm.GetRacesRaced() ? vm.GetFinishPos(idx) : -1;
        }

        private bool meets_career_conditions(ITweetInfo t, LeagueId league)
        {
            // With no career in progress, every message that sets a condition is refused.
            ICareerProgress cp = GSProxy.gameState.GetCareerProgress();
            if (cp == null || sets_unkept_condition(t))
            {
                return false;
            }
            ICareerPlayerState ps = cp.GetCareerPlayerState();
            // Only the teamId and teamRanking checks use this team. A null team fails both of
            // them.
            ITeamDisplay team = ps.GetThisCareerProgressTeamCompletelyIgnoringPassedInLeague(league);
            // True when some condition depends on the last race's finish. Otherwise place stays 0,
            // so the place >= 0 test below passes.
            bool race_set = t.didWin != WinMessageRequirement.DOESNT_MATTER || t.gotTop5 || t.gotTop10 || t.gotTop20
                || t.closeWinFactor != -1 || t.closeLossFactor != -1;
            // A -1 here fails place >= 0, so a race-result condition never holds without a
            // recorded finish for the last event.
            int place = race_set ? last_event_place(cp) : 0;
            // 1-based: seasonStanding alone asks that place; maxSeasonStanding makes it a range.
            int standing = (t.seasonStanding != 0 || t.maxSeasonStanding != -1) ? cp.GetCurrentSeasonProgressPlayerViewModel().GetPointsPos() + 1 : 0;
            // An unset field passes its term. Standing example: seasonStanding 1 with
            // maxSeasonStanding 3 accepts 1 to 3, and with both unset the standing 0 fits the
            // range 0 to 0. Places are 0-based: gotTop5 accepts 0 to 4, DID_WIN needs 0. A
            // rivalLevel with rivalCount 0 still needs at least one rival at that level. A
            // friendCount of 3 with friendLevel -1 counts friends at level 0.
            return (!t.racingInLeague || ps.PlayerIsInLeague(league))
                && (t.isHotSeat != HotSeatMessageRequirement.IS_A_HOT_SEAT || ps.GetActiveHotSeat() != null)
                && (t.seasonCount == 0 || GSProxy.gameState.GetCareerCompany().GetSeasonCount() >= t.seasonCount)
                && (!t.isSeasonFinished || cp.GetCurrentSeasonProgress().IsSeasonFinished())
                && (!t.isPostSeason || cp.GetCurrentState() == CareerProgressState.POST_SEASON)
                && standing >= t.seasonStanding && standing <= (t.maxSeasonStanding != -1 ? t.maxSeasonStanding : t.seasonStanding)
                && (t.fansRequired == 0 || ps.GetFans() >= t.fansRequired)
                && (t.careerEarnings == 0 || ps.GetLifetimeEarnings() >= t.careerEarnings)
                && place >= 0 && (t.didWin != WinMessageRequirement.DID_WIN || place == 0)
                && (t.didWin != WinMessageRequirement.DID_NOT_WIN || place > 0)
                && (!t.gotTop5 || place < 5) && (!t.gotTop10 || place < 10) && (!t.gotTop20 || place < 20)
                && (t.numberOfWins == 0 || cp.GetCurrentSeasonProgressPlayerViewModel().GetTotalSeasonWins() >= t.numberOfWins)
                && (t.lifetimeWins == -1 || GSProxy.gameState.GetCareerCompany().CalcTotalWins() >= t.lifetimeWins)
                && (t.numberOfRaces == 0 || cp.GetCurrentSeasonProgressPlayerViewModel().GetRacesRaced() >= t.numberOfRaces)
                && (t.winsInARow == 0 || cp.GetCurrentSeasonProgressPlayerViewModel().GetWinStreak() >= t.winsInARow)
                && (t.closeWinFactor == -1 || (place == 0 && is_close(ps.GetRecentPosDownRaceTimeDelta(), t.closeWinFactor)))
                && (t.closeLossFactor == -1 || (place > 0 && is_close(ps.GetRecentPosUpRaceTimeDelta(), t.closeLossFactor)))
                && (t.incidentCount == 0 || incident_count_matches(cp.GetRecentIncidentCount(), t))
                && (t.incidentSeverity == PhysType.AIIncidentType.None || cp.HadRecentIncidentofSeverity(t.incidentSeverity))
                && (!t.recentRival || cp.GetRecentRivalsList().Count > 0) && (!t.recentFriend || cp.GetRecentFriendsList().Count > 0)
                && (t.rivalLevel == 0 && t.rivalCount == 0 || cp.GetRivalCountByAngerLevel(t.rivalLevel, league) >= Math.Max(t.rivalCount, 1))
                && (t.friendLevel == -1 && t.friendCount == -1
                    || cp.GetFriendCountByFriendLevel(Math.Max(t.friendLevel, 0), league) >= Math.Max(t.friendCount, 1))
                && (!t.gainedMomentum || ps.JustGainedMomentum())
                && (!t.isInChase || cp.GetCurrentSeasonProgressPlayerViewModel().IsInChase())
                && (t.teamId == null || (team != null && team.id == t.teamId))
                && (t.teamRanking == -1 || (team != null && team.ranking == t.teamRanking));
        }

        /// <summary>
        /// The cheap checks run first, and the career lookup runs only for messages that pass them
        /// all.
        /// </summary>
        private bool is_offered(ITweetInfo t, ConditionalMessageType type, LeagueId league)
        {
            if (t.messageType != type)
            {
                return false;
            }
            // A repeatable message stays on offer after it has been viewed.
            if (m_viewed.Contains(t.id) && !t.isRepeatable)
            {
                return false;
            }
            // A negative prerequisiteId means the message has no prerequisite.
            if (t.prerequisiteId >= 0 && !m_viewed.Contains(t.prerequisiteId))
            {
                return false;
            }
            // A null or Invalid league means the message fits any league.
            if (t.league != null && t.league != LeagueId.Invalid && t.league != league)
            {
                return false;
            }
            if (t.postRace && m_last_event == null)
            {
                return false;
            }
            return sets_no_other_condition(t) || meets_career_conditions(t, league);
        }

        private ITweetInfo pick(ConditionalMessageType type)
        {
            // With no message list loaded, nothing is offered.
            TweetList tweets = GSProxy.gameState.GetGameDataProvider().tweetList;
            if (tweets == null)
            {
                return null;
            }

            // The current league is read once and used for every entry in the scan.
            LeagueId league = LeagueManager.GetCurrentLeagueId();
            ITweetInfo best = null;
            for (int i = 0; i < tweets.Count; i++)
            {
                ITweetInfo t = tweets[i];
                // The strict > means the earliest entry in the list wins a priority tie. When
                // nothing passes, best stays null.
                if (is_offered(t, type, league) && (best == null || t.priority > best.priority))
                {
                    best = t;
                }
            }
            return best;
        }

        private static string message_of(ITweetInfo t)
        {
            // A variant is chosen at random on each call, so the same message can show different
            // text each time.
            return t.GetMessage(t.GetRandomMessageIndex());
        }

        private List<global::TweetDisplayInfo> get_tweet_displays(ConditionalMessageType type)
        {
            // The list holds one entry, or is empty when no message is offered.
            List<global::TweetDisplayInfo> l = new List<global::TweetDisplayInfo>();
            ITweetInfo t = pick(type);
            if (t != null)
            {
                l.Add(new global::TweetDisplayInfo(t.id, t.personaId, message_of(t), t.videoName, t.league));
            }
            return l;
        }

        List<global::TweetDisplayInfo> ITweetManager.GetTweets()
        {
            // Tweets and mentor messages share one path and differ only in the kind asked for.
            return get_tweet_displays(ConditionalMessageType.TWEET);
        }

        List<global::TweetDisplayInfo> ITweetManager.GetMentorMessages()
        {
            return get_tweet_displays(ConditionalMessageType.MENTOR);
        }

        List<global::CareerNewsDisplayInfo> ITweetManager.GetCareerNews()
        {
            List<global::CareerNewsDisplayInfo> l = new List<global::CareerNewsDisplayInfo>();
            ITweetInfo t = pick(ConditionalMessageType.NEWS);
            if (t != null)
            {
                // News entries also carry the last event id, which is null when no race has just
                // been run.
                l.Add(new global::CareerNewsDisplayInfo(t.id, t.newsMessageStyle, t.league, t.personaId, m_last_event, null, message_of(t), ""));
            }
            return l;
        }

        List<global::AgentDisplayInfo> ITweetManager.GetAgentMessages()
        {
            List<global::AgentDisplayInfo> l = new List<global::AgentDisplayInfo>();
            ITweetInfo t = pick(ConditionalMessageType.AGENT);
            if (t != null)
            {
                l.Add(new global::AgentDisplayInfo(t.id, t.agentPersona, message_of(t)));
            }
            return l;
        }

        void ITweetManager.NotifyTweetViewed(global::TweetDisplayInfo tweet)
        {
            // Marks the id as viewed. A non-repeatable message stops being offered, and messages
            // that name it as their prerequisite become eligible.
            m_viewed.Add(tweet.tweetId);
        }

        void ITweetManager.NotifyAgentViewed(global::AgentDisplayInfo agent_message)
        {
            m_viewed.Add(agent_message.tweetId);
        }

        void ITweetManager.NotifyNewsViewed(global::CareerNewsDisplayInfo news_message)
        {
            m_viewed.Add(news_message.tweetId);
        }
    }
}
