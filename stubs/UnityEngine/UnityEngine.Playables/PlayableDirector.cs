// Stand-in for the engine's PlayableDirector: animates and binds nothing itself. It keeps the asset
// and the bindings the game gives it, and its time runs with the game's time while it plays and
// holds at the end of the asset, so code waiting for a cut scene to finish goes on.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        readonly Dictionary<Object, Object> m_bindings = new Dictionary<Object, Object>();
        bool m_playing;
        double m_time;
        double m_startedAt;

        public PlayableAsset playableAsset { get; set; }

        public double time
        {
            get
            {
                if (!m_playing)
                    return m_time;
                double elapsed = Time.time - m_startedAt;
                double end = playableAsset != null ? playableAsset.duration : 0.0;
                return elapsed < end ? elapsed : end;
            }
            set
            {
                m_time = value;
                m_startedAt = Time.time - value;
            }
        }

        public void Play()
        {
            if (m_playing)
                return;
            m_startedAt = Time.time - m_time;
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
            m_time = 0.0;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null)
                m_bindings[key] = value;
        }

        public Object GetGenericBinding(Object key)
        {
            return key != null && m_bindings.TryGetValue(key, out Object value) ? value : null;
        }
    }
}
