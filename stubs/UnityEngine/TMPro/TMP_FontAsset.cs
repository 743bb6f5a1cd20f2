// Stand-in for TextMesh Pro's font asset: a named asset; no glyphs are loaded.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
