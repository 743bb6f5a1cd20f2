/*
 * Lazily builds a MaterialManager over every Renderer under this GameObject on the first
 * SetTexture or SetMaterial call and forwards swaps to it. On destroy, it releases the material
 * copies the manager made.
 */
using UnityEngine;

namespace DORNEMEX.Utility
{
    // swaps textures and materials on the renderers under this object
    public class TextureSwapper : MonoBehaviour
    {
        private MaterialManager<Renderer> m_matman;

        public void SetTexture(string mat_name, Texture t)
        {
            if (m_matman == null)
                m_matman = new MaterialManager<Renderer>(gameObject);
            // A null property name makes the manager set each matching material's main texture.
            m_matman.SwapTexture(mat_name, t, null);
        }

        public void SetMaterial(string mat_name, Material m)
        {
            if (m_matman == null)
                m_matman = new MaterialManager<Renderer>(gameObject);
            m_matman.SwapMaterial(mat_name, m);
        }

        // release any materials we created
        private void OnDestroy()
        {
            if (m_matman != null)
                m_matman.DestroyMaterials();
        }
    }
}
