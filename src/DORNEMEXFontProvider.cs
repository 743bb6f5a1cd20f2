/*
 * Persistent singleton that exposes TextMeshPro font assets and a palette of UI colors through
 * read-only properties. Nothing is computed: every value comes from serialized data set on the
 * component, so an unassigned font reads as null and an unassigned color as the default all-zero
 * Color.
 */
using DORNEMEX.Types;
using TMPro;
using UnityEngine;

public class DORNEMEXFontProvider : MonoPersistentSingleton<DORNEMEXFontProvider>
{
	#region TMPro Font Assets
	[SerializeField]
    TMP_FontAsset m_tmpro_regular;
    public TMP_FontAsset tmpro_regularFont { get { return m_tmpro_regular; } }

    [SerializeField]
    TMP_FontAsset m_tmpro_bold;
    public TMP_FontAsset tmpro_boldFont { get { return m_tmpro_bold; } }
    #endregion
    #region Colors
    [SerializeField]
    Color regular_white;
    public Color regularWhiteColor { get { return regular_white; } }

    [SerializeField]
    Color light_grey;
    public Color lightGreyColor { get { return light_grey; } }

    [SerializeField]
    Color regular_grey;
    public Color GreyColor { get { return regular_grey; } }

    [SerializeField]
    Color dark_grey;
    public Color darkGreyColor { get { return dark_grey; } }

    [SerializeField]
    Color regular_black;
    public Color regularBlackColor { get { return regular_black; } }
    #endregion
}
