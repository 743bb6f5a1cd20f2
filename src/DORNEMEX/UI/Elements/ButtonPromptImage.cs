/*
 * Picks the sprite for one controller button from the shared prompt image library, using the
 * button enum's numeric value as the array index. Awake reapplies the sprite for the serialized
 * button.
 */
namespace DORNEMEX.UI.Elements
{
    using UnityEngine;

    using Utility;

    using DORNEMEX.Input;
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.AudioSystem;

    using UnityEngine.UI;

    using TMPro;

    public class ButtonPromptImage : MonoBehaviour
    {

        [SerializeField] private CONTROLLER_BUTTONS m_button;

        public void SetImageNum( int imageNum )
        {
            m_button = (CONTROLLER_BUTTONS) imageNum;
            Image image = GetComponent<Image>();
            Sprite[] buttonPromptImages = DORNEMEXButtonPromptImageLibrary.GetButtonPromptImages();
            // Skips the change when the library gives no array or the sprite is already shown.
            // Otherwise it marks the layout dirty so parents re-measure the new sprite.
            if(buttonPromptImages != null && image.sprite != buttonPromptImages[imageNum])
            {
                image.sprite = buttonPromptImages[imageNum];
                image.SetLayoutDirty();
            }
        }

        void Awake()
        {
            Image comp = GetComponent<Image>();
            var sprites = DORNEMEXButtonPromptImageLibrary.GetButtonPromptImages();
            comp.sprite = sprites[(int)m_button];
        }

    }
}
