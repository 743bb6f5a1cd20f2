// Stand-in for the engine's legacy UI Text: holds the text the game sets and gives it back.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;
    }
}
