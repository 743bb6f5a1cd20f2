// Stand-in for the engine's Material: a shader and the property values and keywords the game sets
// on it; an unset property reads as its type's default, as a shader without that property gives.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        const int DefaultRenderQueue = 2000;

        static readonly int s_colorId = Shader.PropertyToID("_Color");
        static readonly int s_mainTexId = Shader.PropertyToID("_MainTex");

        readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        readonly Dictionary<int, Vector2> m_offsets = new Dictionary<int, Vector2>();
        readonly Dictionary<int, Vector2> m_scales = new Dictionary<int, Vector2>();
        readonly HashSet<string> m_keywords = new HashSet<string>();
        readonly Shader m_shader;
        int m_renderQueue = -1;

        public Material(Shader shader)
        {
            if (shader == null)
                throw new System.ArgumentNullException(nameof(shader));
            m_shader = shader;
            name = shader.name;
        }

        public Material(Material source)
        {
            m_shader = source.m_shader;
            name = source.name;
            foreach (var kv in source.m_values)
                m_values[kv.Key] = kv.Value;
            foreach (var kv in source.m_offsets)
                m_offsets[kv.Key] = kv.Value;
            foreach (var kv in source.m_scales)
                m_scales[kv.Key] = kv.Value;
            m_keywords.UnionWith(source.m_keywords);
            m_renderQueue = source.m_renderQueue;
        }

        public Shader shader => m_shader;

        public int renderQueue
        {
            // Unity's getter gives the shader's own queue while none is set on the material; this
            // stub gives 2000 whatever the shader is.
            get { return m_renderQueue < 0 ? DefaultRenderQueue : m_renderQueue; }
            set { m_renderQueue = value; }
        }

        public Color color
        {
            get { return GetColor(s_colorId); }
            set { SetColor(s_colorId, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(s_mainTexId); }
            set { SetTexture(s_mainTexId, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset(s_mainTexId); }
            set { m_offsets[s_mainTexId] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale(s_mainTexId); }
            set { m_scales[s_mainTexId] = value; }
        }

        T Get<T>(int nameID)
        {
            return m_values.TryGetValue(nameID, out object v) && v is T t ? t : default(T);
        }

        public void SetFloat(int nameID, float value) => m_values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => Get<float>(nameID);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetColor(int nameID, Color value) => m_values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => m_values.TryGetValue(nameID, out object v) && v is Vector4 vec ? (Color)vec : Get<Color>(nameID);
        public Vector4 GetVector(int nameID) => m_values.TryGetValue(nameID, out object v) && v is Color c ? (Vector4)c : Get<Vector4>(nameID);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public void SetTexture(int nameID, Texture value) => m_values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public void SetFloatArray(int nameID, float[] values) => m_values[nameID] = (float[])values.Clone();
        public void SetFloatArray(string name, float[] values) => SetFloatArray(Shader.PropertyToID(name), values);

        /// <summary>
        /// True only once a value for the name has been set on this material or copied from its
        /// source; Unity asks the shader instead, so a property the shader declares reads false
        /// here until it is set.
        /// </summary>
        public bool HasProperty(string name) => m_values.ContainsKey(Shader.PropertyToID(name));

        public Vector2 GetTextureOffset(int nameID) => m_offsets.TryGetValue(nameID, out Vector2 v) ? v : new Vector2(0f, 0f);
        public Vector2 GetTextureScale(int nameID) => m_scales.TryGetValue(nameID, out Vector2 v) ? v : new Vector2(1f, 1f);

        public void EnableKeyword(string keyword) => m_keywords.Add(keyword);
    }
}
