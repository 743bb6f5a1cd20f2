/*
 * Wraps one ParticleSystem so it follows game-wide events: the constructor sets its particle cap,
 * sizes a scratch buffer to match, subscribes to game master and replay events, and registers for
 * pause notifications. Caution skips, race-mode restarts and replay mode changes all clear the
 * live particles. Replay shuttle deltas are gathered by the nested accumulator into whole 1/60 s
 * ticks, and each batch is applied by shifting every live particle's remaining lifetime. Pause
 * notifications pause or resume the system while playing is enabled, and stop it otherwise.
 */
using UnityEngine;

public class DORNEMEXParticleSystemManager : IPauseListener
{
    private ParticleSystem m_ps;
    /// <summary>
    /// Scratch copy of the live particles, sized to the cap set in the constructor so a full system
    /// fits in one read.
    /// </summary>
    private ParticleSystem.Particle[] m_temp_particles;
    private ShuttleAccumulator m_shuttle_acc;
    private bool m_should_play;

    public DORNEMEXParticleSystemManager(ParticleSystem ps, int initial_max_particles)
    {
        m_ps = ps;

        var main = ps.main;
        main.maxParticles = initial_max_particles;

        m_shuttle_acc = new ShuttleAccumulator();
        m_temp_particles = new ParticleSystem.Particle[initial_max_particles];

        var gm = DORNEMEXGameMaster.GetGlobal();
        gm.CautionSkipped += notify_caution_skipped;
        gm.RestartNewRaceModeEvent += notify_new_race_mode;

        DORNEMEXPauseController.GetGlobal().Register(this);

        var rp = DORNEMEXReplayController.GetGlobal();
        rp.ShuttleListener += notify_replay_shuttle;
        rp.StatusListener += notify_replay_status;

        m_should_play = true;
    }

    private void clear()
    {
        m_ps.Clear();
    }

    private void notify_new_race_mode(PhysType.RaceMode rm)
    {
        clear();
    }

    private void notify_caution_skipped()
    {
        clear();
    }

    private void notify_replay_status(DORNEMEXReplayController.Mode mode)
    {
        clear();
    }

    private void shuttle_particles(ParticleSystem ps, float dt)
    {
        // GetParticles fills at most the buffer's length, so count never exceeds
        // initial_max_particles.
        var count = ps.GetParticles(m_temp_particles);

        if (count == 0)
        {
            return;
        }

        for (var i = 0; i < count; ++i)
        {
            var particle = m_temp_particles[i];
            // Positive dt ages the particle and negative dt (rewind) makes it younger; e.g.
            // remaining 2.0 of start 3.0 with dt -1.5 gives 3.5, which is at or past its start, so
            // it is marked with a negative lifetime.
            particle.remainingLifetime = particle.remainingLifetime - dt;

            if (particle.remainingLifetime >= particle.startLifetime)
            {
                particle.remainingLifetime = -1.0f;
            }

            m_temp_particles[i] = particle;
        }

        ps.SetParticles(m_temp_particles, count);
    }

    // is connected always
    private void notify_replay_shuttle(float dt)
    {
        // Small shuttle steps carry over between calls, so particles move only in multiples of
        // DELTA_T, keeping them in step with 60 Hz replay ticks.
        var num_ticks = m_shuttle_acc.Add(dt);

        // were there full 60hz ticks?
        if (num_ticks != 0)
        {
            var dt2 = num_ticks * ShuttleAccumulator.DELTA_T;
            shuttle_particles(m_ps, dt2);
        }
    }

    public void SetIsPlaying(bool b)
    {
        m_should_play = b;
    }

    void IPauseListener.NotifyPauseStatus(bool b)
    {
        // When playing is disabled the system is stopped on every pause notification, whether
        // pausing or resuming.
        if (m_should_play)
        {
            if (b)
            {
                m_ps.Pause();
            }
            else
            {
                m_ps.Play();
            }
        }
        else
        {
            m_ps.Stop();
        }
    }

    /// <summary>
    /// Turns arbitrary signed deltas into whole signed 60 Hz ticks, keeping the remainder for the
    /// next call.
    /// </summary>
    private class ShuttleAccumulator
    {
        public const float DELTA_T = 1.0f / 60.0f;

        private float acc;
        private float last_dt;

        public int Add(float dt)
        {
            // A change of direction drops the leftover, so a partial forward step is not spent
            // against a rewind.
            if ((last_dt < 0.0f) != (dt < 0.0f))
            {
                // reset after rewinding
                acc = 0;
            }
            last_dt = dt;

            // accumulate delta-t
            acc += dt;

            // see if we have the minimum dt
            if (DORNEMEXMath.Abs(acc) >= DELTA_T)
            {
                // accumulate the number of ticks
                var num_ticks = (int) (acc / DELTA_T);

                // subtract out these delta ticks
                acc -= num_ticks * ShuttleAccumulator.DELTA_T;

                // return the number of full ticks
                return num_ticks;
            }

            return 0;
        }
    }
}
