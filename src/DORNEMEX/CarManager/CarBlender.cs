/*
 * Drives the per-car shader state: damage blend weights per damage shape, dirt accumulation and
 * tint, a shake value and animator output, all written into MaterialPropertyBlocks for up to four
 * renderers (three LODs and a shadow). Collisions raise target damage per shape, and
 * DamageFixedUpdate steps the displayed blends toward those targets; in a race outside playback it
 * also records them as replay states. During replay playback, recorded states are copied back
 * instantly and collision damage is ignored. Each frame, BlendsUpdate or SyntheticAnimationUpdate
 * advances animators and shake, then flushes everything to the renderers.
 */
using UnityEngine;

namespace DORNEMEX.CarManager {
    public class CarBlender : MonoBehaviour, ICarCollisionListener {

        /// <summary>
        /// Only the first 16 contacts of a collision are turned into damage.
        /// </summary>
        private const int CONTACT_MAX = 16;
        /// <summary>
        /// Impulses below MIN_FORCE per contact are dropped, and the crush along a sphere's vector
        /// maps linearly from MIN_FORCE (0) to MAX_FORCE (1).
        /// </summary>
        private const float MIN_FORCE = 1000f;
        private const float MAX_FORCE = 28000f;
        /// <summary>
        /// A blend moves at most 0.2 per DamageFixedUpdate call, so going from 0 to 0.9 takes five
        /// calls: 0.2, 0.4, 0.6, 0.8, 0.9.
        /// </summary>
        private const float MAX_BLEND_CHANGE_PER_TICK = 0.2f;
        private const int REPLAY_STATE_MAX = 4096;

        private static readonly int BLEND_WEIGHTS_ID = Shader.PropertyToID("_BlendWeights");
        private static readonly int EXTRA_VERTEX_DATA_ID = Shader.PropertyToID("_ExtraVertexData");
        private static readonly int TRANSPARENCY_ID = Shader.PropertyToID("_EnableClipTransparency");
        private static readonly int GRADIENT_WEIGHTS_ID = Shader.PropertyToID("_DirtGradientWeights");
        private static readonly int ACCUMULATION_ID = Shader.PropertyToID("_DirtAccumulation");
        private static readonly int FILTH_TINT_ID = Shader.PropertyToID("_DirtTint");

        private static readonly int SHAKE_ID = Shader.PropertyToID("_Shake");

        /// <summary>
        /// This is static, so SetDamageMode affects every car at once.
        /// </summary>
        private static PhysType.DamageMode m_damage_mode;

        /// <summary>
        /// The array is indexed by CarLOD, and its slots are filled by get_renderers from renderer
        /// names.
        /// </summary>
        private CarPropertyBlockHandler[] m_pbs = new CarPropertyBlockHandler[4];
        private Rigidbody m_rbody;
        private bool m_transparent;
        /// <summary>
        /// x, y and z hold the light, medium and heavy weights for one shape; the loops here cover
        /// only the first COUNT entries.
        /// </summary>
        private Vector4[] m_blends = new Vector4[(byte)CarDamageShape.COUNT+1];
        /// <summary>
        /// These are the targets that m_blends approaches step by step, or jumps to directly in
        /// update_damage_blends_instantly.
        /// </summary>
        private Vector4[] m_target_damage = new Vector4[(byte)CarDamageShape.COUNT];

        private DORNEMEXReplayStateHandler<ReplayDamage> m_replay_handler;
        private ReplayDamage m_last_replay_blend;
        private bool m_is_replay;
        private bool m_is_race;

        private CarAnimator[] m_animators;
        private bool m_got_renderers;

        /// <summary>
        /// Set whenever the displayed blends change, so DamageFixedUpdate pushes a replay state.
        /// </summary>
        private bool m_dirty_damage_blends;
        /// <summary>
        /// Set while some blend still differs from its target and needs more animation steps.
        /// </summary>
        private bool m_dirty_target_damage;

        private CarBlendSphereSet m_sphere_set;

        private int m_rand_dmg_idx;

        /// <summary>
        /// This collects replay shuttle time while paused; BlendsUpdate uses it as dt once and then
        /// resets it.
        /// </summary>
        private float m_shuttle_dt;

        private FilthSettings m_filth_settings;
        private Vector4 m_filth_gradient_weights;
        private Color m_filth_tint;
        private float m_filth;

