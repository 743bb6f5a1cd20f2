/*
 * Spawns dirt, grass and dust particles from four Unity particle systems and steps them by hand.
 * Start pauses every system and registers this object for pause notices; each emit helper pauses
 * its system again right after Emit, so the systems advance only through the Simulate calls in
 * FixedUpdate, which are skipped while m_system_paused is true. ThrowGrass, ThrowDirt,
 * ThrowFrontDirtClumps and ThrowFrontDirtCloud turn car position and motion into particle
 * positions and velocities, and ThrowFrontDirtClumps also calls ThrowGrass for each chunk.
 * SetParticleOverrides can swap the materials of the grass and both front systems.
 */
using UnityEngine;

public class DORNEMEXGrassThrowerController : MonoBehaviour, IPauseListener
{
    /// <summary>
    /// Scales the velocity.
    /// </summary>
    private const float VELOCITY_SCALE = 0.75f;

    public ParticleSystem m_dirt_ps;
    public ParticleSystem m_grass_ps;
    public ParticleSystem m_dirt_front_ps;
    public ParticleSystem m_dirt_front_cloud_ps;

    /// <summary>
    /// Fixed upward push added to every ThrowGrass dirt particle before the sum is scaled by
    /// VELOCITY_SCALE, so the 4.5 here becomes 3.375 of lift.
    /// </summary>
    private Vector3 m_dirt_up_v =
        new Vector3(0.0f, 4.5f, 0.0f);

    private Vector3 m_grass_up_v =
        new Vector3(0.0f, 5.5f, 0.0f);

    private Vector3 m_dirt_front_up_v =
        new Vector3(0.0f, 4.75f, 0.0f);

    void Start()
    {
        // All four systems must be assigned in the inspector; reading main on a null reference
        // throws here and stops the rest of Start.
        new DORNEMEXParticleSystemManager(m_dirt_ps, m_dirt_ps.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_grass_ps, m_grass_ps.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_dirt_front_ps, m_dirt_front_ps.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_dirt_front_cloud_ps, m_dirt_front_cloud_ps.main.maxParticles);

        DORNEMEXPauseController.GetGlobal().Register(this);

        // Paused systems do not advance on their own, which leaves FixedUpdate's Simulate calls as
        // the only thing that moves particles.
        m_dirt_ps.Pause();
        m_grass_ps.Pause();
        m_dirt_front_ps.Pause();
        m_dirt_front_cloud_ps.Pause();
    }

    /// <summary>
    /// Written by the pause controller through NotifyPauseStatus and read only by FixedUpdate.
    /// </summary>
    private bool m_system_paused;

    void IPauseListener.NotifyPauseStatus(bool b)
    {
        m_system_paused = b;
    }

    /// <summary>
    /// Perform hotswap.
    /// </summary>
    /// <param name="ps">The particle system to hotswap.</param>
    /// <param name="mat">The new material to swap in.</param>
    void swap_particles_material(ParticleSystem ps, Material mat)
    {
        ParticleSystemRenderer renderer = ps.GetComponent<ParticleSystemRenderer>();
        // Without a ParticleSystemRenderer the swap is silently skipped.
        if (null != renderer)
            renderer.material = mat;
    }

    /// <summary>
    /// Sets particle material overrides.
    /// </summary>
    /// <param name="skid_override">The effects override.</param>
    public void SetParticleOverrides(DORNEMEXTireSkidOverride skid_override)
    {
        // Only the grass and the two front systems can be overridden; m_dirt_ps keeps its
        // material.
        if (skid_override.HasGrassChunkParticleOverride())
        {
            swap_particles_material(m_grass_ps,
                skid_override.GetGrassChunkParticleOverride());
        }

        if (skid_override.HasDirtFrontChunkParticleOverride())
        {
            swap_particles_material(m_dirt_front_ps,
                skid_override.GetDirtFrontChunkParticleOverride());
        }

        if (skid_override.HasDirtFrontCloudChunkParticleOverride())
        {
            swap_particles_material(m_dirt_front_cloud_ps,
                skid_override.GetDirtFrontCloudChunkParticleOverride());
        }
    }


