/*
 * Supplies lists of tweets, mentor messages, career news and agent messages, and takes viewed
 * notices. Mentor messages share the TweetDisplayInfo type and have no notify method of their own.
 */
using System.Collections.Generic;

namespace DORNEMEX
{
    public interface ITweetManager
    {
        List<global::TweetDisplayInfo> GetTweets();
        List<global::TweetDisplayInfo> GetMentorMessages();
        List<global::CareerNewsDisplayInfo> GetCareerNews();
        List<global::AgentDisplayInfo> GetAgentMessages();

        void NotifyTweetViewed(global::TweetDisplayInfo tweet);
        void NotifyAgentViewed(global::AgentDisplayInfo agent_message);
        void NotifyNewsViewed(global::CareerNewsDisplayInfo news_message);
    }
}
