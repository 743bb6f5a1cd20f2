/*
 * Persistent singleton that shows a now-playing widget with song title and artist. Start
 * subscribes to SongStartedEvent and also runs the handler once for the current song. The handler
 * gives up unless notifications are allowed, then restarts the display coroutine. That coroutine
 * waits for any jingle and m_wait_time, shows the widget for m_display_time if music still plays,
 * then hides it. On PC, Update resizes the background while music plays.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using System.Collections;
using TMPro;
using UnityEngine;

public class MusicPlayerNotification : MonoPersistentSingleton<MusicPlayerNotification>
{
	[SerializeField]
	float m_display_time = 3;
	[SerializeField]
	float m_wait_time = 3.5f;

    [SerializeField]
    GameObject m_frontend_ui;
    [SerializeField]
    GameObject m_widget;
    [SerializeField]
    TextMeshProUGUI m_track_name;
    [SerializeField]
    TextMeshProUGUI m_artist_name;
    Animator m_anim;

    float m_prev_screen_x = 0;
    float m_prev_screen_y = 0;

    protected void Start()
    {
        m_anim = m_widget.GetComponentInChildren<Animator>();
        DORNEMEXAudio.musicPlayer.SongStartedEvent += cb_song_started_event;
        cb_song_started_event();
    }

    protected void Update()
    {
        if(DORNEMEX.PlatformProxy.platformFeatures.GetPlatformType().isPC && 
            DORNEMEXAudio.musicPlayer.IsPlaying())
            set_rect_size();
    }

    static bool enable_music_notifications()
    {
        return false;
    }

    /// <summary>
    /// Because enable_music_notifications returns false, this returns false and the later checks do
    /// not run. Past that gate, it would need music volume above zero, no LAN kiosk client or
    /// observer role, spectator UI not hidden, and no game master present.
    /// </summary>
    static bool allow_music_notifications()
    {
		if (!enable_music_notifications())
			return false;

		bool is_lan_kiosk_client_or_observer = DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskClient() ||
													DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().IsLANKioskLobbyObserver();

		bool is_music_volume_on = DORNEMEX.GameState.GSProxy.playerState.GetSettingsData().musicVolume > 0;

		bool at_track = are_we_at_track();


		bool result = !is_lan_kiosk_client_or_observer &&
						!DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().ShouldHideSpectatorUI() &&
						is_music_volume_on &&
						!at_track;

        return result;
    }

    static bool are_we_at_track()
    {
        if(DORNEMEXGameMaster.TryGlobal() != null)
            return true;

        return false;
    }
	void cb_song_started_event()
	{
        if (!allow_music_notifications()) return;
        if (!gameObject.activeInHierarchy) return;

        // Stopping running coroutines first lets a new song replace a pending notification instead
        // of overlapping it.
        StopAllCoroutines();

		var music_info = DORNEMEXAudio.musicPlayer.GetCurrentMusicInfo();

		m_track_name.text = music_info.song_title;
		m_artist_name.text = music_info.artist;

		StartCoroutine(do_animation());
	}
	IEnumerator do_animation()
	{
        while(DORNEMEXAudio.jinglePlayer.IsPlaying())
            yield return null;

		yield return new WaitForSeconds(m_wait_time);

		// check to see if we are still playing
		if (DORNEMEXAudio.musicPlayer.IsPlaying() == false)
			yield break;

		m_anim.Play("TransitionOn", 0);
		 
		yield return new WaitForSeconds(m_display_time);
		m_anim.Play("TransitionOff", 0);

	}

    /// <summary>
    /// Uses 1920x1080 while the frontend UI is active, and this object's own size otherwise. It
    /// writes to the first child's size only when that target changes.
    /// </summary>
    void set_rect_size()
    {
        var rt = GetComponent<RectTransform>();
        var rt_background = transform.GetChild(0).GetComponent<RectTransform>();

        float gi_w = 1920.0f;
        float gi_h = 1080.0f;
        if(!m_frontend_ui.activeInHierarchy)
        {
            gi_w = rt.sizeDelta.x;
            gi_h = rt.sizeDelta.y;
        }

        if(!Mathf.Approximately(gi_w, m_prev_screen_x) || !Mathf.Approximately(gi_h, m_prev_screen_y))
        {
            m_prev_screen_x = gi_w;
            m_prev_screen_y = gi_h;
            rt_background.sizeDelta = new Vector2(m_prev_screen_x, m_prev_screen_y);
        }
    }
}
