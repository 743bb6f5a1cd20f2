/*
 * Builds the pit-stop option menu for one player during a caution. On enable it puts the
 * inspector's int option controllers, then its float ones, into one list. It loads the player's
 * saved PitTasks into the tape, wedge and pressure defaults and highlights the first entry. Up and
 * Down move the highlight, Left and Right change the highlighted value, and TertiarySelect
 * restores every default. AffirmPitOptions reads each option back by PittingOptionsIndex and
 * stores the result through the pit-tasks provider. SetPlayerIndex has to run before the object is
 * enabled, because OnEnable reads the saved tasks for the current index.
 */
using DORNEMEX.AudioSystem;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;
using NHostData;
using DORNEMEX;

public class CautionPittingOptionsController : ACautionController
{
    /// <summary>
    /// SetMode compares these values for equality, so each acts as one setting: All shows both
    /// buttons, NoCancel hides only the B button, and NoCancelNoAdvance hides both.
    /// </summary>
    [System.Flags]
    public enum Mode
    {
        All = 0,
        NoCancel = 1,
        NoCancelNoAdvance = 2,
    }

    /// <summary>
    /// These are positions in m_options. The three int controllers must come first as FUEL, TIRES
    /// and DAMAGE, and the six float controllers follow as TAPE through RR_TIRE, or the casts in
    /// this class throw InvalidCastException.
    /// </summary>
    public enum PittingOptionsIndex
    {
        FUEL,
        TIRES,
        DAMAGE,
        TAPE,
        WEDGE,
        LF_TIRE,
        RF_TIRE,
        LR_TIRE,
        RR_TIRE,
    }

    [SerializeField] private AIntPittingOptionController[] int_options;
    [SerializeField] private AFloatPittingOptionController[] float_options;

    private int m_current_selection;
    private int m_max_sel;

    private int m_player_idx;

    /// <summary>
    /// The list is empty while the object is disabled, which makes AffirmPitOptions and ButtonPress
    /// return at once.
    /// </summary>
    private List<IPittingOptionController> m_options = new List<IPittingOptionController>();

    private void enable_pitting_options_controller()
    {
        PitTasks pit_a;
        // The saved values are assigned as defaults before the loop below calls SetDefaultValue,
        // so both the starting values and a later TertiarySelect reset use the player's stored
        // tape, wedge and pressures.
        DORNEMEXProviderManager.GetGlobal().GetPitTasksProvider().Get(out pit_a, m_player_idx);
        ((TapePittingOptionsController)m_options[(int)PittingOptionsIndex.TAPE]).defaultValue = pit_a.tape;
        ((WedgePittingOptionsController)m_options[(int)PittingOptionsIndex.WEDGE]).defaultValue = pit_a.wedge;
        ((TirePressurePittingOptionsController)m_options[(int)PittingOptionsIndex.LF_TIRE]).defaultValue = pit_a.pressure_lf;
        ((TirePressurePittingOptionsController)m_options[(int)PittingOptionsIndex.RF_TIRE]).defaultValue = pit_a.pressure_rf;
        ((TirePressurePittingOptionsController)m_options[(int)PittingOptionsIndex.LR_TIRE]).defaultValue = pit_a.pressure_lr;
        ((TirePressurePittingOptionsController)m_options[(int)PittingOptionsIndex.RR_TIRE]).defaultValue = pit_a.pressure_rr;

        // Every option starts at its default and unhighlighted, then only index 0 is highlighted.
        for (int i = 0; i < m_options.Count; i++)
        {
            m_options[i].SetDefaultValue();
            m_options[i].SetDeselected();
        }

        m_current_selection = 0;
        m_options[m_current_selection].SetSelected();
        // In splitscreen only indices 0 to 2 (fuel, tires, damage) can be reached; otherwise nine
        // options give a maximum of 8.
        m_max_sel = Overlay.OverlayHelper.IsSplitscreen() ? 2 : m_options.Count - 1;
    }

    private void reset_pitting_options()
    {
        for (int i = 0; i < m_options.Count; i++)
        {
            m_options[i].SetDefaultValue();
        }
    }

    private void setup_pitting_options()
    {
        m_options.Clear();
        for(int i = 0; i < int_options.Length; i ++)
        {
            m_options.Add(int_options[i]);
        }
        for (int i = 0; i < float_options.Length; i++)
        {
            m_options.Add(float_options[i]);
        }
    }

