/*
 * Drives a garage editing screen laid out as two rows of option lists. Directional input moves a
 * highlight across columns and between rows, and PrimarySelect hands later input to the
 * highlighted list until Cancel. A setup is built by passing it through every list's ApplySettings
 * in turn. Saving writes that result to the GarageSetupManager for the subject player, keeps it as
 * the clean baseline and exports it. OnEnable resets the cursor, loads the player's current setup
 * into the lists and caches the baseline. It reads m_player_idx, so it uses whatever
 * SetSubjectPlayer last set, which is 0 by default.
 */
using Overlay;
using DORNEMEX;
using NHostData;
using UnityEngine;
using TMPro;
using AudioSystem = DORNEMEX.AudioSystem;
public class VSGarage : MonoBehaviour
{
    /// <summary>
    /// up and down reuse the current column index in the other row, so each row needs at least as
    /// many lists as the column can reach in either row.
    /// </summary>
    [SerializeField] private GarageOptionListController[] m_first_row_option_lists;
    [SerializeField] private GarageOptionListController[] m_second_row_option_lists;

    /// <summary>
    /// Refers to one of the two serialized arrays, not a copy; Awake sets it so that OnEnable can
    /// index it.
    /// </summary>
    GarageOptionListController[] m_current_option_lists;
    [SerializeField] private TMPro.TextMeshProUGUI m_garage_name;

    /// <summary>
    /// Column index, clamped by left and right to the range of the row currently shown.
    /// </summary>
    int m_selected_list;
    /// <summary>
    /// While true, ButtonPress forwards every message to the highlighted list instead of moving the
    /// cursor.
    /// </summary>
    bool m_is_selected;
    bool m_is_first_row = true;
    /// <summary>
    /// Baseline for is_dirty; it is refreshed on save, on enable when the lists are ready, and by
    /// MaybeCacheSavedSetup.
    /// </summary>
    private NHostData.GarageSetup m_saved_setup;

    int m_player_idx;

