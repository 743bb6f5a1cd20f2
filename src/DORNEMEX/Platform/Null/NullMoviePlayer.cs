/*
 * Finds no movies, since DoesMovieExist is always false, yet CreateMovieRenderer still returns a
 * new NullMovieRenderer, and destroying one does nothing.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

namespace DORNEMEX.Platform.Null {
    public class NullMoviePlayer : IPlatMoviePlayer {
        IPlatMovieRenderer IPlatMoviePlayer.CreateMovieRenderer(string movie_name, RenderTexture target, PlatMoviePlaybackFlags flags) {
            return new NullMovieRenderer();
        }

        void IPlatMoviePlayer.DestroyMovieRenderer(IPlatMovieRenderer mr) {
        }

        bool IPlatMoviePlayer.DoesMovieExist(string name) {
            return false;
        }
    }
}
