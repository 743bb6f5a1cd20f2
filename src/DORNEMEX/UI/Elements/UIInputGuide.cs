using DORNEMEX.Input;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.UI.Elements
{
    /// <summary>
    /// Finds a button prompt's sprite by the button's name (a CONTROLLER_BUTTONS name). An unknown
    /// name gives no sprite.
    /// </summary>
    public class UIInputGuide : Singleton<UIInputGuide>
    {
        public Sprite GetSprite(string button_name)
        {
            CONTROLLER_BUTTONS button;
            if (!System.Enum.TryParse(button_name, out button))
            {
                return null;
            }
            Sprite[] sprites = DORNEMEXButtonPromptImageLibrary.GetButtonPromptImages();
            int idx = (int)button;
            return (sprites != null && idx >= 0 && idx < sprites.Length) ? sprites[idx] : null;
        }
    }
}
