/*
 * Monitors a networked race from two angles. TimeWarp is built only while a net game model exists.
 * It sums fixed-step time and every five seconds reads the physics tick error, subtracts a latency
 * estimate, and nudges Time.timeScale within 0.98–1.02 to pull the local simulation back into
 * step. It requests a disconnect when the corrected error exceeds 30 ticks.
 * UnengagedPlayerDetector listens to the game master's flag and race-mode events and is polled
 * through Update. It latches a disconnect request when no player car is engaged for 60 seconds, or
 * when nobody operates the controls within 10 seconds of a green flag in race mode.
 */
using System;
using UnityEngine;
using NHostData;
using UnityEngine.Rendering;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.CarManager;

class TimeWarp
{
    const float NTSC_FREQ = 59.94006f;
    const float NTSC_DURATION = 1f / NTSC_FREQ;
    

    Single m_elapsed;
    Boolean m_enabled;

    static INetGameModel get_ng()
    {
        var gs = GSProxy.gameState;
        return gs.GetNetGameModel();
    }

    static bool is_apparently_multiplayer()
    {
        return get_ng() != null;
    }

    static INetGameConnection get_connection()
    {
        var ngm = get_ng();
        if (ngm == null)
            return null;

        return ngm.Connection();
    }

    static bool be_verbose()
    {
        return true;
    }

    const int MAX_TOLERABLE_TICK_ERROR = 30;

    /// <summary>
    /// Writes Time.timeScale only when the new factor differs from the current one by at least
    /// 1e-5, so repeated calls with an unchanged factor leave the global scale alone; the error
    /// argument does not affect the result.
    /// </summary>
    static void set_timescale(int error, float f)
    {
        if (System.Math.Abs(Time.timeScale - f) < 1e-05f)
            return;

        Time.timeScale = f;

        if (be_verbose())
        {
            DORNEMEXMath.iAbs(error);
        }
    }

    public TimeWarp()
    {
        // Multiplayer is judged once, here: if there is no net game model at construction,
        // NotifyFixedUpdate does nothing for this instance's whole life. Every instance starts by
        // putting the timescale back to 1.
        m_enabled = is_apparently_multiplayer();
        m_elapsed = 0f;
        set_timescale(0, 1f);
    }

    public void NotifyFixedUpdate()
    {
        if (!m_enabled)
            return;

        // Fixed-step time is summed rather than frame time, so the five-second window follows the
        // physics steps.
        m_elapsed += Time.fixedDeltaTime;

        if (m_elapsed < 5f)
            return;

        // Search for errors only every five seconds...
        m_elapsed = 0f;

        var conn = get_connection();
        // Without a connection there is no latency to subtract, so the check is skipped; the
        // window was already reset, so the next attempt comes five seconds later.
        if (conn == null)
            return;

        
        int err = PhysDLL.MultiGetPhysicsTickError();

        // Compensate for latency
        float latency_err_secs = ((conn.GetLat2Way() / 2) * (NTSC_FREQ / 1000f));
        // Half the two-way latency is scaled by NTSC_FREQ/1000 into ticks and truncated toward
        // zero: a round trip of 100 gives 50 × 0.05994 ≈ 2.997 → 2, so a raw error of 5 becomes 3.
        int err2 = err - (int)latency_err_secs;

        if (err2 == 0)
        {
            set_timescale(err2, 1f);
            return;
        }

        // Beyond 30 ticks either way the session is asked to disconnect; the method still goes on
        // to set a clamped timescale below.
        if (DORNEMEXMath.iAbs(err2) > MAX_TOLERABLE_TICK_ERROR)
        {
            get_ng().Disconnect(DisconnectReason.HorrificSynchronization);
        }

        // tgt_f equals five seconds of ticks at NTSC_FREQ (5 × 59.94006), so f = 1 − err2 / tgt_f
        // is the factor that would absorb err2 ticks over one window. A positive error slows time:
        // err2 = 3 gives about 0.99, and err2 = 6 gives about 0.97998, clamped to 0.98. Negative
        // errors speed it up, to at most 1.02.
        var tgt_f = 299.70032f;
        var f = (float)(tgt_f - err2) / tgt_f;
        f = DORNEMEXMath.Bound(f, 0.98f, 1.02f);

		set_timescale(err2, f);
    }
}

