// Stand-in for the engine's Graphics: there is no device, so draw and blit requests draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
        {
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0,
                                    MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On,
                                    bool receiveShadows = true, Transform probeAnchor = null, bool useLightProbes = true)
        {
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count,
                                             MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On,
                                             bool receiveShadows = true, int layer = 0, Camera camera = null)
        {
        }

        /// <summary>
        /// Unity copies source into dest here; in this stub dest keeps whatever it already held.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }
}
