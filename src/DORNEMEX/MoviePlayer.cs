using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using DORNEMEX.Input;
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using DORNEMEX.UI.Attach;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;

namespace DORNEMEX
{
    /// <summary>
    /// Plays movies into render textures, or fullscreen through the additive
    /// "UnityPlatformMoviePlayer" scene. e_on_scene_load fires after that scene loads and
    /// e_on_pre_unload fires before it unloads.
    /// </summary>
    public class MoviePlayer : Singleton<MoviePlayer>
    {
        [Flags]
        public enum PlaybackFlags
        {
            NONE = 0,
            LOOPING = 0x1,
            ALLOW_SKIP = 0x2,
        }

        public event Action e_on_scene_load;
        public event Action e_on_pre_unload;
        /// <summary>
        /// This is true only between those two events of a movie started through
        /// PlayFullscreenInGameMovie.
        /// </summary>
        private bool m_ingame_scene_is_loaded = false;

        // this is available at both menu and race scenario time...
        private static class MovieAudioSourceFactory
        {
            private static string make_file_name(string movie_name)
            {
                // "Career/CareerMode_Intro" maps to "<common streaming
                // assets>/Movies/Career/CareerMode_Intro.ogg.binary". Slashes inside the movie
                // name are swapped too where backslashes are needed.
                string movie_file = StringUtil.CombineAllPaths(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common), "Movies", movie_name + ".ogg.binary");
                if (Util.ThisPlatformDoesNotLikeForwardSlashesInPathsForFileLib())
                {
                    movie_file = movie_file.Replace('/', '\\');
                }
                return movie_file;
            }

