// Stand-in for the engine's MeshRenderer: a Renderer that keeps what is set on it; nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
