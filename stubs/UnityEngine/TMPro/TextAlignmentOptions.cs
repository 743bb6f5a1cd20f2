// Stand-in for TextMesh Pro's text alignment values.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514
    }
}
