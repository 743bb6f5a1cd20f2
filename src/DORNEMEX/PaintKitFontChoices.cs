/*
 * Inspector data listing the font, shear and pattern texture options for paint-kit text, held on a
 * scene component.
 */
using UnityEngine;
using TMPro;

namespace DORNEMEX
{
[System.Serializable]
public class FontSet
{
    [SerializeField] public string name;
    [SerializeField] public TMP_FontAsset font_asset;
    [SerializeField] public Material font_material;  
}

[System.Serializable]
public class FontShearStyle
{
    /// <summary>
    /// Named horizontal and vertical shift values.
    /// </summary>
    [SerializeField] public string name;
    [SerializeField] public float h_shift;
    [SerializeField] public float v_shift;
}

[System.Serializable]
public class FontPatterns
{
    [SerializeField] public string name;
    [SerializeField] public Texture2D texture;  
}

class PaintKitFontChoices : MonoBehaviour
{
    [Header("Font Sets")]
    [SerializeField] public FontSet[] m_font_sets;

    [Header("Shear Styles")]
    [SerializeField] public FontShearStyle[] m_font_shears;

    [Header("Font Patterns")]
    [SerializeField] public FontPatterns[] m_font_patterns;
}
}
