/*
 * UI movie player: play or kill playback as coroutines, stop at once, expose the material and the
 * playing state.
 */
using UnityEngine;
using System.Collections;

namespace DORNEMEX
{
    public interface IUIMoviePlayer
    {
        IEnumerator PlayMovie(string name, MoviePlayer.PlaybackFlags flags);
        IEnumerator KillPlayback();
        void TerminatePlaybackImmediately();
        Material GetMovieMaterial();
        bool IsPlaying();
    }
}