        private float m_shake;
        private float m_dshake_dt;
        [SerializeField] private float m_shake_spring = 2500f;
        [SerializeField] private float m_shake_damp = 0.5f;
        [SerializeField, Range(0f, 0.9f)] private float m_bump_frequency = 0.4f;
        [SerializeField, Range(0f, 0.5f)] private float m_bump_multiplier = 0.4f;
        [SerializeField, Range(0f, 20f)] private float m_bump_max = 12f;

        private static bool is_verbose() {
            return false;
        }

        /// <summary>
        /// A compact replay snapshot: three bytes per shape holding the x, y and z weights,
        /// quantized to 0..255; w is dropped.
        /// </summary>
        private class ReplayDamage {
            private readonly byte[] m_damage_weights = new byte[3*(byte)CarDamageShape.COUNT];

            public ReplayDamage(Vector4[] damage_weights) {
                for(CarDamageShape shape = CarDamageShape.REAR_RIGHT; shape < CarDamageShape.COUNT; ++shape) {
                    int k = (byte)shape;
                    m_damage_weights[3*k] = encode(damage_weights[k].x);
                    m_damage_weights[3*k+1] = encode(damage_weights[k].y);
                    m_damage_weights[3*k+2] = encode(damage_weights[k].z);
                }
            }

            public void CopyTo(Vector4[] damage_weights) {
                for(CarDamageShape shape = CarDamageShape.REAR_RIGHT; shape < CarDamageShape.COUNT; ++shape) {
                    int k = (byte)shape;
                    damage_weights[k] = new Vector4(decode(m_damage_weights[3*k]), decode(m_damage_weights[3*k+1]),
                        decode(m_damage_weights[3*k+2]), 0f);
                }
            }

            private byte encode(float f) {
                // Input is clamped to [0,1] and truncated, so 0.5 becomes 127 and decodes back as
                // about 0.498.
                return (byte) (255*Mathf.Clamp01(f));
            }

            private float decode(byte b) {
                return b / 255f;
            }
        }

        public class SyntheticCarPacket {
            public Transform model_xf;
            public Transform wheel_lf_xf;
            public Transform wheel_rf_xf;
            public Transform wheel_lr_xf;
            public Transform wheel_rr_xf;

            public Vector3 velocity;
            public float steering;

            /// <summary>
            /// Builds a physics frame from only a transform's world position and rotation.
            /// </summary>
            private static PhysType.LFrame synthetic_lframe(Transform xf) {
                return new PhysType.LFrame {
                    pos = new CalmeNo.Point3D(xf.position),
                    q = new CalmeNo.Quat(xf.rotation)
                };
            }

            private static PhysType.LWheelPacket synthetic_wp(Transform xf) {
                return new PhysType.LWheelPacket {
                    f = synthetic_lframe(xf)
                };
            }

            /// <summary>
            /// Lets animators run from plain scene transforms; the packet fields not set here keep
            /// their default values.
            /// </summary>
            public PhysType.LCarPacket Convert() {
                return new PhysType.LCarPacket {
                    model_f = synthetic_lframe(model_xf),
                    wheel_lf = synthetic_wp(wheel_lf_xf),
                    wheel_rf = synthetic_wp(wheel_rf_xf),
                    wheel_lr = synthetic_wp(wheel_lr_xf),
                    wheel_rr = synthetic_wp(wheel_rr_xf),
                    velocity = new CalmeNo.Point3D(velocity),
                    steering = steering,
                };
            }
        }

        public class CarPropertyBlockHandler {
            public MeshRenderer renderer;
            public MaterialPropertyBlock pblock;
            public ComputeBuffer extra_buffer;

            public void Apply() {
                renderer.SetPropertyBlock(pblock);
            }
        }

        public static void SetDamageMode(PhysType.DamageMode dm) {
            m_damage_mode = dm;
        }

        /// <summary>
        /// Renderers are looked up lazily on the first call, and LOD slots that have no matching
        /// renderer are skipped.
        /// </summary>
        public void SetDamageBuffer(CarLOD lod, ComputeBuffer buffer) {
            if(!m_got_renderers) {
                get_renderers();
            }

            var pblock = m_pbs[(int)lod];

            if(pblock != null) {
                pblock.extra_buffer = buffer;
                pblock.pblock.SetBuffer(EXTRA_VERTEX_DATA_ID, buffer);
                pblock.Apply();
            }
        }

