// Stand-in for TextMesh Pro's text components: they hold the text, colour, font and alignment the
// game sets and give them back; nothing is drawn. The preferred size is measured plainly from the
// text, the font size and the rectangle's width, as no glyph metrics are loaded.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Average glyph advance and line height, as fractions of the font size.
        private const float GLYPH_WIDTH = 0.5f;
        private const float LINE_HEIGHT = 1.2f;

        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }

        public TMP_FontAsset font { get; set; }

        public Material fontSharedMaterial { get; set; }

        public virtual float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_text.Split('\n'))
                    longest = Mathf.Max(longest, line.Length);
                return longest * fontSize * GLYPH_WIDTH;
            }
        }

        public float preferredHeight
        {
            get
            {
                if (m_text.Length == 0)
                    return 0f;
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int lines = 0;
                foreach (string line in m_text.Split('\n'))
                {
                    float line_width = line.Length * fontSize * GLYPH_WIDTH;
                    lines += width > 0f ? Mathf.Max(1, Mathf.CeilToInt(line_width / width)) : 1;
                }
                return lines * fontSize * LINE_HEIGHT;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
