/*
 * Loads a per-track loading-screen sprite from an asset bundle inside a coroutine and packages it
 * with the event and the current league.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.Utility.AssetBundles;
using DORNEMEX.Utility.Coroutines;

public class TrackLoadingScreenProvider : Singleton<TrackLoadingScreenProvider>
{
	private const string BUNDLE_NAME = "loading_screens.rab";

    public static DORNEMEXCoroutine<TrackLoadingScreenResults> LoadRandomLoadingScreenForTrack(IEventInfo e_info)
    {
        // Runs the enumerator on the singleton instance, using the instance's ToString as the
        // coroutine name.
        return DORNEMEXCoroutine<TrackLoadingScreenResults>.Start(Singleton<TrackLoadingScreenProvider>.Instance.ToString(), Singleton<TrackLoadingScreenProvider>.Instance.load_screen(e_info));
    }

    private IEnumerator load_screen(IEventInfo e_info)
    {
        // The bundle must finish loading before any asset is requested from it.
        yield return AssetBundleManager.LoadBundleAsync(BUNDLE_NAME);

        // Asset names follow the pattern Loading_<resourceId>, so a track whose resourceId is
        // "abc" looks up "Loading_abc".
        string lscreen = "Loading_" + e_info.track.resourceId;

        var request = AssetBundleManager.GetAssetFromBundleAsync<Sprite>(BUNDLE_NAME, lscreen);
        yield return request;

        var screen = request.asset as Sprite;
        // When the per-track sprite is missing, Loading_Missing is loaded instead. If that is
        // absent too, screen stays null and is still returned.
        if (screen == null)
        {
            request = AssetBundleManager.GetAssetFromBundleAsync<Sprite>(BUNDLE_NAME, "Loading_Missing");
            yield return request;

            screen = request.asset as Sprite;
        }

        AssetBundleManager.UnloadBundle(BUNDLE_NAME);

        // The league is read when loading completes, not when the load was started.
        yield return new TrackLoadingScreenResults(screen, e_info, InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo());
    }
}

public class TrackLoadingScreenResults : ITrackLoadingScreenResults
{
    private Sprite m_screenshot;
    private IEventInfo m_event;
    private ILeagueInfo m_league;

    public TrackLoadingScreenResults(Sprite screen, IEventInfo e, ILeagueInfo l)
    {
        m_screenshot = screen;
        m_event = e;
        m_league = l;
    }

    public Sprite screenshot { get { return m_screenshot; } }
    public IEventInfo cur_event { get { return m_event; } }
    public ILeagueInfo league { get { return m_league; } }
}
