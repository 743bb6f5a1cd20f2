/*
 * Supplies two colors for an item: a display color and a basement color.
 */
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using DORNEMEX.AudioSystem;

namespace DORNEMEX
{
    public interface IMGIColor
    {
        Color GetColorDisplay();
        Color GetColorBasement();
    }
}
