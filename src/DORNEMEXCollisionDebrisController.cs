/*
 * Global debris particle emitter. Each collision notice is stored in a replay event handler and
 * emitted at once, and the same emit routine is given to the handler as its callback. The particle
 * system is kept paused and is advanced by hand in FixedUpdate, so it stops when the pause
 * controller reports a pause.
 */
using UnityEngine;

public class DORNEMEXCollisionDebrisController : MonoBehaviour, IPauseListener
{
    static DORNEMEXCollisionDebrisController g_global;

    public ParticleSystem m_debris_ps;

    /// <summary>
    /// Set through IPauseListener. While true, FixedUpdate stops stepping the particles.
    /// </summary>
    bool m_system_paused;

    class ParticleReplayEvent
    {
        public Vector3 p;
        public Vector3 v;
        public Vector3 up;
        public int chunk_count;

        public ParticleReplayEvent(Vector3 p, Vector3 v, Vector3 up, int chunk_count)
        {
            this.p = p;
            this.v = v;
            this.up = up;
            this.chunk_count = chunk_count;
        }
    }

    DORNEMEXReplayEventHandler<ParticleReplayEvent> m_eh;

    void emit_particles(ParticleReplayEvent e)
    {
        for (int i = 0; i < e.chunk_count; ++i)
        {
            var p = get_random_vector(0.25f);
            // Each chunk is thrown 1 to 5 units along the car's up axis plus up to 0.7 of
            // horizontal scatter, on top of the car's velocity.
            var v = e.up * Random.Range(1.0f, 5.0f) + get_random_no_y_vector(0.7f);

            var emitParams = new ParticleSystem.EmitParams();
            emitParams.position = e.p + p;
            emitParams.velocity = e.v + v;

            m_debris_ps.Emit(emitParams, 1);
        }

        // Pausing after emitting keeps the system from running on its own clock. Only the Simulate
        // call in FixedUpdate moves it.
        m_debris_ps.Pause();
    }
    
    private static Vector3 get_random_vector(float r)
    {
        return new Vector3(Random.Range(-r, r), Random.Range(-r, r), Random.Range(-r, r));
    }

    private static Vector3 get_random_up_seperate_vector(float r, float up)
    {
        return new Vector3(Random.Range(-r, r), Random.Range(0.0f, up), Random.Range(-r, r));
    }

    private static Vector3 get_random_no_y_vector(float r)
    {
        return new Vector3(Random.Range(-r, r), 0.0f, Random.Range(-r, r));
    }

    void IPauseListener.NotifyPauseStatus(bool b)
    {
        m_system_paused = b;
    }

    void Awake()
    {
        // A single global instance: it is set here and cleared in OnDestroy, and GetGlobal asserts
        // that it is set.
        g_global = this;
        m_eh = new DORNEMEXReplayEventHandler<ParticleReplayEvent>(20000, new DORNEMEXReplayEventHandler<ParticleReplayEvent>.UserEventHandlerFunc(this.emit_particles));
    }

    private void Start()
    {
        // Constructs a DORNEMEXParticleSystemManager for the debris system with 1024, then
        // registers for pause notices.
        new DORNEMEXParticleSystemManager(this.m_debris_ps, 1024);
        DORNEMEXPauseController.GetGlobal().Register(this);
        this.m_debris_ps.Pause();
    }

    void OnDestroy()
    {
        g_global = null;
    }

    void FixedUpdate()
    {
        if (!m_system_paused)
        {
            // Steps the particles by one fixed timestep, including child systems, without
            // restarting and using a fixed time step.
            this.m_debris_ps.Simulate(Time.fixedDeltaTime, true, false, true);
        }
    }

    public void NotifyCollision(Vector3 p, Vector3 v, Vector3 up, int chunks_to_throw)
    {
        var parameters = new ParticleReplayEvent(p, v, up, chunks_to_throw);
        // Recording the event before emitting lets the replay handler call emit_particles again
        // with the same parameters.
        m_eh.AddEvent(parameters);
        this.emit_particles(parameters);
    }

    public static DORNEMEXCollisionDebrisController GetGlobal()
    {
        DORNEMEXDebug.Assert(g_global != null);
        return g_global;
    }
}
