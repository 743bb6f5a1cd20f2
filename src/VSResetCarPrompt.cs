/*
 * Shows a prompt naming the help button's tag and fades its canvas group out over the last 0.3
 * seconds before green.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSResetCarPrompt : MonoBehaviour
{
    [SerializeField] CanvasGroup m_canvas_group = null;

    TextMeshProUGUI m_prompt_text;
    float m_alpha;

    void Start()
    {
        m_prompt_text = GetComponent<TextMeshProUGUI>();
        m_alpha = 1.0f;

        if (m_prompt_text != null)
        {
            m_prompt_text.text = string.Format("Press {0} to reset your car on the track", MachStyleSupplier.GetButtonTag(DORNEMEX.Input.GameDigitalControlType.HELP));
        }
    }

    void Update()
    {
        float time_to_green_s = DORNEMEXGameMaster.GetGlobal().GetApproxTimeToGreen();
        float fade_out_length_s = 0.3f;
        // Alpha stays full until 0.3 s remain, then falls linearly: 0.15 s left gives 0.5, and at
        // or past zero the prompt is invisible.
        if (time_to_green_s > fade_out_length_s)
        {
            m_alpha = 1.0f;
        }
        else if (time_to_green_s > 0.0f)
        {
            m_alpha = Mathf.InverseLerp(0.0f, fade_out_length_s, time_to_green_s);
        }
        else // time_to_green <= 0.0f
        {
            m_alpha = 0.0f;
        }

        // Alpha is written only when it changes; without a canvas group the text stays fully
        // shown.
        if (m_canvas_group != null && !Mathf.Approximately(m_canvas_group.alpha, m_alpha))
        {
            m_canvas_group.alpha = m_alpha;
        }
    }
}
