/*
 * Drives six tire smoke and dirt particle systems. Start wraps each one in a
 * DORNEMEXParticleSystemManager and pauses it, so the systems advance only through FixedUpdate's
 * manual Simulate calls, which stop while the game is paused. The Make methods take a wheel's
 * position and motion, choose how many particles to emit and with what position, velocity, colour
 * and size, then pause the system again. Per-wheel state in m_wi, indexed car*4+wheel, ramps smoke
 * opacity and size while a wheel keeps spewing. SetParticleOverrides replaces renderer materials
 * from a DORNEMEXTireSkidOverride.
 */
using UnityEngine;

public class DORNEMEXTireSmokeController : MonoBehaviour, IPauseListener
{
    /// <summary>
    /// Shader property IDs are looked up once and reused for every property block.
    /// </summary>
    private static readonly int ID_FadeFar = Shader.PropertyToID("_FadeFar");
    private static readonly int ID_FadeNear = Shader.PropertyToID("_FadeNear");

    public ParticleSystem m_big_smoke;
    public ParticleSystem m_big_grass_dirtcloud;
    public ParticleSystem m_big_grass_dirtcloud_residual;
    public ParticleSystem m_big_dirt_dirtcloud_residual;
    public ParticleSystem m_small_dirt_dirtcloud;
    public ParticleSystem m_player_dirt;
    public DORNEMEX.TireParticleSettings m_player_dirt_settings;

    private bool m_system_paused;
    /// <summary>
    /// Smoke fades from alpha 50 for a fresh spew up to fully opaque as the wheel's spew multiplier
    /// reaches 1.
    /// </summary>
    private Color32 START_POOF_COLOR = new Color32(255, 255, 255, 50);
    private Color32 END_POOF_COLOR = new Color32(255, 255, 255, 255);

    private const int MAX_CARS = 64;
    /// <summary>
    /// 64 cars with 4 wheels gives 256 slots; car 0 to 63 and wheel 0 to 3 stay inside the array.
    /// </summary>
    private const int MAX_WHEEL_IDX = MAX_CARS * 4;
    private const float MINIMUM_BIG_SPEW = 0.0f;
    private const float MAXIMUM_BIG_SPEW = 1.0f;
    private const float RESET_BIG_SPEW_T = 2.0f;
    private const int MIN_UPDATES_TO_SKIP = 5;
    private const int MAX_UPDATES_TO_SKIP = 12;
    private const int MIN_UPDATES_TO_DRAW = 20;
    private const int MAX_UPDATES_TO_DRAW = 35;
    private WheelInfo[] m_wi;

    struct WheelInfo
    {
        /// <summary>
        /// Time.time of the wheel's last big spew; a gap of RESET_BIG_SPEW_T or more resets the
        /// multiplier.
        /// </summary>
        public float big_spew_t;
        public float big_spew_multiplier;
        /// <summary>
        /// Counted down by one each fixed step while above zero.
        /// </summary>
        public float long_acc;
    }

    /// <summary>
    /// Distance along the car's forward axis by which grass and dirt clouds are pushed off the
    /// tire.
    /// </summary>
    const float TIRE_OFFSET_OF_PARTICLES = 0.5f;

    private static int get_wheel_idx(int car, int wheel)
    {
        // For example, car 2, wheel 3 maps to slot 11.
        return (car * 4) + wheel;
    }

    /// <summary>
    /// Small horizontal jitter of up to 0.6 with a slight upward lift, added to the emit position.
    /// </summary>
    private static Vector3 make_random_scatter_vector()
    {
        var v = Vector3.zero;
        v.x = Random.Range(-0.6f, 0.6f);
        v.y = Random.Range(0.0f, 0.1f);
        v.z = Random.Range(-0.6f, 0.6f);
        return v;
    }

    private static Vector3 make_random_spread_vector()
    {
        var v = Vector3.zero;
        v.x = Random.Range(-1.8f, 1.8f);
        v.y = Random.Range(0.0f, 0.1f);
        v.z = Random.Range(-1.8f, 1.8f);
        return v;
    }

