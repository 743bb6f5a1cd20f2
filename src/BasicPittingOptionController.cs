/*
 * Steps an int index through a serialized list of option strings and shows the chosen string in
 * the field. Left moves toward the end of the list and Right toward the start. Each step needs the
 * animator to be idle, then fires the matching trigger and plays a select sound; pushing past
 * either end plays a bonk instead. Update keeps the arrow objects in line with the index every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;
using Overlay;

public class BasicPittingOptionController : AIntPittingOptionController
{
    [SerializeField]
    private int m_default_selection;
    [SerializeField]
    private string[] m_options;

    public override void SetDefaultValue()
    {
        // An out-of-range default is ignored, leaving the field text, title and current index as
        // they were.
        if (m_default_selection < m_options.Length && m_default_selection >= 0)
        {
            m_option_field.text = m_options[m_default_selection];
            m_option_title.text = m_title;
            m_current_value = m_default_selection;
        }
    }

    /// <summary>
    /// Replaces the list only; the current index and shown text are not updated until the next step
    /// or SetDefaultValue.
    /// </summary>
    public void SetOptions(string[] options)
    {
        m_options = options;
    }

    void Update()
    {
        // With a single option, index 0 is also the last, so this branch wins and the left arrow
        // is hidden.
        if (m_current_value == m_options.Length - 1) //Last option
        {
            if (m_leftArrow.activeSelf)
            {
                m_leftArrow.SetActive(false);
            }
            if (!m_rightArrow.activeSelf)
            {
                m_rightArrow.SetActive(true);
            }
        }
        else if (m_current_value == 0) //First option
        {
            if (m_rightArrow.activeSelf)
            {
                m_rightArrow.SetActive(false);
            }
            if (!m_leftArrow.activeSelf)
            {
                m_leftArrow.SetActive(true);
            }
        }
        else //center option
        {
            if (!m_leftArrow.activeSelf)
            {
                m_leftArrow.SetActive(true);
            }
            if (!m_rightArrow.activeSelf)
            {
                m_rightArrow.SetActive(true);
            }
        }
    }

    public override void Left()
    {
        if (m_current_value < m_options.Length - 1)
        {
            // While the animator is not in Idle, the press is dropped with no index change and no
            // sound. With three options, Left moves index 1 to 2, and the next Left bonks.
            if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                m_animator.SetTrigger("left");
                m_current_value += 1;
                m_option_field.text = m_options[m_current_value];
                OverlayHelper.PlaySound(UISound.Select);
            }
        }
        else
        {
            OverlayHelper.PlaySound(UISound.Bonk);
        }
    }

    public override void Right()
    {
        if (m_current_value > 0)
        {
            if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                m_animator.SetTrigger("right");
                m_current_value -= 1;
                m_option_field.text = m_options[m_current_value];
                OverlayHelper.PlaySound(UISound.Select);
            }
        }
        else
        {
            OverlayHelper.PlaySound(UISound.Bonk);
        }
    }
}