    #region Screen Control
    void left()
    {
        int old = m_selected_list;

        // At column 0 the clamp gives max(-1, 0) = 0, which equals old, so the Bonk sound plays
        // and the highlight stays.
        m_selected_list = DORNEMEXMath.iMax(m_selected_list - 1, 0);
        if (old != m_selected_list)
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Select);
            select_new_list(old);
        }
        else
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
        }
    }

    void right()
    {
        int old = m_selected_list;

        // With 4 lists at column 3 the clamp gives min(4, 3) = 3, so moving right past the end
        // plays Bonk.
        m_selected_list = DORNEMEXMath.iMin(m_selected_list + 1, m_current_option_lists.Length - 1);
        if (old != m_selected_list)
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Select);
            select_new_list(old);
        }
        else
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
        }
    }

    void up()
    {
        if (m_is_first_row)
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
        }
        else
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Select);

            // The old row's list is deselected before the reference is swapped; otherwise its
            // highlight would stay on screen.
            m_current_option_lists[m_selected_list].Deselect();
            m_current_option_lists = m_first_row_option_lists;
            m_current_option_lists[m_selected_list].Highlight();

            m_is_first_row = true;
        }
    }

    void down()
    {
        if (m_is_first_row)
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Select);

            m_current_option_lists[m_selected_list].Deselect();
            m_current_option_lists = m_second_row_option_lists;
            m_current_option_lists[m_selected_list].Highlight();

            m_is_first_row = false;
        }
        else
        {
            OverlayHelper.PlaySound(AudioSystem.UISound.Bonk);
        }
    }

    /// <summary>
    /// Must be called after m_selected_list has been updated; the caller passes the column it is
    /// leaving.
    /// </summary>
    void select_new_list(int prev_list_idx)
    {
        m_current_option_lists[prev_list_idx].Deselect();
        m_current_option_lists[m_selected_list].Highlight();
    }
    #endregion

    #region Garage Editting
    void save_garage_setup()
    {
        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();

        GarageSetup s = gsm.GetCurrentSetupInfo(m_player_idx).setup;
        // Starting from the stored setup keeps any fields that no option list writes.
        s = get_setup(s);
        gsm.SetCurrentSetup(m_player_idx, s);

		// Caching the saved value as the baseline makes is_dirty report false right after a save.
		m_saved_setup = s;

        CarDataProvider.ExportSetup(s);
    }

    /// <summary>
    /// Each list's ApplySettings returns a setup that is fed into the next call, first row then
    /// second row, so a later list wins on any field that two lists both write. With empty rows, s
    /// comes back unchanged.
    /// </summary>
    GarageSetup get_setup(GarageSetup s)
    {
        for (int i = 0; i < m_first_row_option_lists.Length; ++i)
        {
            s = m_first_row_option_lists[i].ApplySettings(s);
        }

        for (int i = 0; i < m_second_row_option_lists.Length; ++i)
        {
            s = m_second_row_option_lists[i].ApplySettings(s);
        }

        return s;
    }

    /// <summary>
    /// Pushes the setup stored in the manager, not the values on screen, so unsaved edits do not
    /// reach the provider.
    /// </summary>
    void apply_garage_setup_to_physics()
    {
        CarDataProvider provider = CarDataProvider.GetGlobal();
        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        GarageSetup s2 = gsm.GetCurrentSetupInfo(m_player_idx).setup;
        provider.SetPlayerSetup(m_player_idx, s2);
    }

    void load_default_garage_setup()
    {
        CarDataProvider provider = CarDataProvider.GetGlobal();
        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        GarageSetupWarehouse.Slot slot = gsm.GetCurrentSetupInfo(m_player_idx).slot;
        // The Race slot maps to 0 and any other slot maps to 1; that value selects the default
        // passed to GetDefaultPlayerSetup.
        float setup_type = (slot == GarageSetupWarehouse.Slot.Race ? 0f : 1f);
        GarageSetup s2 = provider.GetDefaultPlayerSetup(setup_type);
        load_setup(s2);
    }

    /// <summary>
    /// Returns true only if every list in both rows reports ready; empty rows count as ready.
    /// </summary>
    bool are_lists_ready()
    {
        for (int i = 0; i < m_first_row_option_lists.Length; ++i)
        {
            if (!m_first_row_option_lists[i].IsReady())
            {
                return false;
            }
        }

        for (int i = 0; i < m_second_row_option_lists.Length; ++i)
        {
            if (!m_second_row_option_lists[i].IsReady())
            {
                return false;
            }
        }

        return true;
    }

    void load_setup(GarageSetup s)
    {
        // Nothing is loaded unless all lists are ready, so no row ends up half loaded.
        if (!are_lists_ready())
        {
            return;
        }

        for (int i = 0; i < m_first_row_option_lists.Length; ++i)
        {
            m_first_row_option_lists[i].LoadGarageSetup(s);
        }

        for (int i = 0; i < m_second_row_option_lists.Length; ++i)
        {
            m_second_row_option_lists[i].LoadGarageSetup(s);
        }
    }

    bool is_dirty()
    {
        // Applies the lists' current values on top of the baseline. If no list holds a changed
        // value, the result equals the baseline and the setup is clean.
        return !GarageSetup.AreEqual(get_setup(m_saved_setup), m_saved_setup);
    }
    #endregion

    #region Image stuff (black magic)
    void Awake()
    {
        m_current_option_lists = m_first_row_option_lists;
    }

    void OnEnable()
    {
        // Reset UI
        m_current_option_lists[m_selected_list].Deselect();
        // The previous cursor position was deselected first, so a highlight left from the last
        // visit is cleared before the cursor returns to column 0 of the first row.
        m_selected_list = 0;
        m_is_first_row = true;
        m_current_option_lists = m_first_row_option_lists;
        m_current_option_lists[m_selected_list].Highlight();

        // Load current setup (no need to save since not edited)
        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
        GarageSetup s2 = gsm.GetCurrentSetupInfo(m_player_idx).setup;
        load_setup(s2);
        // The baseline is cached only when the lists are ready; otherwise MaybeCacheSavedSetup can
        // cache it later.
        if (are_lists_ready())
        {
            m_saved_setup = get_setup(s2);
        }

        GarageSetupWarehouse.Slot slot = gsm.GetCurrentSetupInfo(m_player_idx).slot;
        m_garage_name.text = (slot == GarageSetupWarehouse.Slot.Race ? "Custom Race Setup" : "Custom Qualify Setup");
    }
    #endregion

    #region Exposed functions
    /// <summary>
    /// Repeats the baseline caching from OnEnable so that a caller can cache it once the lists
    /// become ready.
    /// </summary>
    public void MaybeCacheSavedSetup()
    {
		if (are_lists_ready())
		{
	        GarageSetupManager gsm = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
	        GarageSetup s2 = gsm.GetCurrentSetupInfo(m_player_idx).setup;
	        m_saved_setup = get_setup(s2);
	    }
    }

    public bool IsDirty()
    {
        return is_dirty();
    }

    public void SaveGarageSetup()
    {
        save_garage_setup();
    }

    public void ApplyGarageSetupToPhysics()
    {
        apply_garage_setup_to_physics();
    }

    public void SetSubjectPlayer(int player_idx)
    {
        m_player_idx = player_idx;
    }

    public int GetSubjectPlayer()
    {
        return m_player_idx;
    }
    #endregion

    #region Old button press stuff
    public void ButtonPress(OverlayMessage button)
    {
        if (m_is_selected)
        {
            // The list handles the message first, Cancel included. On Cancel, every list in both
            // rows is deselected and only the current one is highlighted again, so the row and
            // column are unchanged.
            m_current_option_lists[m_selected_list].ButtonPress(button);
            if (button.msg == Message.Cancel)
            {
                m_is_selected = false;
                for (int i = 0; i < m_first_row_option_lists.Length; ++i)
                {
                    m_first_row_option_lists[i].Deselect();
                }

                for (int i = 0; i < m_second_row_option_lists.Length; ++i)
                {
                    m_second_row_option_lists[i].Deselect();
                }
                m_current_option_lists[m_selected_list].Highlight();
            }
        }
        else
        {
            switch (button.msg)
            {
                case Message.Left:
                case Message.AnalogLeft:
                    left();
                    break;

                case Message.Right:
                case Message.AnalogRight:
                    right();
                    break;

                case Message.Up:
                case Message.AnalogUp:
                    up();
                    break;

                case Message.Down:
                case Message.AnalogDown:
                    down();
                    break;

                case Message.PrimarySelect:
                    // Every list loses focus before the current one is selected, so only the
                    // chosen list shows as active.
                    m_is_selected = true;
                    for (int i = 0; i < m_first_row_option_lists.Length; ++i)
                    {
                        m_first_row_option_lists[i].Unfocus();
                    }

                    for (int i = 0; i < m_second_row_option_lists.Length; ++i)
                    {
                        m_second_row_option_lists[i].Unfocus();
                    }
                    m_current_option_lists[m_selected_list].Select();
                    break;

                case Message.Cancel:
                    // Exit Garage
                    if (!is_dirty())
                    {
                        apply_garage_setup_to_physics();
                    }
                    break;

                default:
                    break;
            }
        }
    }
    #endregion
}