    private void OnEnable()
    {
        setup_pitting_options();
        enable_pitting_options_controller();
    }

    private void OnDisable()
    {
        m_options.Clear();
    }

    // public API
    public void SetMode(Mode m)
    {
        bool can_cancel = m == Mode.All;
        bool can_advance = m != Mode.NoCancelNoAdvance;
        // Both buttons are looked up by name on each call, so the object needs children named
        // BButton and AButton.
        GameObject bbutton = VSUtil.FindChildComponent<Transform>(gameObject, "BButton").gameObject;
        GameObject abutton = VSUtil.FindChildComponent<Transform>(gameObject, "AButton").gameObject;
        
        bbutton.SetActive(can_cancel);
        abutton.SetActive(can_advance);
    }

    public void AffirmPitOptions()
    {
        if (m_options.Count <= 0)
        {
            return;
        }
        PitTasks pitTasks = default(PitTasks);

        // The selector value gets +2 to skip the first two PitFuel values, matching
        // FIRST_PLAYER_SELECTABLE_FUEL_OPT in FuelPittingOptionsController: selector value 0
        // becomes PitFuel value 2.
        pitTasks.fuel = (PitFuel)(((AIntPittingOptionController)m_options[(int)PittingOptionsIndex.FUEL]).GetValue() + 2);
        pitTasks.tires = (PitTires)((AIntPittingOptionController)m_options[(int)PittingOptionsIndex.TIRES]).GetValue();
        pitTasks.damage = (PitDamage)((AIntPittingOptionController)m_options[(int)PittingOptionsIndex.DAMAGE]).GetValue();
        pitTasks.tape = ((AFloatPittingOptionController)m_options[(int)PittingOptionsIndex.TAPE]).GetValue();
        pitTasks.wedge = ((AFloatPittingOptionController)m_options[(int)PittingOptionsIndex.WEDGE]).GetValue();
        pitTasks.pressure_lf = ((AFloatPittingOptionController)m_options[(int)PittingOptionsIndex.LF_TIRE]).GetValue();
        pitTasks.pressure_rf = ((AFloatPittingOptionController)m_options[(int)PittingOptionsIndex.RF_TIRE]).GetValue();
        pitTasks.pressure_lr = ((AFloatPittingOptionController)m_options[(int)PittingOptionsIndex.LR_TIRE]).GetValue();
        pitTasks.pressure_rr = ((AFloatPittingOptionController)m_options[(int)PittingOptionsIndex.RR_TIRE]).GetValue();
        DORNEMEXProviderManager.GetGlobal().GetPitTasksProvider().Set(pitTasks, m_player_idx);
    }

    // input
    public void ButtonPress(Overlay.OverlayMessage button)
    {
        if (m_options.Count <= 0)
        {
            return;
        }
        // The message is filtered for this controller's player before the switch acts on its msg.
        button = Overlay.OverlayMessage.FilterForPlayer(button, m_player_idx);
        switch (button.msg)
        {
            case Overlay.Message.TertiarySelect:
                reset_pitting_options();
                Overlay.OverlayHelper.PlaySound(UISound.Select);
                break;
            case Overlay.Message.Left:
                m_options[m_current_selection].Left();
                break;
            case Overlay.Message.Right:
                m_options[m_current_selection].Right();
                break;
            case Overlay.Message.Up:
                // Moving past either end leaves the selection unchanged and plays Bonk instead of
                // Select.
                if (m_current_selection > 0)
                {
                    m_options[m_current_selection].SetDeselected();
                    --m_current_selection;
                    m_options[m_current_selection].SetSelected();
                    Overlay.OverlayHelper.PlaySound(UISound.Select);
                }
                else
                {
                    Overlay.OverlayHelper.PlaySound(UISound.Bonk);
                }
                break;
            case Overlay.Message.Down:
                if (m_current_selection < m_max_sel)
                {
                    m_options[m_current_selection].SetDeselected();
                    ++m_current_selection;
                    m_options[m_current_selection].SetSelected();
                    Overlay.OverlayHelper.PlaySound(UISound.Select);
                }
                else
                {
                    Overlay.OverlayHelper.PlaySound(UISound.Bonk);
                }
                break;
        }
    }

    public void SetPlayerIndex(int player_idx)
    {
        m_player_idx = player_idx;
    }
}
