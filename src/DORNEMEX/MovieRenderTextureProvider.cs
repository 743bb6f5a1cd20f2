using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Sits on the "MovieRenderTextureProvider" object of the full-screen movie scene and hands out
    /// the render texture that the movie draws into.
    /// </summary>
    public class MovieRenderTextureProvider : MonoBehaviour
    {
        [SerializeField] RenderTexture m_render_texture = null;

        public RenderTexture GetRenderTexture() { return m_render_texture; }
    }
}
