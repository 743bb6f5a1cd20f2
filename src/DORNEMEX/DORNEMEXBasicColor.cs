/*
 * Wraps a single fixed Unity color as an IMGIColor, so the display and basement lookups both
 * return that same color.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{
[Serializable]
public class DORNEMEXBasicColor : IMGIColor
{
    public DORNEMEXBasicColor(Color our_color)
    {
        m_color = our_color;
    }

    // IMGIColor Implementation
    public Color GetColorDisplay() { return m_color; }
    public Color GetColorBasement() { return m_color; }

    private Color m_color;
}
}
