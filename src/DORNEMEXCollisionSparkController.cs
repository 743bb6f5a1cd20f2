/*
 * Global spark emitter that drives four particle systems: line, boosh, grind and car-on-car boosh.
 * The collision notice methods roll random counts, offsets and velocities scaled by the impact
 * speed. Each particle is stored as a replay event and emitted through the same handler that
 * replays it. When the replay controller shuttles, a 0.1 s window suppresses every emission
 * through that handler, both live and replayed, and Update counts the window down.
 */
using UnityEngine;

public class DORNEMEXCollisionSparkController : MonoBehaviour
{
    static DORNEMEXCollisionSparkController g_global;

    public ParticleSystem m_line_spark_ps;
    public ParticleSystem m_boosh_spark_ps;
    public ParticleSystem m_grind_spark_ps;
    public ParticleSystem m_car_on_car_boosh_spark_ps;

    const float SPARK_SKIP_T = 0.1f;

    /// <summary>
    /// Seconds left in the suppression window. While it is above zero, replay_event_handler emits
    /// nothing.
    /// </summary>
    float replay_shuttling_skip_sparks_t;

    enum ParticleType : byte
    {
        LINE,
        BOOSH,
        GRIND,
        CAR_ON_CAR_BOOSH
    }

    class ParticleReplayEvent
    {
        public ParticleType type;
        public Vector3 p;
        public Vector3 v;

        public ParticleReplayEvent(ParticleType part_type, Vector3 point, Vector3 velocity)
        {
            this.type = part_type;
            this.p = point;
            this.v = velocity;
        }
    }

    DORNEMEXReplayEventHandler<ParticleReplayEvent> m_eh;

    /// <summary>
    /// The only path to the particle systems: live notices call it directly and the replay handler
    /// calls it back.
    /// </summary>
    void replay_event_handler(ParticleReplayEvent e)
    {
        if (this.replay_shuttling_skip_sparks_t > 0.0f)
        {
            return;
        }
        switch (e.type)
        {
            case ParticleType.LINE:
                this.emit_single_line_particle(e.p, e.v);
                break;

            case ParticleType.BOOSH:
                this.emit_single_boosh_particle(e.p, e.v);
                break;

            case ParticleType.GRIND:
                this.emit_single_grind_particle(e.p, e.v);
                break;

            case ParticleType.CAR_ON_CAR_BOOSH:
                this.emit_single_car_on_car_boosh_particle(e.p, e.v);
                break;

            default:
                break;
        }
    }

    private static Vector3 get_random_vector(float r)
    {
        return new Vector3(Random.Range(-r, r), Random.Range(-r, r), Random.Range(-r, r));
    }

    /// <summary>
    /// Pushes each component out to at least min in size while keeping its sign, with zero going to
    /// +min. Example with min 1.5: 0.4 becomes 1.5, -0.9 becomes -1.5, and 3.0 is unchanged.
    /// </summary>
    private static Vector3 get_random_vector_with_minimum(float min, float r)
    {
        var v = new Vector3(Random.Range(-r, r), Random.Range(-r, r), Random.Range(-r, r));

        if (v.x < 0.0f && v.x > -min)
        {
            v.x = -min;
        }
        else if (v.x >= 0.0f && v.x < min)
        {
            v.x = min;
        }

        if (v.y < 0.0f && v.y > -min)
        {
            v.y = -min;
        }
        else if (v.y >= 0.0f && v.y < min)
        {
            v.y = min;
        }

        if (v.z < 0.0f && v.z > -min)
        {
            v.z = -min;
        }
        else if (v.z >= 0.0f && v.z < min)
        {
            v.z = min;
        }

        return v;
    }

    private void emit_single_line_particle(Vector3 p, Vector3 v)
    {
        var emitParams = new ParticleSystem.EmitParams();
        emitParams.position = p;
        emitParams.velocity = v;
        this.m_line_spark_ps.Emit(emitParams, 1);
    }

