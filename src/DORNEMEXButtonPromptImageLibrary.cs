/*
 * Scene singleton holding two sprite sets for button prompts. It hands out the PS4 set when the
 * platform is PS4 and the other set on every other platform. Outside play mode it returns null.
 */
using DORNEMEX.Types;
using UnityEngine;

public class DORNEMEXButtonPromptImageLibrary : MonoSingleton<DORNEMEXButtonPromptImageLibrary> {
    [SerializeField] Sprite[] m_xbone_image_lib;
    [SerializeField] Sprite[] m_ps4_image_lib;

    private void check_button_arrays()
    {
    }

    public static Sprite[] GetButtonPromptImages()
    {
        if (Application.isPlaying)
        {
            if (DORNEMEX.PlatformProxy.platformFeatures.GetPlatformType().platform == DORNEMEX.PlatformType.Platform.PS4)
            {
                return Instance.m_ps4_image_lib;
            }
            else
                return Instance.m_xbone_image_lib;
        }
        else return null;

       
    }

    void Start()
    {
        check_button_arrays();
    }
}
