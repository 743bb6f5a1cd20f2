/*
 * Shows pending career messages as coroutines, using the tweet manager from the career progress in
 * game state. DisplayMessages_CRT darkens the screen while mentor messages or tweets are pending,
 * plays the mentor messages' videos, marks tweets viewed, then clears the tweet event. The
 * single-message entry points show only the first mentor message or the first career news item.
 * Every message is reported to the tweet manager as viewed before anything is shown for it.
 */
using System.Collections.Generic;
using System.Collections;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.Screens.Career_NewsHeadlines;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI;
using System.IO;
using DORNEMEX.GameState;


public static class TweetUIScreenRunner
{

    static bool are_tweets_enabled()
    {
        return false;
    }


    static ICareerProgress get_career_progress()
    {
        return GSProxy.gameState.GetCareerProgress();
    }

    static ITweetManager get_tweet_manager()
    {
        return get_career_progress().GetTweetManager();
    }


    static IEnumerator show_news_messages(List<CareerNewsDisplayInfo> news_messages)
    {
        var tm = get_tweet_manager();

        for (int i = 0; i < news_messages.Count; ++i)
        {
            tm.NotifyNewsViewed(news_messages[i]);

            var news_desc = new Career_NewsHeadlinesHandler(news_messages[i]);
            // MemCardSystem.Save() is called anew for every headline shown.
            yield return MachUIWindowManager.DoScreen(news_desc, DORNEMEX.Utility.MemCard.MemCardSystem.Save());
        }

        // Clearing empties only the list passed in; a GetRange copy leaves the tweet manager's own
        // list untouched.
        news_messages.Clear();
    }

    static IEnumerator show_mentor_messages(List<TweetDisplayInfo> mentor_messages)
    {
        var tm = get_tweet_manager();

        for (int i = 0; i < mentor_messages.Count; ++i)
        {
            TweetDisplayInfo tweet = mentor_messages[i];
            tm.NotifyTweetViewed(tweet);

            // A message with no video name, or whose movie is not found under Social/, is still
            // marked viewed but shows nothing.
            if (!string.IsNullOrEmpty(tweet.videoName))
            {
                string videoPath = Path.Combine("Social/", tweet.videoName);
                if (MovieLibrary.MovieExists(videoPath))
                {
                    // HACK - set dev mode outside release builds to allow skip in movie
                    bool movieIsDevMode = !Policy.IsReleaseBuild();
                    yield return BaseSingleton<MoviePlayer>.Instance.PlayFullscreenMovie(videoPath, movieIsDevMode ? MoviePlayer.PlaybackFlags.ALLOW_SKIP : 0);
                }
            }
        }

        mentor_messages.Clear();
    }

    static IEnumerator show_tweets(List<TweetDisplayInfo> tweet_messages)
    {
        var tm = get_tweet_manager();

        for (int i = 0; i < tweet_messages.Count; ++i)
        {
            tm.NotifyTweetViewed(tweet_messages[i]);
        }

        // With tweets disabled nothing is displayed: the loop above still marks every tweet
        // viewed, and the coroutine waits one frame.
        if (!are_tweets_enabled())
        {
            yield return null;
        }
    }

    public static IEnumerator DisplayMessages_CRT()
    {
        List<TweetDisplayInfo> mentor_messages = new List<TweetDisplayInfo>();
        List<TweetDisplayInfo> tweet_messages = new List<TweetDisplayInfo>();

        var tm = get_tweet_manager();

        mentor_messages = tm.GetMentorMessages();
        tweet_messages = tm.GetTweets();

        bool have_mentor_messages = mentor_messages.Count > 0;
        bool have_tweet_messages = tweet_messages.Count > 0;

        bool should_show_messages = have_tweet_messages || have_mentor_messages;

        IUIAttachPoint attach_point = UI_Attach.Instance;

        var screen_darkener = attach_point.GetScreenDarkenerAttachPoint().GetComponent<DORNEMEX.UI.Elements.ScreenDarkener>();

        // Push and pop use the same Messages key under the same condition, so the darkener is
        // popped only when it was pushed.
        if (should_show_messages)
        {
            screen_darkener.PushDarkener("Messages");
        }


        if (have_mentor_messages)
        {
            yield return show_mentor_messages(mentor_messages);
        }

        if (tweet_messages.Count > 0)
        {
            yield return show_tweets(tweet_messages);
        }

        // This runs whether or not any messages were shown.
        TweetHelper.ClearEvent();


        if (should_show_messages)
        {
            screen_darkener.PopDarkener("Messages");
        }
    }


    public static IEnumerator DisplayMentorMessage_CRT()
    {
        List<TweetDisplayInfo> mentor_messages = new List<TweetDisplayInfo>();

        var tm = get_tweet_manager();
        mentor_messages = tm.GetMentorMessages();

        if (mentor_messages.Count > 0)
        {
            // GetRange makes a one-item copy, so only the first mentor message is shown per call.
            mentor_messages = mentor_messages.GetRange(0, 1);

            yield return show_mentor_messages(mentor_messages);
        }
    }


    public static IEnumerator DisplayCareerNewsMessages_CRT()
    {
        List<CareerNewsDisplayInfo> news_messages = new List<CareerNewsDisplayInfo>();

        var career_progress = get_career_progress();
        var tm = get_tweet_manager();

        news_messages = tm.GetCareerNews();

        if (news_messages.Count > 0)
        {
            news_messages = news_messages.GetRange(0, 1);
            yield return show_news_messages(news_messages);
        }
    }
}