public class UnengagedPlayerDetector
{
    float m_unengaged_duration;
    /// <summary>
    /// Seconds left for a player to touch the controls after a green flag; any negative value means
    /// the countdown is not armed.
    /// </summary>
    float m_green_flag_engagement_timer;
    /// <summary>
    /// Latched by trigger(); nothing in this class sets it back to false.
    /// </summary>
    Boolean m_should_disconnect;
    DORNEMEXGameMaster m_gm;
    DORNEMEXPhysXProvider m_px;
    PhysType.RaceMode m_rm;

    static bool IsPlayerDriving(int pcar)
    {
        var stats = new PhysType.LCarStats();
        PhysDLL.LMPhysicsGetCarStats(stats, pcar);
        return (stats.driver_status & PhysType.DriverStatus.DRIVERSTATUS_IS_PLAYER) != 0;
    }

    /// <summary>
    /// A car counts as engaged if the provider says so or if the player-driver bit is clear in its
    /// stats, so only player-driven cars can be unengaged.
    /// </summary>
    static bool is_car_engaged(DORNEMEXPhysXProvider px, int pcar)
    {
        if (px.IsCarEngaged(pcar))
            return true;

        if (!IsPlayerDriving(pcar))
            return true;

        return false;
    }

    static bool any_players(DORNEMEXGameMaster gm, Func<int, bool> test)
    {
        // Stops at the first player car that passes the test. With a player count of zero it
        // returns false, so update_unengaged_players keeps counting toward its 60-second limit.
        for (int i = 0; i < gm.GetPlayerCount(); i++)
        {
            if (test(gm.GetPlayerCar(i)))
                return true;
        }
        return false;
    }

    bool any_players_engaged()
    {
        return any_players(m_gm, (int car) => { return is_car_engaged(m_px, car); });
    }

    bool any_players_operating_controls()
    {
        return any_players(m_gm, (int car) => { return m_px.IsCarOperatingControls(car); });
    }

    void trigger()
    {
        m_should_disconnect = true;
    }

    void update_unengaged_players()
    {
        if (any_players_engaged())
        {
            m_unengaged_duration = 0f;
            return;
        }

        m_unengaged_duration += Time.deltaTime;
        // Any single engaged player zeroes the duration, so the limit needs 60 unbroken seconds in
        // which no player is engaged.
        if (m_unengaged_duration > 60f)
            trigger();
    }

    void update_gf_unengagement()
    {
        if (m_green_flag_engagement_timer < 0f)
            return;

        if (any_players_operating_controls())
        {
            // Operating the controls once disarms the countdown until the next green flag re-arms
            // it.
            m_green_flag_engagement_timer = -1f;
            return;
        }

        m_green_flag_engagement_timer -= Time.deltaTime;
        if (m_green_flag_engagement_timer < 0f)
            trigger();
    }

    void notify_new_racemode(PhysType.RaceMode rm)
    {
        m_rm = rm;
    }

    void notify_new_flag(PhysType.RaceFlag rf)
    {
        // m_rm starts as RM_INVALID, so a green flag only arms the 10-second countdown after
        // RestartNewRaceModeEvent has reported RM_RACE. Every other flag, or a green flag outside
        // race mode, disarms it.
        if (rf == PhysType.RaceFlag.RF_GREEN && m_rm == PhysType.RaceMode.RM_RACE)
        {
            m_green_flag_engagement_timer = 10f;
            return;
        }

        m_green_flag_engagement_timer = -1f;
    }

    public UnengagedPlayerDetector(DORNEMEXGameMaster gm)
    {
        m_unengaged_duration = 0f;
        m_green_flag_engagement_timer = -1f;
        m_should_disconnect = false;
        m_gm = gm;
        m_rm = PhysType.RaceMode.RM_INVALID;
        m_px = DORNEMEXPhysXProvider.GetGlobal();
        m_gm.FlagStateChangedEvent += notify_new_flag;
        m_gm.RestartNewRaceModeEvent += notify_new_racemode;
    }

    /// <summary>
    /// Both checks step by Time.deltaTime, so their limits are in seconds only when this runs once
    /// per frame.
    /// </summary>
    public void Update()
    {
        update_unengaged_players();
        update_gf_unengagement();
    }

    public Boolean ShouldPlayerBeDisconnected()
    {
        return m_should_disconnect;
    }
}