    private void Start()
    {
        // Starting every wheel's spew time at Start means a wheel spewing within two seconds of
        // Start begins ramping rather than resetting.
        m_wi = new WheelInfo[MAX_WHEEL_IDX];
        for (var i = 0; i < m_wi.Length; ++i)
        {
            m_wi[i].big_spew_t = Time.time;
            m_wi[i].big_spew_multiplier = 0.0f;
        }

        // The managers are not stored; the delegates they add to the global controllers keep them
        // alive.
        new DORNEMEXParticleSystemManager(m_big_smoke, m_big_smoke.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_big_grass_dirtcloud, m_big_grass_dirtcloud.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_big_grass_dirtcloud_residual, m_big_grass_dirtcloud_residual.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_big_dirt_dirtcloud_residual, m_big_dirt_dirtcloud_residual.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_small_dirt_dirtcloud, m_small_dirt_dirtcloud.main.maxParticles);
        new DORNEMEXParticleSystemManager(m_player_dirt, m_player_dirt.main.maxParticles);

        DORNEMEXPauseController.GetGlobal().Register(this);
        // Paused systems do not advance by themselves; FixedUpdate steps them instead.
        m_big_smoke.Pause();
        m_big_grass_dirtcloud.Pause();
        m_big_grass_dirtcloud_residual.Pause();
        m_big_dirt_dirtcloud_residual.Pause();
        m_small_dirt_dirtcloud.Pause();
        m_player_dirt.Pause();

        // set fade distances on large cloud particle system
        {
            var FADE_FAR = 5f;
            var FADE_NEAR = 4.5f;
            var props = new MaterialPropertyBlock();
            props.SetFloat(ID_FadeFar, FADE_FAR);
            props.SetFloat(ID_FadeNear, FADE_NEAR);
            // Only the big dirt residual renderer gets a fade of 4.5 to 5; the player cloud gets
            // 0.5 to 1 through set_fade.
            m_big_dirt_dirtcloud_residual.GetComponent<ParticleSystemRenderer>().SetPropertyBlock(props);

            // also on the player's dirt cloud
            set_fade(m_player_dirt, 1f, 0.5f);
        }
    }

    private static void set_fade(ParticleSystem ps, float far, float near)
    {
        var props = new MaterialPropertyBlock();
        props.SetFloat(ID_FadeFar, far);
        props.SetFloat(ID_FadeNear, near);
        ps.GetComponent<ParticleSystemRenderer>().SetPropertyBlock(props);
    }

    void IPauseListener.NotifyPauseStatus(bool b)
    {
        m_system_paused = b;
    }

    private void FixedUpdate()
    {
        for (var i = 0; i < m_wi.Length; ++i)
        {
            if (m_wi[i].long_acc > 0)
            {
                m_wi[i].long_acc = m_wi[i].long_acc - 1;
            }
        }

        if (!m_system_paused)
        {
            // Arguments are step, include children, do not restart, use fixed time step; this is
            // the only place these systems advance.
            m_big_smoke.Simulate(Time.fixedDeltaTime, true, false, true);
            m_big_grass_dirtcloud.Simulate(Time.fixedDeltaTime, true, false, true);
            m_big_grass_dirtcloud_residual.Simulate(Time.fixedDeltaTime, true, false, true);
            m_big_dirt_dirtcloud_residual.Simulate(Time.fixedDeltaTime, true, false, true);
            m_small_dirt_dirtcloud.Simulate(Time.fixedDeltaTime, true, false, true);
            m_player_dirt.Simulate(Time.fixedDeltaTime, true, false, true);
        }
    }

    /// <summary>
    /// A system without a renderer component is left unchanged.
    /// </summary>
    private void swap_particles_material(ParticleSystem ps, Material mat)
    {
        var mr = ps.GetComponent<ParticleSystemRenderer>();

        if (mr != null)
        {
            mr.material = mat;
        }
    }

