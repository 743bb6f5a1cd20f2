// Stand-in for the engine's Animator: moves nothing. It keeps the parameters, speed and controller
// the game sets; a state the game plays becomes the current state, at once and without a transition.
// The parameters and states of a controller come from its asset, and there are none here.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public int nameHash { get; internal set; }
        public AnimatorControllerParameterType type { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_shortNameHash;

        public int shortNameHash => m_shortNameHash;

        // A state has no motion here, so it always stands at its end.
        public float normalizedTime => 1f;

        public bool IsName(string name) => Animator.StringToHash(name) == m_shortNameHash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_triggers = new HashSet<int>();
        readonly Dictionary<int, int> m_stateByLayer = new Dictionary<int, int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        public float playbackTime { get; set; }

        public int layerCount => runtimeAnimatorController != null ? 1 : 0;

        public AnimatorControllerParameter[] parameters => new AnimatorControllerParameter[0];

        public int parameterCount => parameters.Length;

        // A stable hash of a state or parameter name: CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetFloat(int id, float value) => m_floats[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_bools[id] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_triggers.Add(id);
        public void ResetTrigger(int id) => m_triggers.Remove(id);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_stateByLayer[layer < 0 ? 0 : layer] = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (m_stateByLayer.TryGetValue(layerIndex, out int hash))
                info.m_shortNameHash = hash;
            return info;
        }

        // The states are in the controller's asset, and none is loaded.
        public bool HasState(int layerIndex, int stateID) => false;

        // States change at once here, so no layer is ever between two states.
        public bool IsInTransition(int layerIndex) => false;

        public void Update(float deltaTime)
        {
        }

        public void Rebind()
        {
            m_floats.Clear();
            m_bools.Clear();
            m_triggers.Clear();
            m_stateByLayer.Clear();
        }

        public void StopPlayback()
        {
        }
    }
}
