// Stand-in for the engine's SpriteRenderer: a Renderer that keeps what is set on it; nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
    }
}