    private void emit_single_boosh_particle(Vector3 p, Vector3 v)
    {
        var emitParams = new ParticleSystem.EmitParams();
        emitParams.position = p;
        emitParams.velocity = v;
        this.m_boosh_spark_ps.Emit(emitParams, 1);
    }
    private void emit_single_grind_particle(Vector3 p, Vector3 v)
    {
        var emitParams = new ParticleSystem.EmitParams();
        emitParams.position = p;
        emitParams.velocity = v;
        this.m_grind_spark_ps.Emit(emitParams, 1);
    }

    private void emit_single_car_on_car_boosh_particle(Vector3 p, Vector3 v)
    {
        var emitParams = new ParticleSystem.EmitParams();
        emitParams.position = p;
        emitParams.velocity = v;
        this.m_car_on_car_boosh_spark_ps.Emit(emitParams, 1);
    }

    void Awake()
    {
        g_global = this;
        // Creates the replay event handler with 5*100000 and replay_event_handler as the callback.
        m_eh = new DORNEMEXReplayEventHandler<ParticleReplayEvent>(5*100000, new DORNEMEXReplayEventHandler<ParticleReplayEvent>.UserEventHandlerFunc(this.replay_event_handler));
    }
    
    /// <summary>
    /// The shuttle step is ignored, and each shuttle notice restarts the full suppression window.
    /// </summary>
    void notify_replay_shuttle(float dt)
    {
        this.replay_shuttling_skip_sparks_t = SPARK_SKIP_T;
    }

    // Use this for initialization
    void Start()
    {
        new DORNEMEXParticleSystemManager(this.m_line_spark_ps, 128);
        new DORNEMEXParticleSystemManager(this.m_boosh_spark_ps, 128);
        new DORNEMEXParticleSystemManager(this.m_grind_spark_ps, 128);
        new DORNEMEXParticleSystemManager(this.m_car_on_car_boosh_spark_ps, 128);
        // Subscribes to the replay controller's shuttle notices.
        DORNEMEXReplayController.GetGlobal().ShuttleListener += notify_replay_shuttle;
    }

    void Update()
    {
        if (this.replay_shuttling_skip_sparks_t > 0.0f)
        {
            // Counts down with frame time and clamps at zero, so the window ends within a frame of
            // expiring.
            this.replay_shuttling_skip_sparks_t -= Time.deltaTime;
            if (this.replay_shuttling_skip_sparks_t <= 0.0f)
            {
                this.replay_shuttling_skip_sparks_t = 0.0f;
            }
        }
    }

    void OnDestroy()
    {
        g_global = null;
    }

    public void NotifyCarOnCarCollision(Vector3 p, Vector3 v, bool big_spark, Vector3 up, Vector3 forward)
    {
        // Both chances come from the speed through DORNEMEXMath.Map, with 17 to 27 mapped to 0 to
        // 1 for grind sparks and 14 to 23 for boosh sparks.
        float g_chance = DORNEMEXMath.Map(17.0f, 27.0f, 0.0f, 1.0f, v.magnitude);
        float b_chance = DORNEMEXMath.Map(14.0f, 23.0f, 0.0f, 1.0f, v.magnitude);
        

        if (Random.Range(0.0f, 1.0f) < g_chance)
        {
            // The integer Random.Range bound is rolled again each pass and returns -2 to 1. The
            // loop therefore emits one grind particle with a chance of 1 in 4, and never more.
            for (int i = 0; i < Random.Range(-2, 2); ++i)
            {
                // The range bounds are both negative, so the particle is placed 0.25 to 0.75 units
                // below and behind the contact.
                var pe = p + get_random_vector(0.3f) + up * Random.Range(-0.25f, -0.75f) + forward * Random.Range(-0.25f, -0.75f);
                var ve = v * Random.Range(0.75f, 1.15f) + get_random_vector(0.5f);
                var parameters = new ParticleReplayEvent(ParticleType.GRIND, pe, ve);
                m_eh.AddEvent(parameters);
                this.replay_event_handler(parameters);
            }
            // The bound here returns -2 to 2 on each pass, so this loop emits a second particle
            // only if two successive rolls allow it, giving 0, 1 or 2 particles.
            for (int i = 0; i < Random.Range(-2, 3); ++i)
            {
                var pe = p;
                var ve = v + get_random_vector(0.3f);
                var parameters = new ParticleReplayEvent(ParticleType.GRIND, pe, ve);
                m_eh.AddEvent(parameters);
                this.replay_event_handler(parameters);
            }

            // A big spark can only happen here inside the grind roll, unlike in NotifyCollision.
            if (big_spark)
            {
                if (Random.Range(0.0f, 1.0f) < b_chance)
                {
                    var pe = p + get_random_vector(0.5f) + up*Random.Range(-0.125f, -0.4f);
                    var ve = v + get_random_vector(1.5f);
                    var parameters = new ParticleReplayEvent(ParticleType.CAR_ON_CAR_BOOSH, pe, ve);
                    m_eh.AddEvent(parameters);
                    this.replay_event_handler(parameters);
                }
            }
        }
    }

