/*
 * Shows a titled stat as a fill bar out of 10, with any amount above 10 moved into a "+N" bonus
 * badge. The caller sets colours and the value text separately.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace DORNEMEX.UI.Elements.MachElements
{
public class StatPairWithBar : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_title;
    [SerializeField] private Image m_bonus_display;
    [SerializeField] private TextMeshProUGUI m_bonus_value;
    [SerializeField] private TextMeshProUGUI m_total_value;
    [SerializeField] private FillBar m_fill_bar;

    private const int MAX_AMOUNT = 10;

    public void SetData(string title, int total_value)
    {
        m_title.text = title;

        m_bonus_display.gameObject.SetActive(total_value > MAX_AMOUNT);
        int multiple = 0;
        // Whole chunks of 10 are stripped off while the value is above 10. So 25 gives +20 and a
        // bar at 5/10, and exactly 20 gives +10 and a full bar.
        while (total_value > MAX_AMOUNT)
        {
            total_value -= MAX_AMOUNT;
            multiple += 1;
        }
        // The bonus text is written even when the badge is hidden, reading "+0" then.
        m_bonus_value.text = "+" + (multiple * MAX_AMOUNT);

        m_fill_bar.SetFillBar(total_value, MAX_AMOUNT, false);
    }

    public void SetColors(Color main, Color fill_background, Color bonus_text)
    {
        m_fill_bar.SetFillColor(main);
        m_fill_bar.SetBackColor(fill_background);
        m_total_value.color = main;
        m_bonus_display.color = main;
        m_bonus_value.color = bonus_text;
    }
    
    public void UpdateValueText(string value_text)
    {
        m_total_value.text = value_text;
    }
}
}
