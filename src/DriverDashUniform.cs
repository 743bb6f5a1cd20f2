/*
 * Applies a cockpit texture through a sibling TextureSwapper, choosing the glove material by a
 * name substring. A null texture is ignored.
 */
using DORNEMEX.Utility;
using UnityEngine;

public class DriverDashUniform : MonoBehaviour
{
    [SerializeField]
    private Material m_default_gloves;
    [SerializeField]
    private Material m_eanrhardt_gloves;

    public void SetUniform(Texture t)
    {
        if (t == null)
            return;
        TextureSwapper ts = GetComponent<TextureSwapper>();
        ts.SetTexture("DriverCockpit_D", t);
        Material mat = t.name.Contains("SIGNATURE_DRIVER") ? m_eanrhardt_gloves : m_default_gloves;
        ts.SetMaterial("DriverGlove_D", mat);
    }
}
