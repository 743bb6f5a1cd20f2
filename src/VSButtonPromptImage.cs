/*
 * In game-project run mode, sets the sibling Image's sprite once at Awake from the prompt library,
 * indexed by the serialized button's enum value.
 */
using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.Input;
using UnityEngine;
using UnityEngine.UI;

public class VSButtonPromptImage : MonoBehaviour
{
    [SerializeField] private CONTROLLER_BUTTONS m_button;

    void Awake()
    {
        // Only hook these up during GameProject Mode.
        if (AppManager.AppRunModeIsGameProject())
        {
            Image img = GetComponent<Image>();
            img.sprite = DORNEMEXButtonPromptImageLibrary.GetButtonPromptImages() [(int)m_button];
        }
    }
}