    public void NotifyCollision(Vector3 p, Vector3 v, bool ground_based, bool big_spark, Vector3 up, Vector3 forward)
    {
        float normal_chance = DORNEMEXMath.Map(17.0f, 27.0f, 0.0f, 1.0f, v.magnitude);
        float big_spark_chance = DORNEMEXMath.Map(14.0f, 23.0f, 0.0f, 1.0f, v.magnitude);

        if (Random.Range(0.0f, 1.0f) < normal_chance)
        {
            // The integer roll is 2 to 6, scaled down by the chance. For example, a roll of 5 with
            // a chance of 0.5 gives 2 line sparks.
            int normal_num_to_emit = (int)(Random.Range(2, 7) * normal_chance);
            var num_to_emit_linear = Random.Range(0, 3);
            // The bound is rolled on each pass and returns -1 to 2, so this emits one grind spark
            // half the time and a second one a quarter of the time.
            for (int i = 0; i < Random.Range(-1, 3); ++i)
            {
                var pe = p + get_random_vector(0.4f);
                var ve = v * Random.Range(0.75f, 1.15f) + get_random_vector(0.5f) + up * Random.Range(0.0f, 4.0f);
                var parameters = new ParticleReplayEvent(ParticleType.GRIND, pe, ve);
                m_eh.AddEvent(parameters);
                this.replay_event_handler(parameters);
            }

            for (int i = 0; i < normal_num_to_emit; ++i)
            {
                var pe = p;
                var ve = v;
                if (!ground_based)
                {
                    pe += up * Random.Range(-0.3f, 0.25f);
                    pe += forward * Random.Range(-0.2f, 0.2f);

                    ve += get_random_vector(1.5f);

                    // The first num_to_emit_linear (0 to 2) wall sparks are also thrown down along
                    // -up and raised by 0.1 times that speed.
                    if (i < num_to_emit_linear)
                    {
                        var ve_main = Random.Range(0.0f, 3.0f);
                        ve += up * (-ve_main);
                        pe += up * (SPARK_SKIP_T * ve_main);
                    }
                }
                else
                {
                    // Ground sparks get only small velocity scatter and almost no position
                    // scatter.
                    ve += get_random_vector(1.25f);
                    pe += get_random_vector(0.05f);
                }
                var parameters = new ParticleReplayEvent(ParticleType.LINE, pe, ve);
                m_eh.AddEvent(parameters);
                this.replay_event_handler(parameters);
            }
        }

        // The big spark roll does not depend on the normal spark roll above.
        if (big_spark)
        {
            if (Random.Range(0.0f, 1.0f) < big_spark_chance)
            {
                // The integer roll is 5 to 9, scaled by the chance.
                var big_spark_num_to_emit = (int)(Random.Range(5, 10) * big_spark_chance);

                for (int i = 0; i < big_spark_num_to_emit; ++i)
                {
                    // Boosh sparks appear 0.5 to 1 unit ahead along the car's forward axis, and
                    // each velocity axis is pushed to at least 1.5.
                    var pe = p + get_random_vector(0.25f) + forward * Random.Range(0.5f, 1.0f);
                    var ve = v + get_random_vector_with_minimum(1.5f, 5.0f);
                    var parameters = new ParticleReplayEvent(ParticleType.BOOSH, pe, ve);
                    m_eh.AddEvent(parameters);
                    this.replay_event_handler(parameters);
                }
            }
        }
    }

    public static DORNEMEXCollisionSparkController GetGlobal()
    {
        DORNEMEXDebug.Assert(g_global != null);
        return g_global;
    }
}