        /// <summary>
        /// A null array is replaced by an empty one, so the animator loops elsewhere can run
        /// without null checks.
        /// </summary>
        public void SetAnimators(CarAnimator[] animators) {
            if(animators == null) {
                m_animators = new CarAnimator[0];
                return;
            }
            m_animators = animators;
        }

        public void SetBlendSpheres(CarBlendSphereSet sphere_set) {
            m_sphere_set = sphere_set;
        }

        public void SetFilthSettings(FilthSettings filth) {
            m_filth_settings = filth;
        }

        public void SetTransparent(bool b) {
            // In spectator mode, transparency is always forced off.
            if(DORNEMEXGameMaster.GetGlobal().IsSpectatorMode()) {
                b = false;
            }

            m_transparent = b;

            for(int k = 0, kmax = m_pbs.Length; k < kmax; ++k) {
                m_pbs[k].pblock.SetFloat(TRANSPARENCY_ID, b ? 1f : 0f);
                m_pbs[k].Apply();
            }
        }

        public void ResetDamage() {
            for(int k = 0, kmax = m_target_damage.Length; k < kmax; ++k) {
                m_target_damage[k] = Vector4.zero;
            }

            update_damage_blends_instantly();
        }

        /// <summary>
        /// Both dirty flags are raised so the next DamageFixedUpdate keeps animating toward the
        /// copied targets and records a replay state.
        /// </summary>
        public void CopyBlendsFrom(CarBlender src) {
            for(int k = 0; k < (int)CarDamageShape.COUNT; ++k) {
                m_blends[k] = src.m_blends[k];
                m_target_damage[k] = src.m_target_damage[k];
            }

            m_dirty_target_damage = true;
            m_dirty_damage_blends = true;
        }

        public CarPropertyBlockHandler GetCarPropertyBlockHandler(CarLOD lod) {
            return m_pbs[(int)lod];
        }

        /// <summary>
        /// Writes the complete shader state for one renderer: buffer, blends, animator data,
        /// transparency, dirt and shake.
        /// </summary>
        public void SetCarProperties(CarPropertyBlockHandler p) {
            p.pblock.SetBuffer(EXTRA_VERTEX_DATA_ID, p.extra_buffer);
            p.pblock.SetVectorArray(BLEND_WEIGHTS_ID, m_blends);

            for(int k = 0, kmax = m_animators.Length; k < kmax; ++k) {
                m_animators[k].SetAnimation(p.pblock);
            }

            p.pblock.SetFloat(TRANSPARENCY_ID, m_transparent ? 1f : 0f);
            p.pblock.SetVector(GRADIENT_WEIGHTS_ID, m_filth_gradient_weights);
            p.pblock.SetColor(FILTH_TINT_ID, m_filth_tint);

            float accum = 0f;
            if(m_filth_settings != null) {
                // Without filth settings, accumulation stays 0 whatever the car's filth value is.
                accum = m_filth_settings.RemapFilth(m_filth);
            }

            p.pblock.SetFloat(ACCUMULATION_ID, accum);

            p.pblock.SetFloat(SHAKE_ID, m_shake);
        }

        public void DamageFixedUpdate() {
            if(m_dirty_target_damage) {
                update_damage_blends_animation();
            }

            if(m_dirty_damage_blends) {
                // Replay states are recorded only during a race and never while a replay is
                // playing back.
                if(!m_is_replay && m_is_race) {
                    var ps = new ReplayDamage(m_blends);
                    m_replay_handler.PushStateChangeEvent(ps);
                }

                m_dirty_damage_blends = false;
            }
        }

        /// <summary>
        /// A spring pulls m_shake back toward 0 while m_dshake_dt acts as its velocity; random
        /// bumps add kicks, and the result is clamped to [-1,1].
        /// </summary>
        private void update_shake(float speed, float dt) {
            //Simple spring/damper system
            float dt2 = dt*dt;
            var add = -m_shake_spring*m_shake - m_shake_damp*m_dshake_dt;
            m_shake += add*dt2 + m_dshake_dt*dt;
            m_dshake_dt += add*dt;

            float speed_dt = speed*dt;
            // dx is the chance of a bump this step; at speed 30, dt 0.02 and frequency 0.4 it is
            // 0.24.
            float dx = m_bump_frequency*speed_dt;

            if(Mathf.Abs(m_dshake_dt) < m_bump_max && UnityEngine.Random.value <= dx) {
                // The kick is uniform in ±min(multiplier·speed, max); at speed 30 it is
                // ±min(12,12) = ±12.
                float val = Mathf.Min(m_bump_multiplier*speed, m_bump_max);
                float rand = UnityEngine.Random.Range(-val, val);
                m_dshake_dt += rand;
            }

            m_shake = Mathf.Clamp(m_shake, -1f, 1f);
        }

