// Stand-in for the engine's ReflectionProbe: keeps its box and intensity; there is nothing to
// capture, so a render it is asked for is finished at once.
namespace UnityEngine
{
    public sealed class ReflectionProbe : Behaviour
    {
        int m_lastRender;

        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public float intensity { get; set; } = 1f;

        public int RenderProbe()
        {
            return ++m_lastRender;
        }

        public bool IsFinishedRendering(int renderId)
        {
            return renderId <= m_lastRender;
        }
    }
}
