/*
 * Renderer whose playback coroutine ends on its first step, whose stop, pause, unpause and
 * time-sync calls do nothing, and which never reports playing.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using Object = UnityEngine.Object;

namespace DORNEMEX.Platform.Null {
    public class NullMovieRenderer : IPlatMovieRenderer {
        IEnumerator IPlatMovieRenderer.InitiatePlayback() {
            yield break;
        }

        void IPlatMovieRenderer.Stop() {
        }

        void IPlatMovieRenderer.Pause() {
        }

        void IPlatMovieRenderer.Unpause() {
        }

        bool IPlatMovieRenderer.IsPlaying() {
            return false;
        }

        void IPlatMovieRenderer.SyncTime(double time) {
        }

        /// <summary>
        /// Has no texture, so callers get null here.
        /// </summary>
        Texture IPlatMovieRenderer.GetInternalTexture() {
            return null;
        }
    }
}
