/*
 * Moves a player's setup selection with up and down between the preset indices and the last two
 * indices that GetNumSetups counts. It remembers a single preset index so that up can return to
 * it. Each input refreshes the bars and pushes the selected setup to CarDataProvider. InitText
 * must run first, since it seeds the remembered preset and slides the bars on. LeavingScreen
 * slides them off, and it also retracts the setup bars only when backing out or when one of the
 * last two indices is selected.
 */
using UnityEngine;
using Overlay;
using DORNEMEX;

using TMPro;
using AudioSystem = DORNEMEX.AudioSystem;

public class VSGarageSetupCustomOrRecommendedChooser : MonoBehaviour
{
    #region Private members

    enum JOYSTICK_DIR
    {
        NONE,
        UP,
        DOWN
    }

    bool m_can_choose;
    VSGarageSetupDisplayBars m_setup_name_display;

    /// <summary>
    /// One value shared by all players; InitText overwrites it for the player being edited.
    /// </summary>
    int last_known_setup_preset_idx;

    [SerializeField] VSGarageSetupDisplayBars m_setup_bars;
    [SerializeField] VSGarageSetupCustomOrRecommendedBars m_setup_custom_or_recommended_bars;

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
        // The last two indices are excluded from the preset count. With 7 setups, presets are 0 to
        // 4 and the trailing entries are 5 and 6.
        int num_garages = gsm_local.GetNumSetups(player_idx) - 2;

        bool bSomethingChanged = false;

        // With 7 setups, down goes 3 → 5 (remembering 3) → 6, then stays at 6.
        if (joy_dir == JOYSTICK_DIR.DOWN)
        {
            if (curr_idx < num_garages)
            {
                last_known_setup_preset_idx = curr_idx;
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages);
                bSomethingChanged = true;
            }
            else if (curr_idx == num_garages)
            {
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages + 1);
                bSomethingChanged = true;
            }
        }
        else if (joy_dir == JOYSTICK_DIR.UP)
        {
            // Up goes 6 → 5 → the remembered preset; on a preset, up changes nothing.
            if (curr_idx == num_garages)
            {
                gsm_local.SetSelectedSetupIdx(player_idx, last_known_setup_preset_idx);
                bSomethingChanged = true;
            }
            else if (curr_idx == num_garages + 1)
            {
                gsm_local.SetSelectedSetupIdx(player_idx, num_garages);
                bSomethingChanged = true;
            }
        }

        if (bSomethingChanged)
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.AltAction);
        }

        // Read after any index change, so the pushed setup matches the new selection.
        GarageSetupManager.EditorInfo curr = gsm_local.GetCurrentSetupInfo(player_idx);

        m_setup_name_display.UpdatePlayerSetup(player_idx);

        CarDataProvider provider = CarDataProvider.GetGlobal();
        provider.SetPlayerSetup(player_idx, curr.setup);
    }

    /// <summary>
    /// Returns nothing and ignores every message other than up and down.
    /// </summary>
    public void ButtonPress(OverlayMessage k)
    {
        if (!m_can_choose)
        {
            return;
        }

        switch (k.msg)
        {
            case Message.Up:
            case Message.AnalogUp:
                change_setup(k.controller_idx, JOYSTICK_DIR.UP);
                break;

            case Message.Down:
            case Message.AnalogDown:
                change_setup(k.controller_idx, JOYSTICK_DIR.DOWN);
                break;

        }
    }
    #region Image stuff (black magic)

    public void InitText(int player_idx)
    {
        m_player_idx = player_idx;

        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        last_known_setup_preset_idx = gsm.GetSelectedSetupIdx(player_idx);

        // If the current index is one of the trailing two, the remembered preset falls back to 0.
        // With 7 setups, a current index of 5 becomes 0.
        if (last_known_setup_preset_idx >= gsm.GetNumSetups(player_idx) - 2)
        {
            last_known_setup_preset_idx = 0;
        }

        m_setup_name_display = VSUtil.FindChildComponent<VSGarageSetupDisplayBars>(m_setup_bars.gameObject, "GarageSetup_Bars");
        m_setup_bars.GarageEditting(player_idx);
        
        // Slides on the chooser for this player; the player number picks between SetupChooser0 and
        // SetupChooser1.
        m_setup_custom_or_recommended_bars.GarageCustomOrRecommendedEditting(player_idx);

        change_setup(player_idx, JOYSTICK_DIR.NONE);
    }
    
    public void LeavingScreen(bool backing_out)
    {
        GarageSetupManager gsm_local = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();

        m_setup_name_display.UpdatePlayerSetup(m_player_idx);    
        
        int curr_idx = gsm_local.GetSelectedSetupIdx(m_player_idx);
        int num_garages = gsm_local.GetNumSetups(m_player_idx) - 2;
        // Checked before the bars slide off: true for either trailing index.
        bool wasCustomOption = curr_idx >= num_garages;

        m_setup_custom_or_recommended_bars.LeavingGarageCustomOrRecommendedEditting(m_player_idx);
        
        // Backing out always retracts the setup bars. Leaving forward retracts them only on a
        // trailing index, so on a preset LeavingGarageEdit is not called.
        if (backing_out)
        {
            m_setup_bars.LeavingGarageEdit(m_player_idx);
        }
        else
        {
            if (wasCustomOption)
            {
                m_setup_bars.LeavingGarageEdit(m_player_idx);
            }
        }
    }

    void Awake()
    {
        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        // When only one setup is available, input is ignored and the "Root" child is hidden.
        m_can_choose = gsm.AreMultipleSetupsAvailable();

        GameObject button = VSUtil.FindChildComponent<Transform>(gameObject, "Root").gameObject;
        button.SetActive(m_can_choose);
        
        m_setup_name_display = VSUtil.FindChildComponent<VSGarageSetupDisplayBars>(m_setup_bars.gameObject, "GarageSetup_Bars");
    }

    #endregion
}
