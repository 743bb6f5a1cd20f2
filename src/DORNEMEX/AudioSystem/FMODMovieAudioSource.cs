/*
 * Wraps one sound instance made for a movie audio file and exposes it through the movie audio
 * interface. The constructor creates the instance, and every call is skipped (or yields 0 or
 * false) once Dispose has destroyed it and cleared the field.
 */
using System;

namespace DORNEMEX.AudioSystem {
    public class FMODMovieAudioSource : IMovieAudioSource, IDisposable {
        private DORNEMEXAudioEvent m_ev;

        public FMODMovieAudioSource(string audio_path) {
            m_ev = new DORNEMEXAudioEvent();
            // The movie event path from the audio system is combined with the given file path to
            // build an ad hoc sound instance.
            m_ev.CreateAdHocSoundInstance(DORNEMEXAudio.GetMovieEventPath(), audio_path, DORNEMEXAudioEvent.CallbackMode.ADHOC_SOUND);
        }

        void IMovieAudioSource.Play() {
            if(m_ev != null) {
                m_ev.Play();
            }
        }

        void IMovieAudioSource.Stop() {
            if(m_ev != null) {
                m_ev.Stop(false);
            }
        }

        void IMovieAudioSource.Pause() {
            if(m_ev != null) {
                m_ev.Pause(true);
            }
        }

        /// <summary>
        /// The time comes from the event's DSP clock, not from wall time.
        /// </summary>
        double IMovieAudioSource.GetTime() {
            if(m_ev != null) {
                return m_ev.GetDSPTime();
            }

            return 0.0;
        }

        bool IMovieAudioSource.IsPlaying() {
            return m_ev != null && m_ev.isReallyPlaying;
        }

        /// <summary>
        /// Nulling the field after destroying the instance makes a second Dispose call do nothing.
        /// </summary>
        public void Dispose() {
            if(m_ev != null) {
                m_ev.DestroyInstance();
                m_ev = null;
            }
        }
    }
}