    public void SetParticleOverrides(DORNEMEXTireSkidOverride skid_override)
    {
        if (skid_override.HasBigSmokeParticleOverride())
        {
            swap_particles_material(m_big_smoke, skid_override.GetBigSmokeParticleOverride());
        }

        if (skid_override.HasBigGrassDirtCloudParticleOverride())
        {
            swap_particles_material(m_big_grass_dirtcloud, skid_override.GetBigGrassDirtCloudParticleOverride());
        }

        if (skid_override.HasBigGrassDirtCloudResidualParticleOverride())
        {
            swap_particles_material(m_big_grass_dirtcloud_residual, skid_override.GetBigGrassDirtCloudResidualParticleOverride());
        }

        // The big dirt material is applied to both the big and the small dirt cloud systems.
        if (skid_override.HasBigDirtCloudResidualParticleOverride())
        {
            var matoverride = skid_override.GetBigDirtCloudResidualParticleOverride();
            swap_particles_material(m_big_dirt_dirtcloud_residual, matoverride);
            swap_particles_material(m_small_dirt_dirtcloud, matoverride);
        }

        if (skid_override.HasPlayerDirtParticleOverride())
        {
            swap_particles_material(m_player_dirt, skid_override.GetPlayerDirtParticleOverride());
        }
    }

    public void MakeTireSmoke(Vector3 p, Vector3 v, int car, int wheel, bool burnout)
    {
        // Inherited velocity is cut to 60% and given a small upward push before random spread is
        // added.
        v *= 0.6f;
        v.y += 0.15f;

        var wheel_idx = get_wheel_idx(car, wheel);
        // Each call within two seconds of the last adds 0.02, so 50 steady calls reach the cap of
        // 1, giving alpha 255 and size 2; a gap of two seconds or more drops it to 0.
        if (Time.time - m_wi[wheel_idx].big_spew_t < RESET_BIG_SPEW_T)
        {
            m_wi[wheel_idx].big_spew_multiplier += 0.02f;
            if (m_wi[wheel_idx].big_spew_multiplier > 1.0f)
            {
                m_wi[wheel_idx].big_spew_multiplier = 1.0f;
            }
        }
        else
        {
            m_wi[wheel_idx].big_spew_multiplier = 0;
        }
        m_wi[wheel_idx].big_spew_t = Time.time;

        // A burnout emits three smoke particles per call instead of one.
        var num = burnout ? 3 : 1;

        for (var i = 0; i < num; ++i)
        {
            var emitParams = default(ParticleSystem.EmitParams);
            emitParams.position = p + make_random_scatter_vector();
            emitParams.velocity = v + make_random_spread_vector();
            emitParams.startColor = Color32.Lerp(START_POOF_COLOR, END_POOF_COLOR, m_wi[wheel_idx].big_spew_multiplier);
            emitParams.startSize = Mathf.Lerp(1f, 2f, m_wi[wheel_idx].big_spew_multiplier);

            m_big_smoke.Emit(emitParams, 1);
        }

        // Emit can leave the system running, so it is paused again to keep FixedUpdate its only
        // driver.
        m_big_smoke.Pause();
    }

    private static Vector3 make_random_scatter_for_dirt_vector()
    {
        var v = Vector3.zero;
        v.x = Random.Range(-0.25f, 0.25f);
        v.y = Random.Range(-0.8f, -0.4f);
        v.z = Random.Range(-0.25f, 0.25f);
        return v;
    }

    private static Vector3 make_random_spread_for_dirt_vector()
    {
        var v = Vector3.zero;
        v.x = Random.Range(-2.8f, 2.8f);
        v.y = Random.Range(0.0f, 0.5f);
        v.z = Random.Range(-2.8f, 2.8f);
        return v;
    }

    /// <summary>
    /// Scatter pushes the start point 0.7 to 1.4 below the contact point.
    /// </summary>
    private static Vector3 make_random_scatter_for_dirt_track_vector()
    {
        var v = Vector3.zero;
        v.x = Random.Range(-0.25f, 0.25f);
        v.y = Random.Range(-1.4f, -0.7f);
        v.z = Random.Range(-0.25f, 0.25f);
        return v;
    }