    public void ThrowGrass(Vector3 location, Vector3 forward, float rot_speed, Vector3 velocity)
    {
        // Emits only for strong forward spin above 75 or reverse spin below -22; values from -22
        // to 75 inclusive emit nothing.
        if ((rot_speed > 75.0f) || (rot_speed < -22.0f))
        {
            forward *= -1.0f;
            // With forward already negated, rot_speed 100 gives -forward at its own length and
            // rot_speed -50 gives +0.5 forward.
            forward = forward * (rot_speed / 100.0f);

            // The integer Range excludes its maximum, so this draws -15 to 2; zero or negative
            // counts skip the loop, giving at most 2 dirt particles per call.
            int dirt_count = Random.Range(-15, 3);
            for (int i = 0; i < dirt_count; i++)
            {
                Vector3 vec = forward + m_dirt_up_v
                    + get_random_vector(2.5f) + (velocity * 0.9f);
                emit_single_dirt_particle(location + get_random_vector(0.75f), vec * VELOCITY_SCALE);
            }

            // Draws -10 to 9, so between 0 and 9 grass particles, with about half of the draws
            // emitting none.
            int grass_count = Random.Range(-10, 10);
            for (int i = 0; i < grass_count; i++)
            {
                Vector3 vec = forward + m_grass_up_v
                    + get_random_vector(2.5f) + (velocity * 0.85f);
                emit_single_grass_particle(location + get_random_vector(0.5f), vec * VELOCITY_SCALE);
            }
        }
    }

    public void ThrowDirt(Vector3 p, Vector3 v,
        Vector3 car_x, Vector3 car_y, Vector3 car_z, float av, float lat)
    {
        float abs_av = Mathf.Abs(av);

        // Below 45 nothing is thrown and the t mapping is never reached.
        if (abs_av < 45.0f)
            return;
        // 45 = 0, >= 150 maxed out
        float t = Mathf.Clamp01((abs_av - 45.0f) / (150.0f - 45.0f));

        // For av 97.5, t is 0.5 and init_count 0.3, so the float draw falls in 0.3 to 1.3.
        float init_count = 0.0f + (t * 0.6f);
        // Truncation makes count 0 or 1 for every av, since init_count never exceeds 0.6 and the
        // draw never exceeds 1.6.
        int count = (int)UnityEngine.Random.Range(init_count, init_count + 1.0f);

        // Vertical lift grows with spin magnitude (av 150 adds 7.5 along car_y) while the car_z
        // term keeps av's sign, so reverse spin throws the other way.
        Vector3 dir = v + (lat * car_x) + ((abs_av) * 0.05f * car_y) - (av * car_z);
        float mag = dir.magnitude;

        ParticleSystem.EmitParams ep;

        for (int i = 0; i < count; i++)
        {
            // away from origin
            Vector3 v_lift = UnityEngine.Random.Range(0.1f, 0.4f) * car_y;
            Vector3 v_rand = UnityEngine.Random.Range(0.0f, 1.0f) * car_y
                + 0.25f * mag * UnityEngine.Random.insideUnitSphere;

            ep = new ParticleSystem.EmitParams();
            ep.position = p + v_lift;
            ep.velocity = dir + v_rand;
            ep.startColor = Color.white;
            m_dirt_ps.Emit(ep, 1);
        }
        m_dirt_ps.Pause();
    }

    public void ThrowFrontDirtClumps(bool left, Vector3 location, Transform trans, Vector3 velocity)
    {
        // Left wheels use -1 and right wheels 1; the Range(0, -0.5) draw times this ratio moves a
        // left origin 0 to 0.5 along trans.right and a right origin 0 to 0.5 against it.
        float left_ratio = left ? -1.0f : 1.0f;
        Vector3 front_right_origin = location
            + (trans.forward.normalized * 1.25f)
            + (left_ratio * trans.right.normalized * Random.Range(0.0f, -0.5f));

        // The upper bound is re-drawn on each test, so the number of chunks comes from repeated
        // Range(2, 4) draws of 2 or 3.
        for (int i = 0; i < Random.Range(2, 4); i++)
        {
            float chunk_dist = Random.Range(-1.0f, 5.0f);
            Vector3 chunk_translation = trans.right.normalized * (left_ratio * chunk_dist) * 0.25f;

            // chunk_dist 5 gives 0 and chunk_dist -1 gives 1.2, so chunks set farther along the
            // side get less extra lift.
            float left_to_right = (5.0f - chunk_dist) / 5.0f;
            Vector3 chunk_up_factor = m_dirt_front_up_v * (Random.Range(0.2f, 0.4f) * left_to_right);
            // Each chunk carries 75 to 95 percent of the car velocity.
            Vector3 vel_factor = velocity * Random.Range(VELOCITY_SCALE, 0.95f);

            int dirt_count = Random.Range(3, 9);
            for (int j = 0; j < dirt_count; j++)
            {
                Vector3 vec = chunk_translation + get_random_vector(1.0f)
                    + (m_dirt_front_up_v) + chunk_up_factor + vel_factor;

                emit_single_dirt_front_particle(front_right_origin + get_random_vector(0.25f), vec);
            }

            emit_dirt_front_cloud_explosion_particles(front_right_origin, velocity * 0.85f);

            int grass_count = Random.Range(3, 9);
            for (int j = 0; j < grass_count; j++)
            {
                // rot_speed 100 always passes ThrowGrass's gate, and its scale of 1.0 leaves
                // -trans.forward at full length.
                ThrowGrass(front_right_origin, trans.forward, 100.0f, velocity);
            }
        }
    }

