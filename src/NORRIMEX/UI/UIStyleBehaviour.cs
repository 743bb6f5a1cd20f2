using DORNEMEX;
using UnityEngine;

namespace NORRIMEX.UI
{
    /// <summary>
    /// Base of the components that colour UI from the style palette. The palette is held only
    /// between GetStylePalette and DestroyStylePalette.
    /// </summary>
    public class UIStyleBehaviour : MonoBehaviour
    {
        protected MachStyleSupplierInstance m_style_palette;

        protected void GetStylePalette()
        {
            m_style_palette = MachStyleSupplier.uiStylePalette;
        }

        protected void DestroyStylePalette()
        {
            m_style_palette = null;
        }
    }
}