    private static Vector3 make_random_spread_for_dirt_track_vector()
    {
        var v = Vector3.zero;
        v.x = Random.Range(-2.8f, 2.8f);
        v.y = Random.Range(0.0f, 0.25f);
        v.z = Random.Range(-2.8f, 2.8f);
        return v;
    }

    /// <summary>
    /// Spews only when wheel spin is above 75 or below -22; wheels 0 and 1 then pass 20% of the
    /// time and the rest 85%, followed by a 40% roll to emit.
    /// </summary>
    public void MakeTireGrassDirtCloud(Vector3 p, Vector3 v, int car, int wheel, float rot_speed, Vector3 car_basis_z)
    {
        var spew_limit = 75f;
        var not_spew_limit = -22f;
        if (rot_speed > spew_limit || rot_speed < not_spew_limit)
        {
            var chance_to_spew = 0.85f;
            if (wheel < 2)
            {
                chance_to_spew = 0.2f;
            }
            if (Random.Range(0f, 1f) < chance_to_spew)
            {
                var wheel_idx = get_wheel_idx(car, wheel);

                v *= 0.8f;
                v.y += 0.5f;
                // Adds a kick along the car's forward axis against the spin, e.g. rot_speed 100
                // adds -2 times car_basis_z.
                v += car_basis_z * rot_speed * -0.02f;

                if (Random.Range(0f, 1f) < 0.4f)
                {
                    if (Time.time - m_wi[wheel_idx].big_spew_t < RESET_BIG_SPEW_T)
                    {
                        m_wi[wheel_idx].big_spew_multiplier += 0.02f;
                        if (m_wi[wheel_idx].big_spew_multiplier > 1.0f)
                        {
                            m_wi[wheel_idx].big_spew_multiplier = 1.0f;
                        }
                    }
                    else
                    {
                        m_wi[wheel_idx].big_spew_multiplier = 0;
                    }
                    m_wi[wheel_idx].big_spew_t = Time.time;

                    var emitParams = default(ParticleSystem.EmitParams);
                    // The start point is shifted half a unit forward for positive spin and
                    // backward for negative spin.
                    emitParams.position = p + make_random_scatter_for_dirt_vector() +
                        (rot_speed > 0.0f ? car_basis_z * TIRE_OFFSET_OF_PARTICLES : car_basis_z * -TIRE_OFFSET_OF_PARTICLES);
                    emitParams.velocity = v + make_random_spread_for_dirt_vector();
                    emitParams.startColor = Color32.Lerp(START_POOF_COLOR, END_POOF_COLOR, m_wi[wheel_idx].big_spew_multiplier);
                    emitParams.startSize = Mathf.Lerp(1f, 2f, m_wi[wheel_idx].big_spew_multiplier);

                    // The int overload of Random.Range excludes its maximum, so each system gets 1
                    // to 5 particles.
                    m_big_grass_dirtcloud.Emit(emitParams, Random.Range(1, 6));
                    m_big_grass_dirtcloud.Pause();

                    m_big_grass_dirtcloud_residual.Emit(emitParams, Random.Range(1, 6));
                    m_big_grass_dirtcloud_residual.Pause();
                }
            }
        }
    }

    public void MakeBigDirtCloud(Vector3 p, Vector3 car_y, Vector3 car_z, float av, bool burnout)
    {
        var abs_av = Mathf.Abs(av);

        // Below an angular speed of 30 nothing is emitted.
        if (abs_av < 30.0f)
        {
            return;
        }

        // The 30 to 100 speed range is mapped onto 3 to 6 particles per second, tripled for
        // burnout.
        var chance_to_spew = DORNEMEXMath.Map(30.0f, 100.0f, 3.0f, 6.0f, abs_av);
        if (burnout)
        {
            chance_to_spew *= 3f;
        }
        var chance_to_spew_dt = chance_to_spew * Time.deltaTime;
        // Truncating a random value in the range from x to x+1 yields about x particles per frame
        // on average; e.g. 4.5 per second at a 0.02 s frame gives 0.09, so roughly one frame in
        // eleven emits one.
        var spew_amt = (int) Random.Range(chance_to_spew_dt, chance_to_spew_dt + 1.0f);
        var max_spew_dir = car_z * (-av * 0.1f);
        var max_spew_len = max_spew_dir.magnitude;

        for (var i = 0; i < spew_amt; ++i)
        {
            var v = Random.Range(0.0f, 1.0f) * car_y;
            // Sideways spread grows with spin: its radius is 0.1 times |av|*0.1 times the length
            // of car_z.
            v += 0.1f * max_spew_len * Random.insideUnitSphere;

            var emitParams = default(ParticleSystem.EmitParams);
            emitParams.position = p;
            emitParams.velocity = v;
            emitParams.startColor = Color.white;

            m_big_dirt_dirtcloud_residual.Emit(emitParams, 1);
        }

        m_big_dirt_dirtcloud_residual.Pause();
    }

