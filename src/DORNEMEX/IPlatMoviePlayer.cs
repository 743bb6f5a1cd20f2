/*
 * Defines movie playback flags and a renderer contract. The flags combine bitwise, so LOOP |
 * HAS_EXTERNAL_AUDIO is 0x03. The renderer starts playback as a coroutine, can pause, stop and
 * sync to a time, and exposes its texture.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DORNEMEX
{
    [Flags]
    public enum PlatMoviePlaybackFlags
    {
        NONE = 0x00,
        LOOP = 0x01,
        HAS_EXTERNAL_AUDIO = 0x02,
    }

    public interface IPlatMovieRenderer
    {
        IEnumerator InitiatePlayback();
        void Stop();
        void Pause();
        void Unpause();
        bool IsPlaying();

        // Move the playback buffer to 'time'.
        void SyncTime(double time);

        Texture GetInternalTexture();
    }
}