    public void ThrowFrontDirtCloud(bool left, Vector3 location, Transform trans, Vector3 velocity)
    {
        float left_ratio = left ? -1.0f : 1.0f;
        Vector3 front_right_origin = location
            + (trans.forward.normalized * 0.85f)
            + (left_ratio * trans.right.normalized * Random.Range(0.0f, -0.5f));

        // Unlike the clumps, this only emits the small ground-hugging cloud at a shorter forward
        // offset of 0.85.
        emit_dirt_front_cloud_ground_hugging_particles(front_right_origin, velocity * 0.65f);
    }

    void emit_single_dirt_particle(Vector3 p, Vector3 v)
    {
        ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
        ep.position = p;
        ep.velocity = v;
        ep.startColor = Color.white;
        m_dirt_ps.Emit(ep, 1);
        // Re-pausing after Emit keeps the system frozen between FixedUpdate steps.
        m_dirt_ps.Pause();
    }

    void emit_single_grass_particle(Vector3 p, Vector3 v)
    {
        ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
        ep.position = p;
        ep.velocity = v;
        m_grass_ps.Emit(ep, 1);
        m_grass_ps.Pause();
    }

    void emit_single_dirt_front_particle(Vector3 p, Vector3 v)
    {
        ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
        ep.position = p;
        ep.velocity = v;
        ep.startColor = Color.white;
        m_dirt_front_ps.Emit(ep, 1);
        m_dirt_front_ps.Pause();
    }

    private static Vector3 make_random_explosion_position_vector()
    {
        return new Vector3(Random.Range(-0.8f, 0.8f),
            Random.Range(0.0f, 0.6f), Random.Range(-0.8f, 0.8f));
    }

    private static Vector3 make_random_explosion_velocity_vector()
    {
        return new Vector3(Random.Range(-6.5f, 6.5f),
            Random.Range(0.0f, 5.0f), Random.Range(-6.5f, 6.5f));
    }

    private void emit_dirt_front_cloud_explosion_particles(Vector3 p, Vector3 v)
    {
        ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
        ep.startColor = Color.white;
        // Each call adds 25 cloud particles spread up to 0.8 sideways and up to 6.5 in horizontal
        // velocity.
        for (int i = 0; i < 25; i++)
        {
            ep.position = p + make_random_explosion_position_vector();
            ep.velocity = v + make_random_explosion_velocity_vector();
            m_dirt_front_cloud_ps.Emit(ep, 1);
            m_dirt_front_cloud_ps.Pause();
        }
    }

    private static Vector3 make_random_ground_hugging_position_vector()
    {
        return new Vector3(Random.Range(-0.5f, 0.5f),
            Random.Range(0.0f, 0.25f), Random.Range(-0.5f, 0.5f));
    }

    private static Vector3 make_random_ground_hugging_velocity_vector()
    {
        return new Vector3(Random.Range(-2.5f, 2.5f),
            Random.Range(0.0f, 0.5f), Random.Range(-2.5f, 2.5f));
    }

    private void emit_dirt_front_cloud_ground_hugging_particles(Vector3 p, Vector3 v)
    {
        ParticleSystem.EmitParams ep = new ParticleSystem.EmitParams();
        ep.startColor = Color.white;
        // Five particles per call with tighter ranges than the explosion, so the dust stays low
        // and slow.
        for (int i = 0; i < 5; i++)
        {
            ep.position = p + make_random_ground_hugging_position_vector();
            ep.velocity = v + make_random_ground_hugging_velocity_vector();
            m_dirt_front_cloud_ps.Emit(ep, 1);
            m_dirt_front_cloud_ps.Pause();
        }
    }

    void FixedUpdate()
    {
        if (!m_system_paused)
        {
            // Advances by one fixed step including child systems, without restarting, so existing
            // particles continue from where they were.
            m_dirt_ps.Simulate(Time.fixedDeltaTime, true, /* restart */false);
            m_grass_ps.Simulate(Time.fixedDeltaTime, true, /* restart */false);
            m_dirt_front_ps.Simulate(Time.fixedDeltaTime, true, /* restart */false);
            m_dirt_front_cloud_ps.Simulate(Time.fixedDeltaTime, true, /* restart */false);
        }
    }

    /// <summary>
    /// Each axis is uniform in [-r, r], so offsets fill a cube rather than a sphere.
    /// </summary>
    private static Vector3 get_random_vector(float r)
    {
        return new Vector3(Random.Range(-r, r), Random.Range(-r, r), Random.Range(-r, r));
    }
}