        public void BlendsUpdate(PhysType.LCarPacket cp) {
            //Compute global dt
            float dt;

            // While paused, time advances only by the replay shuttle amount gathered since the
            // last call, so scrubbing still moves the animators.
            if(DORNEMEXPauseController.GetGlobal().IsPaused()) {
                //Apply shuttle dt
                dt = m_shuttle_dt;
                m_shuttle_dt = 0f;
            } else {
                dt = UnityEngine.Time.deltaTime;
            }

            for(int k = 0, kmax = m_animators.Length; k < kmax; ++k) {
                m_animators[k].UpdateAnimation(cp, dt);
            }

            update_shake(CalmeNo.Util.Length(cp.velocity), dt);

            // Filth is taken directly from the physics packet each frame.
            m_filth = cp.filth;

            flush_blends_for_gfx();
        }

        void ICarCollisionListener.NotifyCollision(int car_idx, Rigidbody rb, Collision c) {
            if(m_is_replay) {
                return;
            }

            if(m_damage_mode == PhysType.DamageMode.DMG_OFF) {
                return;
            }

            var world_to_local = transform.worldToLocalMatrix;

            // The impulse is split evenly across the contacts that are used; for example, 8000
            // over 4 contacts gives 2000 each, which passes the MIN_FORCE check.
            int cn = DORNEMEXMath.iMin(CONTACT_MAX, c.contacts.Length);
            var local_imp = c.impulse/cn;
            // The impulse and contact points are moved into car-local space, where the damage
            // spheres are defined.
            local_imp = world_to_local.MultiplyVector(local_imp);

            if(local_imp.sqrMagnitude < MIN_FORCE*MIN_FORCE) {
                return;
            }

            for(int j = 0; j < cn; j++) {
                var local_p = world_to_local.MultiplyPoint(c.contacts[j].point);
                apply_damage(local_p, local_imp);
            }
        }

        public void DebugResetBlends() {
            reset_blends();
            update_damage_blends_instantly();
            flush_blends_for_gfx();
        }

        public float DebugGetBlendForSphere(CarDamageShape shape, CarDamageLevel dmg) {
            return m_blends[(int)shape][(int)dmg];
        }

        public void DebugSetBlendsForSphere(CarDamageShape shape, float light, float medium, float heavy) {
            var shape_idx = (int) shape;

            var target = new Vector4();
            target.x = light;
            target.y = medium;
            target.z = heavy;
            target.w = 0f;

            m_target_damage[shape_idx] = target;
            m_blends[shape_idx] = target;

            flush_blends_for_gfx();
        }

        public void DebugImpactSphere(CarDamageShape impact_shape, float crush) {
            increase_damage_for_shape((int)impact_shape, crush);
            update_damage_blends_instantly();
            flush_blends_for_gfx();
        }

        /// <summary>
        /// The default dt of 0 updates the animators without advancing the shake spring.
        /// </summary>
        public void SyntheticAnimationUpdate(SyntheticCarPacket scp, float dt = 0f) {
            var cp = scp.Convert();

            for(int k = 0, kmax = m_animators.Length; k < kmax; ++k) {
                m_animators[k].UpdateAnimation(cp, dt);
            }

            update_shake(CalmeNo.Util.Length(cp.velocity), dt);

            flush_blends_for_gfx();
        }

        /// <summary>
        /// Two sorted uniform samples cut [0,1] into three parts that add up to 1; with a=0.7 and
        /// b=0.2 the weights are 0.2, 0.5 and 0.3.
        /// </summary>
        public static Vector4 RandomFilthWeights() {
            float a = UnityEngine.Random.Range(0f, 1f);
            float b = UnityEngine.Random.Range(0f, 1f);

            float w1 = Mathf.Min(a, b);
            float w2 = Mathf.Max(a, b) - w1;
            float w3 = 1f - w2 - w1;

            return new Vector4(w1, w2, w3, 0f);
        }

