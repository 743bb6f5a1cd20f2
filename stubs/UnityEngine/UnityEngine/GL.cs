// Stand-in for the engine's GL: keeps the culling switch; with no device, projection matrices
// need no conversion and come back as given.
namespace UnityEngine
{
    public static class GL
    {
        public static bool invertCulling { get; set; }

        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture)
        {
            return proj;
        }
    }
}
