// Pit tasks provider implementation.
using System;

using Log = DORNEMEXDebugBroker;
using NHostData;
using PhysType;




/// <summary>
/// Keeps one PitTasks value per player in a four-slot array. NotifyInit and Set write a slot; Get
/// reads it back, or a no-op set when pit tasks are off for the current race mode.
/// NotifyDamageRepaired passes the car index on to DamageRepaired subscribers.
/// </summary>
public class CPitTasksProvider : IPitTasksProvider
{
    private PitTasks[] m_pt;

    public event Action<int> DamageRepaired;



    private static void set_nop_pit_tasks(out PitTasks p)
    {
        p.fuel = PitFuel.PIT_FUEL_NONE;
        p.tires = PitTires.PIT_TIRES_NONE;
        p.damage = PitDamage.PIT_DAMAGE_NOREPAIR;

        p.wedge = 1e+31f;
        p.pressure_lf = 1e+31f;
        p.pressure_rf = 1e+31f;
        p.pressure_lr = 1e+31f;
        p.pressure_rr = 1e+31f;
        p.tape = 1e+31f;

        p.debug_force_pit_task_duration = 0f;
    }



    private static bool are_pit_tasks_enabled()
    {
        return OverlayFactory.ArePitTasksEnabled(PhysDLL.GetRaceMode());
    }



    // Implementations of IPitTaskProvider

    void IPitTasksProvider.NotifyInit(PitTasks p, int player_id)
    {
        DORNEMEXDebug.Assert(player_id >= 0 && player_id < m_pt.Length);
        m_pt[player_id] = p;
    }

    void IPitTasksProvider.NotifyFinished(int player_id)
    {
    }

    void IPitTasksProvider.NotifyDamageRepaired(int car_idx)
    {
        DamageRepaired(car_idx);
    }




    public void Get(out PitTasks p, int player_id)
    {
        DORNEMEXDebug.Assert(player_id >= 0 && player_id < m_pt.Length);

        // Stored tasks stay untouched while disabled; they are only hidden from callers.
        if (!are_pit_tasks_enabled()) { set_nop_pit_tasks(out p); return; }

        p = m_pt[player_id];
    }

    public void Set(PitTasks p, int player_id)
    {
        m_pt[player_id] = p;
    }

    public CPitTasksProvider()
    {
        m_pt = new PitTasks[4];
        // The empty handler keeps DamageRepaired non-null, so NotifyDamageRepaired can raise it
        // with no subscribers.
        DamageRepaired += i => {};
        for (int i = 0; i < m_pt.Length; ++i) { m_pt[i] = default(PitTasks); }
    }
}
