/*
 * Extends the pitting option controller with three looks: highlighted, selected and deselected.
 * Each one sets the title and field colours from MachStyleSupplier, turns the optional background
 * image on or off, and shows or hides the left arrow's parent object. The deselected colour also
 * depends on whether the option is selectable.
 */
using TMPro;
using UnityEngine;
using DORNEMEX.UI.Garage;
using UnityEngine.UI;

public abstract class AGarageOptionController<T> : APittingOptionController<T>, IGarageOptionController
{
    /// <summary>
    /// Defaults to true; when false, deselected text uses the disabled colour instead of the
    /// deselected one.
    /// </summary>
    protected bool m_selectable = true;
    [SerializeField]
    protected Sprite m_highlighted;

    public abstract float GetValue();

    Color get_deselect_color() {
        if (!m_selectable) {
            return MachStyleSupplier.garageOptionDisabled;
        }
        return MachStyleSupplier.garageOptionDeselected;
    }

    public bool IsSelectable() { return m_selectable; }

    public void SetHighlighted()
    {
        m_option_field.color = MachStyleSupplier.garageOptionHighlighted;
        m_option_title.color = MachStyleSupplier.garageOptionHighlighted;
        if (m_background != null)
        {
            m_background.enabled = false;
        }

        // Acts on the left arrow's parent rather than on the arrow itself, so the arrow's own
        // active state is left as it was.
        if(m_leftArrow != null)
        {
            m_leftArrow.transform.parent.gameObject.SetActive(false);
        }
    }

    public void SetSelected()
    {
        m_option_field.color = MachStyleSupplier.garageOptionSelected;
        m_option_title.color = MachStyleSupplier.garageOptionSelected;
        if (m_background != null)
        {
            m_background.enabled = true;
        }

        if(m_leftArrow != null)
        {
            m_leftArrow.transform.parent.gameObject.SetActive(true);
        }
    }

    public void SetDeselected()
    {
        m_option_field.color = get_deselect_color();
        m_option_title.color = get_deselect_color();
        if (m_background != null)
        {
            m_background.enabled = false;
        }

        if(m_leftArrow != null)
        {
            m_leftArrow.transform.parent.gameObject.SetActive(false);
        }
    }
}
