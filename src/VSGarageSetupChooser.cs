/*
 * Lets a player choose which setup index GarageSetupManager holds for them. Left and right step
 * only among the preset indices below GetFirstAdjustableSetupIndex. The shoulder buttons cycle
 * through the preset group, that count itself (Custom) and the next index (Recommended),
 * remembering each player's last preset so they can return to it. After every input the bars and
 * name text are refreshed and the setup is pushed to CarDataProvider. Init must run before input,
 * since it allocates and seeds the remembered presets. Awake disables input and hides "Root" when
 * only one setup is available.
 */
using UnityEngine;
using Overlay;
using DORNEMEX;

using TMPro;
using AudioSystem = DORNEMEX.AudioSystem;

public class VSGarageSetupChooser : MonoBehaviour
{
    #region Private members

    enum JOYSTICK_DIR
    {
        NONE,
        RIGHT,
        LEFT,
        LEFT_SHOULDER,
        RIGHT_SHOULDER
    }

    /// <summary>
    /// When false, ButtonPress returns false for every message.
    /// </summary>
    bool m_can_choose;
    VSGarageSetupDisplayBars m_setup_name_display;
    [SerializeField] TextMeshProUGUI m_setup_name_text;

    const int INVALID_SETUP_IDX = -1;
    /// <summary>
    /// Last preset per player index, -1 until Init seeds it; Init allocates two entries, so player
    /// indices 0 and 1 are covered.
    /// </summary>
    int[] m_last_known_setup_preset_idx;

    [SerializeField] VSGarageSetupDisplayBars m_setup_bars;

    #endregion

    int m_player_idx;