            public static IMovieAudioSource GetMovieAudioSource(string movie_name)
            {
                // definitely, kind of hacky.  this works fine (at least in the editor) for the race,
                // but not for the front-end, where the fmod ogg file goes to on the PS4 (since we need
                // decompressed PCM in wave format on the PS4 for all front-end audio clips).
                string ogg_file = make_file_name(movie_name);
                // With no audio file, this returns null and the movie plays without external
                // audio.
                if (File.Exists(ogg_file))
                {
                    return new FMODMovieAudioSource(ogg_file);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// One playback of one movie. It owns the platform renderer and the audio source, and
        /// Dispose releases both. The renderer is made in the constructor.
        /// </summary>
        private class MovieInstance : IMovieInstance, IDisposable
        {
            public MovieInstance(string name, RenderTexture target, PlaybackFlags flags)
            {
                m_flags = flags;
                m_name = name;
                m_rt = target;
                create();
            }

            private PlaybackFlags m_flags;
            private string m_name;
            private RenderTexture m_rt;
            // IPlatMovieRenderer strikes me as way overdesigned...there can only be one movie at a time through the entire app...
            // previous movie must be destroyed before a new one is created.  Perhaps I don't have the entire picture, though...
            private IPlatMovieRenderer m_mr;
            private IMovieAudioSource m_aud;

            private static bool has_flag(PlaybackFlags flags, PlaybackFlags f)
            {
                // This is true only when every bit of f is set, so it is always true for NONE.
                return (flags & f) == f;
            }

            private static PlatMoviePlaybackFlags get_plat_flags(PlaybackFlags f)
            {
                // Only LOOPING reaches the platform. ALLOW_SKIP is handled in the play loop.
                return has_flag(f, PlaybackFlags.LOOPING) ? PlatMoviePlaybackFlags.LOOP : PlatMoviePlaybackFlags.NONE;
            }

            private static IMovieAudioSource get_audio_source(string name, PlaybackFlags flags)
            {
                // The flags are not used here, so audio is chosen by movie name alone.
                return MovieAudioSourceFactory.GetMovieAudioSource(name);
            }

            private static bool player_requested_stop()
            {
                IPlayerControls p1 = InputSys.Global().GetPlayerControls(0);
                // With a primary device bound, only player one's skip control counts, even when UI
                // input is disabled. Without one, the south button on any device skips.
                if (p1.HasPrimaryDevice())
                {
                    return p1.ButtonHitIgnoringUIEnabled(GameDigitalControlType.UI_SKIP_ANIMATION);
                }
                else
                {
                    return InputSys.Global().FindDevicePressingButton(ControllerDigitalControlType.SOUTH) != null;
                }
            }

            private void create()
            {
                m_aud = get_audio_source(m_name, m_flags);
                PlatMoviePlaybackFlags plfl = get_plat_flags(m_flags);
                // HAS_EXTERNAL_AUDIO is set only when an audio file was found, telling the
                // renderer that sound comes from outside it.
                if (m_aud != null)
                {
                    plfl |= PlatMoviePlaybackFlags.HAS_EXTERNAL_AUDIO;
                }
                m_mr = PlatformProxy.platformFeatures.GetMoviePlayer().CreateMovieRenderer(m_name, m_rt, plfl);
            }

            private IEnumerator play(Action on_play_cb)
            {
                yield return m_mr.InitiatePlayback();
                // The callback runs once playback has been initiated and before audio starts. The
                // fullscreen path uses it to switch on the movie camera.
                if (on_play_cb != null)
                {
                    on_play_cb();
                }
                double time_offset = 0;
                if (m_aud != null)
                {
                    // if m_aud is non-null and we make it all the way through playback, we will implicitly have time synchronization
                    // between the audio and video at the cost of dropped frames.  We may or may not want to keep this; it definitely
                    // fixes the FATED DAYS video sync issue.
                    // Something about the movie player may demand playing the audio first on some platforms...PS4, for example...
                    m_mr.Pause();
                    m_aud.Play();
                    while (!m_aud.IsPlaying())
                    {
                        yield return null;
                    }
                    m_mr.Unpause();
                    time_offset = m_aud.GetTime();
                }
                // The loop ends when the renderer stops or is set to null. A stop caused by audio
                // end or by a skip is seen on the next frame.
                while (m_mr != null && m_mr.IsPlaying())
                {
                    if (m_aud != null)
                    {
                        if (!m_aud.IsPlaying())
                        {
                            // use audio as a master timer attached to system time.  Nothing else here is guaranteed.
                            stop();
                        }
                        else
                        {
                            // With audio at 12.5 s and an offset of 0.3 s, the video is synced to
                            // 12.2 s.
                            double time = m_aud.GetTime() - time_offset;
                            // likewise, only the movie codec can support frame accuracy.
                            m_mr.SyncTime(time);
                        }
                    }
                    // The skip check runs only with ALLOW_SKIP. A looping movie without it runs
                    // until stopped from outside.
                    if (has_flag(m_flags, PlaybackFlags.ALLOW_SKIP))
                    {
                        // allow skipping...
                        if (player_requested_stop())
                        {
                            stop();
                        }
                    }
                    yield return null;
                }
            }

            private void stop()
            {
                m_mr.Stop();
                if (m_aud != null)
                {
                    m_aud.Stop();
                }
            }

            private void pause()
            {
                m_mr.Pause();
                if (m_aud != null)
                {
                    m_aud.Pause();
                }
            }

            void IMovieInstance.Create()
            {
                create();
            }

            IEnumerator IMovieInstance.Play()
            {
                return play(null);
            }

            IEnumerator IMovieInstance.Play(Action on_play_cb)
            {
                return play(on_play_cb);
            }

            void IMovieInstance.Stop()
            {
                stop();
            }

            void IMovieInstance.Pause()
            {
                pause();
            }

            bool IMovieInstance.IsPlaying()
            {
                return m_mr.IsPlaying();
            }

            Texture IMovieInstance.GetInternalTexture()
            {
                // Outside playback this hands back a black texture rather than a stale frame or
                // null.
                return (m_mr != null && m_mr.IsPlaying()) ? m_mr.GetInternalTexture() : Texture2D.blackTexture;
            }

            /// <summary>
            /// This stops playback, then destroys the renderer through the platform player if the
            /// proxy and player still exist, then disposes the audio. m_mr is cleared either way,
            /// which also ends a running play loop.
            /// </summary>
            public void Dispose()
            {
                stop();
                if (m_mr != null)
                {
                    if (PlatformProxy.isInstantiated)
                    {
                        IPlatformFeatures pf = PlatformProxy.platformFeatures;
                        if (pf != null)
                        {
                            IPlatMoviePlayer mp = pf.GetMoviePlayer();
                            if (mp != null)
                            {
                                mp.DestroyMovieRenderer(m_mr);
                            }
                        }
                    }
                    m_mr = null;
                }
                if (m_aud != null)
                {
                    m_aud.Dispose();
                    m_aud = null;
                }
            }
        }

        private static Camera find_race_camera()
        {
            return BaseMonoSingleton<RaceCameras.RaceCameraPackage, RaceCameras.RaceCameraPackage>.Instance.GetCamera(0);
        }

        /// <summary>
        /// Setup and teardown mirror each other: music fades over 2 s, the scene loads, vsync is
        /// notified and the load event fires. If the camera or render texture is missing, only
        /// playback is skipped, so music, events, vsync and unload still run.
        /// </summary>
        private IEnumerator play_fullscreen_movie_common(string name, PlaybackFlags flags)
        {
            if (DORNEMEXAudio.musicPlayer != null)
            {
                DORNEMEXAudio.musicPlayer.Stop(2.0f);
            }
            yield return SceneManager.LoadSceneAsync("UnityPlatformMoviePlayer", LoadSceneMode.Additive);
            PlatformProxy.platformFeatures.GetVsyncPolicy().NotifyEnterFullscreenMovie();
            if (e_on_scene_load != null)
            {
                e_on_scene_load();
            }
            GameObject mc_go = GameObject.Find("MovieCamera");
            Camera cam = null;
            if (mc_go != null)
            {
                cam = mc_go.GetComponent<Camera>();
            }

            GameObject rt_go = GameObject.Find("MovieRenderTextureProvider");
            RenderTexture rt = null;
            if (rt_go != null)
            {
                MovieRenderTextureProvider rtp = rt_go.GetComponent<MovieRenderTextureProvider>();
                if (rtp != null)
                {
                    // from a UI perspective, this does not seem to help the problem we are addressing (blit the last frame of one movie on
                    // any change of movie -- takes place even if no clear happens at all...)
                    rt = rtp.GetRenderTexture();
                    // The target is cleared to black before the new movie draws into it.
                    Graphics.Blit(Texture2D.blackTexture, rt);
                }
            }

            bool can_play = true;
            if (rt == null)
            {
                can_play = false;
            }
            if (cam == null)
            {
                can_play = false;
            }

            if (can_play)
            {
                bool ui_movie_was_playing = false;
                UIMovieController uimc = null;
                if (UI_Attach.isInstantiated)
                {
                    uimc = UI_Attach.Instance.GetVideoCanvasObject();
                    if (uimc != null)
                    {
                        // if a UI Movie is currently playing, stop it and then reinstate it.
                        ui_movie_was_playing = uimc.IsPlaying();
                        // The UI movie is stopped before fullscreen playback and restarted
                        // afterwards if it had been playing.
                        yield return uimc.StopMovie();
                    }
                }

                UICar_UIGarageCoordinator grg_coordinator = null;
                UICarCameraMode old_ui_car_mode = UICarCameraMode.NONE;
                if (UICar.isInstantiated)
                {
                    grg_coordinator = UICar.GetGarageScriptCoordinator();
                    // The garage camera mode is saved so it can be restored after the movie.
                    old_ui_car_mode = grg_coordinator.GetMode();
                    // if we're in the middle of a transition from one mode to the next, trying to set a mode will result in infinite looping...
                    // or at least it's supposed to.
                    yield return grg_coordinator.SetMode(UICarCameraMode.NONE);
                }
                // Disposing here frees the renderer and audio before the garage mode and UI movie
                // are restored.
                using (IMovieInstance m = CreateRenderTextureMovie(name, rt, flags))
                {
                    // The movie camera is enabled only from the play callback, after playback has
                    // been initiated.
                    yield return m.Play(() => cam.enabled = true);
                }
                if (grg_coordinator != null)
                {
                    yield return grg_coordinator.SetMode(old_ui_car_mode);
                }
                if (ui_movie_was_playing && uimc != null)
                {
                    uimc.PlayMovie();
                    // wait for the movie to actually play
                    while (!uimc.IsPlaying())
                    {
                        yield return null;
                    }
                    // have to give the renderer one more frame to redraw with normal camera settings
                    yield return null;
                }
                // The camera goes off only after any restarted UI movie has had a frame to draw.
                cam.enabled = false;
            }
            if (DORNEMEXAudio.musicPlayer != null)
            {
                DORNEMEXAudio.musicPlayer.Play(2.0f);
            }
            if (e_on_pre_unload != null)
            {
                e_on_pre_unload();
            }
            PlatformProxy.platformFeatures.GetVsyncPolicy().NotifyLeaveFullscreenMovie();
            yield return SceneManager.UnloadSceneAsync("UnityPlatformMoviePlayer");
        }

        public static IMovieInstance CreateRenderTextureMovie(string name, RenderTexture target, PlaybackFlags flags)
        {
            return new MovieInstance(name, target, flags);
        }

        public static IMovieInstance CreateFullscreenMovie(string name, PlaybackFlags flags)
        {
            // A null target is passed, leaving the output to the platform renderer.
            return new MovieInstance(name, null, flags);
        }

        public IEnumerator PlayFullscreenMovie(string name, PlaybackFlags flags)
        {
            yield return play_fullscreen_movie_common(name, flags);
        }

        public IEnumerator PlayFullscreenInGameMovie(string name, PlaybackFlags flags, Action f_on_unload = null)
        {
            // the race camera must be turned off to avoid both the race camera and the movie camera rendering simultaneously;
            // we'll attach our own event handlers relating to the race camera down there

            if (f_on_unload != null)
                e_on_pre_unload += f_on_unload;

            // The race camera is captured before the movie scene loads. It is disabled on load and
            // re-enabled just before unload, and both handlers are removed once playback returns.
            Camera phys_cam = find_race_camera();
            Action on_load = () => { phys_cam.gameObject.SetActive(false); m_ingame_scene_is_loaded = true; };
            Action on_pre_unload = () => { phys_cam.gameObject.SetActive(true); m_ingame_scene_is_loaded = false; };
            e_on_scene_load += on_load;
            e_on_pre_unload += on_pre_unload;

            yield return play_fullscreen_movie_common(name, flags);

            e_on_pre_unload -= on_pre_unload;
            e_on_scene_load -= on_load;

            if (f_on_unload != null)
                e_on_pre_unload -= f_on_unload;
        }

        public bool IsInGameMovieLoaded()
        {
            return m_ingame_scene_is_loaded;
        }
    }
}
