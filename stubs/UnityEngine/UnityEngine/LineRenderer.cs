// Stand-in for the engine's LineRenderer: keeps the points, widths and colours set; nothing is drawn.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPositions(Vector3[] positions)
        {
            m_positions = (Vector3[])positions.Clone();
        }
    }
}
