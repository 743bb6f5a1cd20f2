// Stand-in for the engine's AudioMixer: mixes nothing; it keeps the float parameters set on it.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_parameters.TryGetValue(name, out value);
        }
    }
}
