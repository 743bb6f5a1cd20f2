/*
 * Lets a player step through default setup indices 0 to 8 with left and right. Activate resets the
 * index to 0, collects the child VSCarSetupDefaultEnabler components and the "SetupName" text,
 * then refreshes both. Each step tells every enabler the selected index and shows
 * GarageSetupManager's name for it. Activate must come before left or right, because it fills the
 * references that select_button uses.
 */
using UnityEngine;
using Overlay;
using DORNEMEX;
using TMPro;
using AudioSystem = DORNEMEX.AudioSystem;

public class VSGarageDefaultSetupResetChooser : MonoBehaviour
{
    #region Private members

    enum JOYSTICK_DIR
    {
        NONE,
        RIGHT,
        LEFT
    }

    #endregion

    /// <summary>
    /// Stays within 0 to 8; Activate resets it to 0.
    /// </summary>
    int m_default_selected;

    VSCarSetupDefaultEnabler[] buttons;
	TextMeshProUGUI m_selected_setup_description;

    void select_button()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetSelectedDefault(m_default_selected);
        }

		m_selected_setup_description.text = GarageSetupManager.GetSetupName(m_default_selected);
    }

    void change_setup(int player_idx, JOYSTICK_DIR joy_dir)
    {
        GarageSetupManager gsm_local = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        // At 0, left leaves the index unchanged and plays no sound; at 8 the same holds for right.
        if (joy_dir == JOYSTICK_DIR.LEFT && m_default_selected > 0)
        {
            m_default_selected--;
            select_button();
            OverlayHelper.PlaySound(AudioSystem.UISound.AltAction);
        }
        else if (joy_dir == JOYSTICK_DIR.RIGHT && m_default_selected < 8)
        {
            m_default_selected++;
            select_button();
            OverlayHelper.PlaySound(AudioSystem.UISound.AltAction);
        }

        // Whether or not the index moved, the player's current setup from the manager is pushed to
        // the provider, using the controller index as the player index.
        GarageSetupManager.EditorInfo curr = gsm_local.GetCurrentSetupInfo(player_idx);

        CarDataProvider provider = CarDataProvider.GetGlobal();
        provider.SetPlayerSetup(player_idx, curr.setup);
    }

    public int GetSelectButton()
    {
        return m_default_selected;
    }

    #region Image stuff (black magic)
    public void ButtonPress(OverlayMessage k)
    {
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

            case Message.Activate:
                m_default_selected = 0;

                buttons = GetComponentsInChildren<VSCarSetupDefaultEnabler>();
				m_selected_setup_description = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "SetupName");

				select_button();
                break;
        }
    }

    void Awake()
    {
    }
    #endregion
}
