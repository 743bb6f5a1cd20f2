// Stand-in for the engine's SkinnedMeshRenderer: a Renderer that keeps what is set on it; nothing is drawn.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
