/*
 * Abstract base for a labelled option row that holds a current value of type T. Subclasses supply
 * the default value and the Left/Right stepping, while this class handles styling. Selected rows
 * use the bold font and regular black colour from DORNEMEXFontProvider, and deselected rows use
 * the regular font and light grey. The same switch is applied to any extra text elements listed in
 * m_other_text. GetValue returns whatever value the subclass last stored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

public abstract class APittingOptionController<T> : MonoBehaviour, IPittingOptionController
{
    [SerializeField]
    protected TextMeshProUGUI m_option_title;
    [SerializeField]
    protected TextMeshProUGUI m_option_field;
    [SerializeField]
    protected Image m_background;
    [SerializeField]
    protected Animator m_animator;
    [SerializeField]
    protected TextMeshProUGUI[] m_other_text;
    [SerializeField]
    protected string m_title;
    [SerializeField]
    protected GameObject m_leftArrow;
    [SerializeField]
    protected GameObject m_rightArrow;

    protected T m_current_value;

    public abstract void SetDefaultValue();
    public abstract void Left();
    public abstract void Right();

    /// <summary>
    /// Skips a null array and null entries, so the extra-text list may be left empty or partly
    /// unassigned in the inspector.
    /// </summary>
    void set_other_text_selected(bool selected)
    {
        if (m_other_text != null)
        {
            for (int i = 0; i < m_other_text.Length; ++i)
            {
                var txt = m_other_text[i];
                if (txt != null)
                {
                    if (selected)
                    {
                        txt.font = DORNEMEXFontProvider.Instance.tmpro_boldFont;
                        txt.color = DORNEMEXFontProvider.Instance.regularBlackColor;
                    }
                    else
                    {
                        txt.font = DORNEMEXFontProvider.Instance.tmpro_regularFont;
                        txt.color = DORNEMEXFontProvider.Instance.lightGreyColor;
                    }
                }
            }
        }
    }

  public void SetSelected()
  {
    m_option_field.font = DORNEMEXFontProvider.Instance.tmpro_boldFont;
    m_option_title.font = DORNEMEXFontProvider.Instance.tmpro_boldFont;
    m_option_field.color = DORNEMEXFontProvider.Instance.regularBlackColor;
    m_option_title.color = DORNEMEXFontProvider.Instance.regularBlackColor;

    set_other_text_selected(true);
  }

  public void SetDeselected()
  {
    m_option_field.font = DORNEMEXFontProvider.Instance.tmpro_regularFont;
    m_option_title.font = DORNEMEXFontProvider.Instance.tmpro_regularFont;
    m_option_field.color = DORNEMEXFontProvider.Instance.lightGreyColor;
    m_option_title.color = DORNEMEXFontProvider.Instance.lightGreyColor;

    set_other_text_selected(false);
  }

    /// <summary>
    /// Stores the title even when no title text is assigned, so BasicPittingOptionController's
    /// SetDefaultValue can still display it later.
    /// </summary>
    public void SetTitle(string t)
    {
        m_title = t;
        if (m_option_title != null)
        {
            m_option_title.text = m_title;
        }
    }

    public T GetValue()
    {
        return m_current_value;
    }
}
