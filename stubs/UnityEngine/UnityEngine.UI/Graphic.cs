// Stand-in for the engine's Graphic and MaskableGraphic: the base of the UI graphics; they hold the
// colour and material the game sets and give it back; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_color = Color.white;

        public virtual Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public virtual Material material { get; set; }

        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetLayoutDirty()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
