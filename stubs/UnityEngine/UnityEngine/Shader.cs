// Stand-in for the engine's Shader: every shader name is known and nothing is compiled; property
// names get stable ids, and the global values and keywords the game sets are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();
        static readonly HashSet<string> s_keywords = new HashSet<string>();

        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name, out int id))
                {
                    id = s_ids.Count + 1;
                    s_ids[name] = id;
                }
                return id;
            }
        }

        public static Shader Find(string name)
        {
            if (!s_shaders.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(int nameID, float value) => s_globals[nameID] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => s_globals[nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => SetGlobalTexture(PropertyToID(name), value);
        public static void SetGlobalBuffer(int nameID, ComputeBuffer value) => s_globals[nameID] = value;
        public static void SetGlobalBuffer(string name, ComputeBuffer value) => SetGlobalBuffer(PropertyToID(name), value);

        public static void EnableKeyword(string keyword) => s_keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_keywords.Remove(keyword);
    }
}