    /// <summary>
    /// Same per-frame scheme as MakeBigDirtCloud, but starting at speed 50 and mapping onto 6 to 12
    /// per second, with upward velocity only.
    /// </summary>
    public void MakeSmallDirtCloud(Vector3 p, Vector3 car_y, float av, bool burnout)
    {
        const float MINIMUM = 50.0f;
        const float MAXIMUM = 100.0f;
        var abs_av = Mathf.Abs(av);

        if (abs_av < MINIMUM)
        {
            return;
        }

        var chance_to_spew = DORNEMEXMath.Map(MINIMUM, MAXIMUM, 6.0f, 12.0f, abs_av);
        if (burnout)
        {
            chance_to_spew *= 3;
        }
        var chance_to_spew_dt = chance_to_spew * Time.deltaTime;
        var spew_amt = (int) Random.Range(chance_to_spew_dt, chance_to_spew_dt + 1.0f);

        for (var i = 0; i < spew_amt; ++i)
        {
            var emitParams = default(ParticleSystem.EmitParams);
            emitParams.position = p;
            emitParams.velocity = Random.Range(0.0f, 4.0f) * car_y;
            emitParams.startColor = Color.white;

            m_small_dirt_dirtcloud.Emit(emitParams, 1);
        }

        m_small_dirt_dirtcloud.Pause();
    }

    public void MakePlayerDirtCloud(Vector3 p, Vector3 cx, Vector3 cy, Vector3 cz, Vector3 cv, float av, bool rear)
    {
        var settings = m_player_dirt_settings;
        var abs_av = Mathf.Abs(av);

        if (abs_av < settings.angular_velocity_threshold)
        {
            return;
        }

        // cloudiness runs from 0 at the threshold to 1 at max_angular_velocity; the Clamp01 keeps
        // the count from going past max_particles.
        var cloudiness = Mathf.InverseLerp(settings.angular_velocity_threshold, settings.max_angular_velocity, abs_av);
        // The deltaTime*60 factor scales the count so that at 60 fps each frame emits the lerped
        // number of particles.
        var chance_to_spew = Time.deltaTime * 60.0f * Mathf.Lerp(settings.min_particles, settings.max_particles, Mathf.Clamp01(cloudiness));
        var spew_amt = (int) Random.Range(chance_to_spew, chance_to_spew + 1.0f);
        // Each particle starts one step back along the car's velocity, so together they cover the
        // distance moved this frame; e.g. at 1/60 s and 3 particles each step is cv/180.
        var iterate = cv * (-Time.deltaTime / Mathf.Max(chance_to_spew, 1));
        // Rear wheels raise the start point 0.25 along cy and others 0.1.
        var start = p + (rear ? 0.25f : 0.1f) * cy;

        for (var i = 0; i < spew_amt; ++i)
        {
            var displacement = Random.insideUnitSphere * settings.random_displacement;

            var emitParams = default(ParticleSystem.EmitParams);
            emitParams.position = start + displacement;
            emitParams.velocity = Vector3.zero;
            emitParams.startColor = Color.white;

            m_player_dirt.Emit(emitParams, 1);

            start += iterate;
        }

        m_player_dirt.Pause();
    }
}
