/*
 * Builds the fuel choices in the pit menu for one viewport's focus car, labelling each with the
 * laps the fuel would add or "Full". Fuel amounts map to cans, and two cans make a full tank. Laps
 * come from the car's current fuel and per-lap use, read from physics.
 * GetTotalLapsForCurrentSelection repeats this for the chosen option to give the expected laps of
 * fuel after the stop.
 */
using NHostData;
using System;
using TMPro;
using UnityEngine;
using PhysType;
using UnityEngine.UI;
using static PhysDLL;

public class FuelPittingOptionsController : MonoBehaviour, IVisualRequiringViewport
{
    /// <summary>
    /// The first two PitFuel values are not offered, so option index 0 stands for PitFuel value 2;
    /// this is why selector values get +2.
    /// </summary>
    private const int FIRST_PLAYER_SELECTABLE_FUEL_OPT = 2;

    private int m_vp;

    [SerializeField]
    private BasicPittingOptionController m_fuel_controller;
    [SerializeField]
    private string[] m_base_options;

    private static float get_fuel_can_count(NHostData.PitFuel f)
    {
        switch (f)
        {
            case NHostData.PitFuel.PIT_FUEL_TWO_CANS: return 2f;
            case NHostData.PitFuel.PIT_FUEL_ONE_AND_A_HALF_CANS: return 1.5f;
            case NHostData.PitFuel.PIT_FUEL_ONE_CAN: return 1f;
            case NHostData.PitFuel.PIT_FUEL_HALF_CAN: return 0.5f;
            case NHostData.PitFuel.PIT_FUEL_NONE: return 0f;
            default: return 0f;
        }
    }

    /// <summary>
    /// Two cans make a full tank, e.g. one and a half cans gives 0.75.
    /// </summary>
    private static float get_tank_fill_f(NHostData.PitFuel pf)
    {
        return get_fuel_can_count(pf) / 2f;
    }


    /// <summary>
    /// Returns the whole laps the added fuel gives, capped at the room left in the tank. With
    /// max_laps 40 and a half tank (20 laps), 15 laps left gives 20 with full false, while 25 laps
    /// left fills the tank and gives 15 with full true.
    /// </summary>
    private static int calc_laps_added(float tank_pct, float max_laps, float est_laps_left, out bool full)
    {
        float laps_when_full = tank_pct * max_laps;
        if (laps_when_full >= (max_laps - est_laps_left))
        {
            full = true;
            return Mathf.RoundToInt(max_laps - est_laps_left);
        }
        full = false;
        return Mathf.FloorToInt(laps_when_full);
    }

    private static void get_fuel_stats(int car, out float est_fuel_laps, out float full_tank_laps)
    {
        float cap_liters = DORNEMEXProviderManager.GetGlobal().GetDefaultChassis().fuel_capacity * 3.79f;
        LCarComponentStatus component_status;
        PhysDLL.LMPhysicsGetCarComponentStatus(out component_status, car);
        est_fuel_laps = component_status.fuel / component_status.est_fuel_per_lap;
        full_tank_laps = (float)(cap_liters / component_status.est_fuel_per_lap);
    }

    private static string plural_suffix(int n)
    {
        return n == 1 ? "" : "s";
    }


    private void Start()
    {
    }

    private void OnEnable()
    {
        float est_race_laps;
        float full_tank_laps;
        get_fuel_stats(DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_vp), out est_race_laps, out full_tank_laps);

        NHostData.PitFuel[] pit_opts = (NHostData.PitFuel[])(Enum.GetValues(typeof(NHostData.PitFuel)));

        string[] options = new string[m_base_options.Length];

        // ignore opts until player selectable ones
        for (int i = FIRST_PLAYER_SELECTABLE_FUEL_OPT; i < pit_opts.Length; i ++)
        {
            // Labels are read at opt_idx, so m_base_options needs one entry for each PitFuel value
            // after the first two. A zero tank fraction gets the bare label.
            int opt_idx = i - FIRST_PLAYER_SELECTABLE_FUEL_OPT;

            float tank_pct = get_tank_fill_f(pit_opts[i]);
            if (Mathf.Approximately(tank_pct, 0f))
            {
                options[opt_idx] = string.Format("{0}", m_base_options[opt_idx]);
            }
            else
            {
                int laps_added = calc_laps_added(tank_pct, full_tank_laps, est_race_laps, out bool full);
                if (full)
                {
                    options[opt_idx] = string.Format("{0}  /  Full", m_base_options[opt_idx]);
                }
                else
                {
                    options[opt_idx] = string.Format("{0}  /  +{1} Lap{2}", m_base_options[opt_idx], laps_added, plural_suffix(laps_added));
                }
            }
        }
        m_fuel_controller.SetOptions(options);
        m_fuel_controller.SetDefaultValue();
    }
    public int GetTotalLapsForCurrentSelection()
    {
        float tank_pct = get_tank_fill_f((PitFuel)(m_fuel_controller.GetValue() + 2));

        float est_race_laps;
        float full_tank_laps;
        get_fuel_stats(DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_vp), out est_race_laps, out full_tank_laps);

        int laps_added = calc_laps_added(tank_pct, full_tank_laps, est_race_laps, out bool full);

        // The result is current fuel laps plus the added laps, never more than a full tank: 15
        // laps left and 20 added gives 35 against a 40-lap tank.
        return Mathf.RoundToInt(Mathf.Min(est_race_laps + laps_added, full_tank_laps));
    }

    void IVisualRequiringViewport.SetViewportIndex(int vp)
    {
        m_vp = vp;
    }
}
