// Stand-in for the engine's AnimationCurve: keys evaluated with smooth (flat-tangent) segments
// between them, held at the end values outside the keys.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Internal here and without tangents, unlike Unity's public Keyframe; with the keyed
    /// constructor below private as well, only Constant can give a curve keys.
    /// </summary>
    [Serializable]
    internal struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_keys;

        public AnimationCurve()
        {
            m_keys = new Keyframe[0];
        }

        AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }

        public float Evaluate(float time)
        {
            if (m_keys == null || m_keys.Length == 0)
                return 0f;
            if (time <= m_keys[0].time)
                return m_keys[0].value;
            Keyframe last = m_keys[m_keys.Length - 1];
            if (time >= last.time)
                return last.value;
            int i = 0;
            while (m_keys[i + 1].time < time)
                i++;
            Keyframe a = m_keys[i], b = m_keys[i + 1];
            float dt = b.time - a.time;
            return dt <= 0f ? b.value : Mathf.SmoothStep(a.value, b.value, (time - a.time) / dt);
        }
    }
}