        public static Color GetFilthTint() {
            if(DORNEMEXOptionsHub.GlobalObjectExists()) {
                return DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.filthTint;
            }

            return Color.clear;
        }

        /// <summary>
        /// Collision, race-mode and replay hooks, plus the replay handler, are set up only when a
        /// Rigidbody is found in a parent.
        /// </summary>
        private void Start() {
            m_rbody = GetComponentInParent<Rigidbody>();

            if(m_rbody != null) {
                m_rbody.gameObject.GetComponent<CarCollisionNotifier>().AddListener(this);
                DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += cb_restart_new_race_mode;
                DORNEMEXReplayController.GetGlobal().StatusListener += cb_replay_status_listener;
                DORNEMEXReplayController.GetGlobal().ShuttleListener += cb_replay_shuttle;

                // The handler holds up to 4096 damage states and feeds them back through
                // cb_replay_updater.
                m_replay_handler = new DORNEMEXReplayStateHandler<ReplayDamage>(REPLAY_STATE_MAX, cb_replay_updater);
                reset_blends();
            }

            m_filth_gradient_weights = RandomFilthWeights();
            m_filth = 0f;
            m_filth_tint = GetFilthTint();
        }

        /// <summary>
        /// Names are tested in the order LOD0, LOD1, LOD2, Shadow, so a name that matches several
        /// gets the first one, and a later renderer with the same tag replaces an earlier one.
        /// </summary>
        private void get_renderers() {
            var renderers = GetComponentsInChildren<MeshRenderer>();

            for(int k = 0, kmax = renderers.Length; k < kmax; ++k) {
                var mr = renderers[k];

                if(mr.name.Contains("LOD0")) {
                    var pblock_d = new CarPropertyBlockHandler();
                    pblock_d.renderer = mr;
                    pblock_d.pblock = new MaterialPropertyBlock();
                    m_pbs[(int) CarLOD.LOD0] = pblock_d;
                    
                    continue;
                }

                if(mr.name.Contains("LOD1")) {
                    var pblock_d = new CarPropertyBlockHandler();
                    pblock_d.renderer = mr;
                    pblock_d.pblock = new MaterialPropertyBlock();
                    m_pbs[(int)CarLOD.LOD1] = pblock_d;
                    
                    continue;
                }

                if(mr.name.Contains("LOD2")) {
                    var pblock_d = new CarPropertyBlockHandler();
                    pblock_d.renderer = mr;
                    pblock_d.pblock = new MaterialPropertyBlock();
                    m_pbs[(int)CarLOD.LOD2] = pblock_d;

                    continue;
                }

                if(mr.name.Contains("Shadow")) {
                    var pblock_d = new CarPropertyBlockHandler();
                    pblock_d.renderer = mr;
                    pblock_d.pblock = new MaterialPropertyBlock();
                    m_pbs[(int)CarLOD.SHADOW] = pblock_d;

                    continue;
                }
            }

            m_got_renderers = true;
        }

        private void reset_blends() {
            for(int k = 0; k < (int)CarDamageShape.COUNT; ++k) {
                m_blends[k] = Vector4.zero;
                m_target_damage[k] = Vector4.zero;
            }

            // The blends and targets are both zero, so no animation is pending, but a replay state
            // of the cleared damage is still recorded.
            m_dirty_target_damage = false;
            m_dirty_damage_blends = true;
            m_filth = 0f;
        }

        private void update_damage_blends_animation() {
            bool dirty = false;

            for(CarDamageShape shape = CarDamageShape.REAR_RIGHT; shape < CarDamageShape.COUNT; ++shape) {
                int k = (byte)shape;

                var pre = m_blends[k];
                var target = m_target_damage[k];

                for(int j = 0; j < 3; j++) {
                    float diff = target[j] - pre[j];

                    if(Mathf.Abs(diff) > Mathf.Epsilon) {
                        var delta = Mathf.Clamp(diff, -MAX_BLEND_CHANGE_PER_TICK, MAX_BLEND_CHANGE_PER_TICK);
                        pre[j] += delta;
                        m_dirty_damage_blends = true;
                        dirty = true;
                    }
                }

                m_blends[k] = pre;
            }

            // This stays true as long as any component moved on this call; it becomes false only
            // once every blend has reached its target.
            m_dirty_target_damage = dirty;
        }

