// Stand-in for the engine's CommandBuffer: a named list of draw commands for a camera; there is no
// device to run them, so what is recorded draws nothing.
namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        readonly BuiltinRenderTextureType m_type;
        readonly Texture m_texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_type = type;
            m_texture = null;
        }

        public RenderTargetIdentifier(Texture tex)
        {
            m_type = 0;
            m_texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);
    }

    public class CommandBuffer
    {
        public string name { get; set; }

        /// <summary>
        /// No command is kept, since every method here has an empty body, whereas Unity queues each
        /// call until the buffer runs.
        /// </summary>
        public void Clear()
        {
        }

        public void Release()
        {
        }

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null)
        {
        }

        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties = null)
        {
        }

        public void SetRenderTarget(RenderTargetIdentifier rt)
        {
        }

        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth)
        {
        }

        public void SetGlobalTexture(string name, RenderTargetIdentifier value)
        {
        }

        public void GenerateMips(RenderTexture rt)
        {
        }
    }
}
