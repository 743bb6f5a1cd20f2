using System;
using System.Collections.Generic;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Picks the career messages (tweets, mentor and agent messages, news) to show from the game's
    /// message list, and remembers which the player has seen (saved). A message is offered when:
    /// it is of the asked kind; it was not seen yet, or may repeat; its prerequisite was seen; its
    /// league, if any, is the current one; and, if it is post-race only, a race has just been run.
    /// Messages that set any further career condition (standings, wins, fans, rivals and so on)
    /// are not offered, since those conditions are not checked here. Of the messages left, the one
    /// of highest priority is offered.
    /// </summary>
    public class TweetManager : ITweetManager
    {
        [Serializable]
        private class TweetManagerSaveable
        {
            public List<int> viewed = new List<int>();
        }

        private HashSet<int> m_viewed = new HashSet<int>();
        private EventId m_last_event;

        public void SetLastEvent(EventId event_id)
        {
            m_last_event = event_id;
        }

        public object GetSaveData()
        {
            TweetManagerSaveable save = new TweetManagerSaveable();
            save.viewed.AddRange(m_viewed);
            save.viewed.Sort();
            return save;
        }

        public bool NotifyLoad(object data)
        {
            TweetManagerSaveable save = data as TweetManagerSaveable;
            if (save == null)
            {
                return false;
            }
            m_viewed = new HashSet<int>(save.viewed);
            return true;
        }

        private static bool sets_no_other_condition(ITweetInfo t)
        {
            return !t.racingInLeague && t.seasonCount == 0 && !t.isSeasonFinished && !t.isPostSeason
                && t.seasonStanding == 0 && t.maxSeasonStanding == -1 && t.fansRequired == 0 && t.careerEarnings == 0
                && t.didWin == WinMessageRequirement.DOESNT_MATTER && !t.gotTop5 && !t.gotTop10 && !t.gotTop20
                && t.numberOfWins == 0 && t.lifetimeWins == -1 && t.numberOfRaces == 0 && t.winsInARow == 0
                && t.incidentCount == 0 && !t.recentRival && !t.recentFriend && t.rivalLevel == 0 && t.rivalCount == 0
                && t.friendLevel == -1 && t.friendCount == -1 && t.badFinishFactor == -1 && t.goodFinishFactor == -1
                && t.slumpFactor == -1 && t.streakFactor == -1 && t.closeWinFactor == -1 && t.closeLossFactor == -1
                && !t.gainedMomentum && !t.isInChase && !t.joinedNewTeam && t.teamId == null && t.teamRanking == -1;
        }

        private bool is_offered(ITweetInfo t, ConditionalMessageType type, LeagueId league)
        {
            if (t.messageType != type)
            {
                return false;
            }
            if (m_viewed.Contains(t.id) && !t.isRepeatable)
            {
                return false;
            }
            if (t.prerequisiteId >= 0 && !m_viewed.Contains(t.prerequisiteId))
            {
                return false;
            }
            if (t.league != null && t.league != LeagueId.Invalid && t.league != league)
            {
                return false;
            }
            if (t.postRace && m_last_event == null)
            {
                return false;
            }
            return sets_no_other_condition(t);
        }

        private ITweetInfo pick(ConditionalMessageType type)
        {
            TweetList tweets = GSProxy.gameState.GetGameDataProvider().tweetList;
            if (tweets == null)
            {
                return null;
            }

            LeagueId league = LeagueManager.GetCurrentLeagueId();
            ITweetInfo best = null;
            for (int i = 0; i < tweets.Count; i++)
            {
                ITweetInfo t = tweets[i];
                if (is_offered(t, type, league) && (best == null || t.priority > best.priority))
                {
                    best = t;
                }
            }
            return best;
        }

        private static string message_of(ITweetInfo t)
        {
            return t.GetMessage(t.GetRandomMessageIndex());
        }

        private List<global::TweetDisplayInfo> get_tweet_displays(ConditionalMessageType type)
        {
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