        private void update_damage_blends_instantly() {
            for(CarDamageShape shape = CarDamageShape.REAR_RIGHT; shape < CarDamageShape.COUNT; ++shape) {
                int k = (byte)shape;
                m_blends[k] = m_target_damage[k];
            }

            m_dirty_target_damage = false;
            m_dirty_damage_blends = true;
        }

        private void apply_damage(Vector3 p, Vector3 force) {
            var spheres = m_sphere_set.spheres;

            for(int k = 0, kmax = spheres.Length; k < kmax; k++) {
                var sphere = spheres[k];

                // Sphere k corresponds to damage shape k, so a contact damages every shape whose
                // sphere contains it.
                if(!sphere.ContainsPoint(p)) {
                    continue;
                }

                // Only the part of the impulse along the sphere's crush vector counts; df=14500
                // gives a crush of 0.5.
                float df = Mathf.Abs(Vector3.Dot(force, sphere.crushVector));
                float cr = Mathf.Clamp01(Mathf.InverseLerp(MIN_FORCE, MAX_FORCE, df));
                increase_damage_for_shape(k, cr);
            }
        }

        private void increase_damage_for_shape(int shape_idx, float delta) {
            // Any hit adds at least 0.01 damage.
            delta = Mathf.Max(0.01f, delta);
            var target_damage = m_target_damage[shape_idx];

            // A random level (light, medium or heavy) takes the damage; if that would go past 1,
            // the lowest level takes it instead, capped at 1.
            int idx = UnityEngine.Random.Range(0, 3);
            float new_val = target_damage[idx] + delta;

            if(new_val > 1f) {
                //find dmg index that has the lowest value
                idx = 0;
                var low_val = target_damage[0];

                for(int k = 1; k < 3; k++) {
                    var k_val = target_damage[k];
                    if(k_val < low_val) {
                        idx = k;
                        low_val = k_val;
                    }
                }

                new_val = Mathf.Min(low_val + delta, 1f);
            }

            target_damage[idx] = new_val;

            //clamp the other remaining two values if their sum is too much
            float remaining = 1f - new_val;
            float rem_sum = 0f;

            for(int k = 0; k < 3; k++) {
                if(k != idx) {
                    rem_sum += target_damage[k];
                }
            }

            // The other two levels are scaled down so the three sum to at most 1; with
            // (0.5,0.3,0.1), delta 0.4 and idx 0 the result is x=0.9, with y and z scaled by 0.25
            // to 0.075 and 0.025.
            if(rem_sum > remaining) {
                //rescale
                float mult = remaining/rem_sum;

                for(int k = 0; k < 3; k++) {
                    if(k != idx) {
                        target_damage[k] *= mult;
                    }
                }
            }

            m_target_damage[shape_idx] = target_damage;
            m_dirty_target_damage = true;
        }

        private void flush_blends_for_gfx() {
            for(int k = 0, kmax = m_pbs.Length; k < kmax; ++k) {
                var pbs = m_pbs[k];
                SetCarProperties(pbs);
                pbs.Apply();
            }
        }

        private void cb_replay_updater(ReplayDamage b) {
            // The handler can hand over the same state object again; skipping it avoids reapplying
            // identical damage.
            if(ReferenceEquals(b, m_last_replay_blend)) {
                return;
            }

            m_last_replay_blend = b;
            b.CopyTo(m_target_damage);
            update_damage_blends_instantly();
        }

        private void cb_replay_shuttle(float dt) {
            m_shuttle_dt += dt;
        }

        private void cb_restart_new_race_mode(PhysType.RaceMode rm) {
            m_is_race = (rm == PhysType.RaceMode.RM_RACE);
            reset_blends();
        }

        private void cb_replay_status_listener(DORNEMEXReplayController.Mode mode) {
            // On entering playback, damage is cleared and the last replayed state is forgotten, so
            // the first recorded state is applied in full.
            if(mode == DORNEMEXReplayController.Mode.Playback && !m_is_replay) {
                m_is_replay = true;
                m_last_replay_blend = null;
                reset_blends();
            } else if(mode != DORNEMEXReplayController.Mode.Playback) {
                m_is_replay = false;
            }
        }
    }
}
