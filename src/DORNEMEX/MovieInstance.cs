/*
 * Two disposable movie contracts. One is an audio source that reports its time as a double. The
 * other is a movie instance that is created, played as a coroutine with an optional callback, and
 * exposes its texture.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX
{
    public interface IMovieAudioSource : IDisposable
    {
        void Play();
        void Stop();
        void Pause();
        double GetTime();
        bool IsPlaying();
    }

    public interface IMovieInstance : IDisposable
    {
        void Create();
        IEnumerator Play();
        IEnumerator Play(Action on_play_cb);
        void Stop();
        void Pause();
        bool IsPlaying();
        Texture GetInternalTexture();
    }
}
