/*
 * Draws a progress value as a resizing bar, a ring, or a static variant that colours an arrow
 * image instead of the fill, with an optional text label. SetFillBar stores count and total and
 * either snaps the display to the new ratio or starts a 0.3 s eased animation. Update then
 * advances that animation each frame and redraws through set_fill_bar with a 0-to-1 value. The
 * current, future and animated amounts and m_time are the state shared between the two paths.
 * SetSelected and the colour setters only recolour the images.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class FillBar : MonoBehaviour
    {
        /// <summary>
        /// Chooses how the fill is drawn: BAR and STATIC resize the fill image's width, and RING
        /// sets its fillAmount. STATIC also sends fill colour to the arrow image instead of the
        /// fill image.
        /// </summary>
        private enum FillType
        {
            BAR,
            RING,
            STATIC,
        }

        // editor
        [SerializeField] FillType m_type;
        [SerializeField] RectTransform m_fillbar_rect;
        [SerializeField] Image m_back;
        [SerializeField] Image m_fill;
        [SerializeField] Image m_static_arrow;
        [SerializeField] TextMeshProUGUI m_text;

        // privates
        private float m_count;
        private float m_total;
        /// <summary>
        /// Value last drawn by Update, on a 0 to 1 scale. An animated SetFillBar starts from it, so
        /// a bar changed mid-animation continues from where it is instead of jumping.
        /// </summary>
        private float m_animated_amt;
        private float m_time;
        private float m_current_fill_amt;
        private float m_future_fill_amt;
        private const float ANIMATION_TIME = .3f;

        // interface
        public float GetFillBarCount()
        {
            return m_count;
        }

        public float GetFillBarTotal()
        {
            return m_total;
        }

        /// <summary>
        /// Returns a fraction, not a percentage: a count of 3 and a total of 4 give 0.75. A total
        /// of 0 gives infinity or NaN under float division.
        /// </summary>
        public float GetFillBarPercent()
        {
            return m_count / (float)m_total;
        }


        public void SetSelected(bool selected, bool disabled = false)
        {
            // Disabled colours take priority whatever the selected flag is.
            if( !disabled )
            {
                SetBackColor(selected ? MachStyleSupplier.fillbarBackColorSelected : MachStyleSupplier.fillbarBackColor);
                SetFillColor(selected ? MachStyleSupplier.fillbarFillColorSelected : MachStyleSupplier.fillbarFillColor);
            }
            else
            {
                SetBackColor(MachStyleSupplier.fillbarBackColorDisabled);
                SetFillColor(MachStyleSupplier.fillbarFillColorDisabled);
            }
        }

        public void SetFillColor(Color color)
        {
            switch( m_type )
            {
                case FillType.STATIC:
                    m_static_arrow.color = color;
                    break;
                default:
                    m_fill.color = color;
                    break;
            }
        }

        public void SetBackColor(Color color)
        {
            m_back.color = color;
        }

        public void SetTextColor(Color color)
        {
            if( m_text != null )
            {
                m_text.color = color;
            }
        }

        public void SetText(string str)
        {
            if( m_text != null )
            {
                m_text.text = str;
            }
        }

        public void SetFillBar(int count, int total, bool animate = false)
        {
            SetFillBar((float)count, (float)total, animate);
        }

        public void SetFillBar(float count, float total, bool animate = false)
        {
            float new_fill_amt = count / total;

            m_count = count;
            m_total = total;

            // Only a changed ratio restarts or snaps the fill. Repeating the same values leaves a
            // running animation alone, but count and total are still stored above.
            if( m_future_fill_amt != new_fill_amt )
            {
                m_future_fill_amt = new_fill_amt;
                if( animate )
                {
                    m_current_fill_amt = m_animated_amt;
                    m_time = 0;
                }
                else
                {
                    m_current_fill_amt = new_fill_amt;
                    m_animated_amt = new_fill_amt;
                    m_time = ANIMATION_TIME;

                    set_fill_bar(count, total);
                }
            }
        }

        // private, helper methods
        private void set_fill_bar(float count, float total)
        {
            switch(m_type)
            {
                case FillType.BAR:
                case FillType.STATIC:
                {
                    RectTransform rect = m_fill.gameObject.GetComponent<RectTransform>();
                    // Width is the ratio times the full bar width, with a floor of 4 units so an
                    // empty bar still shows a sliver. At a width of 200, 3 of 4 gives 150 and 0
                    // gives 4.
                    float new_width = Mathf.Max(m_fillbar_rect.rect.width * (float)(count / total), 4);
                    rect.sizeDelta = new Vector2(new_width, rect.sizeDelta.y);
                    // Shows the stored m_count, not the count argument, so during an animation the
                    // label already reads the final value while the width is still moving.
                    SetText(m_count.ToString());
                    break;
                }
                case FillType.RING:
                    m_fill.fillAmount = count / (float)total;
                    // Percentage rounded to a whole number, followed by a smaller percent sign; a
                    // ratio of 0.756 shows as 76.
                    SetText((100 * count / (float)total).ToString("N0") + "<size=70%>%</size>");
                    break;
            }
        }

        // animation update tick
        private void Update()
        {
            // animating this element
            if( m_time < ANIMATION_TIME )
            {
                // Fields start at zero, so a new bar animates from 0 to 0 for its first 0.3 s
                // unless a non-animated SetFillBar ends the run.
                m_time += Time.deltaTime;

                if( m_time > ANIMATION_TIME )
                    m_time = ANIMATION_TIME;

                // SmoothStep eases in and out, and the time was clamped above so the last frame
                // lands exactly on the target.
                m_animated_amt = Mathf.SmoothStep(m_current_fill_amt, m_future_fill_amt, m_time / ANIMATION_TIME);

                // Passes the ratio with a total of 1, so set_fill_bar uses the eased value
                // directly as the fraction.
                set_fill_bar(m_animated_amt, 1);
            }
        }
    }
}
