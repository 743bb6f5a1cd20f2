// Stand-in for the engine's CanvasScaler: holds the scale settings the game sets; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        private float m_scaleFactor = 1f;

        public ScaleMode uiScaleMode { get; set; }

        public ScreenMatchMode screenMatchMode { get; set; }

        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        /// <summary>
        /// Applied to the Canvas in every uiScaleMode here, whereas Unity uses it only in
        /// ConstantPixelSize mode and otherwise derives the scale itself.
        /// </summary>
        public float scaleFactor
        {
            get { return m_scaleFactor; }
            set
            {
                m_scaleFactor = Mathf.Max(0.01f, value);
                Canvas canvas = GetComponent<Canvas>();
                if (canvas != null)
                    canvas.scaleFactor = m_scaleFactor;
            }
        }
    }
}
