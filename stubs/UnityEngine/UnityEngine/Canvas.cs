// Stand-in for the engine's Canvas, CanvasGroup and CanvasRenderer: they hold what the game sets on
// them and give it back; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        public float scaleFactor { get; set; } = 1f;

        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_alpha = 1f;

        public float alpha
        {
            get { return m_alpha; }
            set { m_alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
    }
}