    void change_setup(int player_idx, JOYSTICK_DIR joy_dir)
    {
		if (m_setup_name_display == null)
		{
			m_setup_name_display = VSUtil.FindChildComponent<VSGarageSetupDisplayBars>(m_setup_bars.gameObject, "GarageSetup_Bars");
		}

        GarageSetupManager gsm_local = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();

        int curr_idx = gsm_local.GetSelectedSetupIdx(player_idx);
        
        // Indices below this count are presets. With 5, presets are 0 to 4, Custom is 5 and
        // Recommended is 6.
        int num_garages = GarageSetupManager.GetFirstAdjustableSetupIndex();
        
        bool bExtraSetup = curr_idx < num_garages;
        
        bool bSomethingChanged = false;

        // Left and right move only while on a preset and stop at the ends; on Custom or
        // Recommended they change nothing, but the refresh below still runs.
        if (joy_dir == JOYSTICK_DIR.LEFT && bExtraSetup && curr_idx > 0)
        {
            gsm_local.SetSelectedSetupIdx(player_idx, curr_idx - 1);
            bSomethingChanged = true;
        }
        else if (joy_dir == JOYSTICK_DIR.RIGHT && bExtraSetup && curr_idx < num_garages - 1)
        {
            gsm_local.SetSelectedSetupIdx(player_idx, curr_idx + 1);
            bSomethingChanged = true;
        }
        else if (joy_dir == JOYSTICK_DIR.RIGHT_SHOULDER)
        {
            // Right shoulder exists between presets and custom/recommended
            if (curr_idx < num_garages)
            {
                // If we're showing a preset, go to Custom
                m_last_known_setup_preset_idx[player_idx] = curr_idx;
                // Remembering the preset lets a later press return to it. With 5 presets, repeated
                // right shoulder goes 2 → 5 → 6 → 2.
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages);
                bSomethingChanged = true;
            }
            else if (curr_idx == num_garages)
            {
                // If we're at Custom, skip ahead to Recommended
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages + 1);
                bSomethingChanged = true;
            }
            else if (curr_idx == num_garages + 1)
            {
                // If we're at Recommended, go back to saved preset
                gsm_local.SetSelectedSetupIdx(player_idx, m_last_known_setup_preset_idx[player_idx]);
                bSomethingChanged = true;
            }
        }
        else if (joy_dir == JOYSTICK_DIR.LEFT_SHOULDER)
        {
            // The reverse cycle of the right shoulder: with 5 presets, 2 → 6 → 5 → 2.
            if (curr_idx == num_garages)
            {
                // If we're at Custom, return to last preset
                gsm_local.SetSelectedSetupIdx(player_idx, m_last_known_setup_preset_idx[player_idx]);
                bSomethingChanged = true;
            }
            else if (curr_idx == num_garages + 1)
            {
                // If we're at Recommended, go to Custom
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages);
                bSomethingChanged = true;
            }

            // If we're showing a preset, go to Recommended
            else if (curr_idx < num_garages)
            {
                m_last_known_setup_preset_idx[player_idx] = curr_idx;
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages + 1);
                bSomethingChanged = true;
            }
        }

        // Sound plays only on a change; the refresh below runs on every call, including NONE.
        if (bSomethingChanged)
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.AltAction);
        }

        // Read after SetSelectedSetupIdx, so it reflects the new selection.
        GarageSetupManager.EditorInfo curr = gsm_local.GetCurrentSetupInfo(player_idx);

        m_setup_name_display.UpdatePlayerSetup(player_idx);
        m_setup_name_text.text = curr.name;

        CarDataProvider provider = CarDataProvider.GetGlobal();
        provider.SetPlayerSetup(player_idx, curr.setup);
    }
    #region Image stuff (black magic)
    /// <summary>
    /// Returns true when the message was used, so the caller can handle any other message itself.
    /// </summary>
    public bool ButtonPress(OverlayMessage k)
    {
        if (!m_can_choose)
        {
            return false;
        }
        
        switch (k.msg)
        {
            case Message.Left:
            case Message.AnalogLeft:
                change_setup(k.controller_idx, JOYSTICK_DIR.LEFT);
                break;

            case Message.Right:
            case Message.AnalogRight:
                change_setup(k.controller_idx, JOYSTICK_DIR.RIGHT);
                break;

            case Message.LeftShoulder:
                change_setup(k.controller_idx, JOYSTICK_DIR.LEFT_SHOULDER);
                break;

            case Message.RightShoulder:
                change_setup(k.controller_idx, JOYSTICK_DIR.RIGHT_SHOULDER);
                break;

            default:
                return false;
        }

        return true;
    }

    public void Init(int player_idx)
    {
        // Allocated only once, so remembered presets survive later Init calls.
        if (m_last_known_setup_preset_idx == null)
        {
            m_last_known_setup_preset_idx = new int[2];

            for (int i = 0; i < m_last_known_setup_preset_idx.Length; ++i)
            {
                m_last_known_setup_preset_idx[i] = INVALID_SETUP_IDX;
            }
        }

        m_player_idx = player_idx;

        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        int curr_idx = gsm.GetSelectedSetupIdx(player_idx);

        // A preset selection is remembered directly. Otherwise any earlier remembered preset is
        // kept, and only an unknown one falls back to the manager's default index.
        if (curr_idx < GarageSetupManager.GetFirstAdjustableSetupIndex())
        {
            m_last_known_setup_preset_idx[player_idx] = curr_idx;
        }
        else if (m_last_known_setup_preset_idx[player_idx] == INVALID_SETUP_IDX)
        {
            m_last_known_setup_preset_idx[player_idx] = GarageSetupManager.GetDefaultSetupIndex();
        }

        m_setup_name_display = VSUtil.FindChildComponent<VSGarageSetupDisplayBars>(m_setup_bars.gameObject, "GarageSetup_Bars");
        m_setup_bars.GarageEditting(player_idx);
        
        // NONE refreshes the display and provider without moving the selection.
        change_setup(player_idx, JOYSTICK_DIR.NONE);
    }
    
    /// <summary>
    /// Uses the player index stored by the last Init.
    /// </summary>
    public void LeavingScreen()
    {
        m_setup_name_display.UpdatePlayerSetup(m_player_idx);
        m_setup_bars.LeavingGarageEdit(m_player_idx);
    }
    
    void Awake()
    {
        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        m_can_choose = gsm.AreMultipleSetupsAvailable();

        GameObject button = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
        button.SetActive(m_can_choose);

        m_setup_name_display = VSUtil.FindChildComponent<VSGarageSetupDisplayBars>(m_setup_bars.gameObject, "GarageSetup_Bars");
    }
    #endregion
}
