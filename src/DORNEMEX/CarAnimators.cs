/*
 * Implements the animator contract three ways: a no-op, a randomised head turn and bob driven by
 * steering and sideways velocity, and suspension and steering morph weights taken from wheel poses
 * relative to the car body. Init accepts the data only when its type matches the animator. Clone
 * of the head and suspension animators returns a fresh instance with zeroed state. Each frame,
 * UpdateAnimation advances the state from a physics packet and SetAnimation writes it into a
 * property block.
 */
using UnityEngine;
using DORNEMEX.CarManager;

namespace DORNEMEX
{
    public class NullCarAnimator : CarAnimator
    {
        bool CarAnimator.Init(CarAnimatorData anim_data) { return true; }
        /// <summary>
        /// Holds no state, so the same instance can be shared.
        /// </summary>
        CarAnimator CarAnimator.Clone() { return this; }

        void CarAnimator.UpdateAnimation(PhysType.LCarPacket cp, float dt) { }
        void CarAnimator.SetAnimation(MaterialPropertyBlock mpb) { }
    }

    public class MorphingHeadAnimator : CarAnimator
    {
        private static readonly int HEAD_ANIM_PARAMS = Shader.PropertyToID("_HeadAnimParams");

        /// <summary>
        /// Head state: turn in -1..1, bob in 0..0.5, turn speed in -8..8, and a random turn offset
        /// rerolled every 1.5 to 3 seconds.
        /// </summary>
        private float m_turn_speed;
        private float m_turn_next_offset_t;
        private float m_turn_offset;
        private float m_turn;
        private float m_bob;

        bool CarAnimator.Init(CarAnimatorData anim_data) {
            return anim_data.type == CarAnimatorType.MorphingHead;
        }

        CarAnimator CarAnimator.Clone()
        {
            return new MorphingHeadAnimator();
        }

        void CarAnimator.UpdateAnimation(PhysType.LCarPacket cp, float dt)
        {
            // Timers and rate limits use the absolute dt, while the turn and bob integration below
            // uses the signed dt.
            var abs_dt = Mathf.Abs(dt);

            m_turn_next_offset_t -= abs_dt;
            if (m_turn_next_offset_t <= 0)
            {
                m_turn_offset = UnityEngine.Random.Range(-0.2f, 0.2f);
                m_turn_next_offset_t = UnityEngine.Random.Range(1.5f, 3.0f);
            }

            var q = cp.model_f.q.Convert();
            var velocity = cp.velocity.Convert();
            var right = q * Vector3.right;
            var wheel_pos = cp.steering;
            // Maps the 0..1 steering value to -1..1; for example, 0.75 gives 0.5.
            var steering = 2.0f * wheel_pos - 1;

            var mps = velocity.magnitude;

            float desired_turn;
            // Below this speed the head follows steering alone; above it, it mostly follows the
            // sideways share of velocity.
            if (mps < 4.4444447f)
            {
                desired_turn = steering + m_turn_offset;
            }
            else
            {
                var projected_speed = Vector3.Dot(right, velocity);
                // Sideways fraction of velocity in -1..1; for example, 10 m/s with 5 m/s to the
                // right gives 0.5, and with steering 0.2 and offset 0 the target is 0.375 + 0.05 =
                // 0.425.
                var off_axis_scale = projected_speed / mps; // slightly faster than normalize
                desired_turn = 0.75f * off_axis_scale + 0.25f * steering + m_turn_offset;
            }

            var turn_delta = (desired_turn - m_turn);
            // The target speed grows with the square root of the gap, so the head eases in; for
            // example, a gap of 0.1 gives sqrt(4) = 2 per second, and the speed itself may change
            // by at most 20 per second.
            var desired_speed = Mathf.Sign(turn_delta) * Mathf.Sqrt(40.0f * Mathf.Abs(turn_delta));
            var delta_speed = desired_speed - m_turn_speed;
            var max_delta = abs_dt * 20;
            m_turn_speed += Mathf.Clamp(delta_speed, -max_delta, max_delta);
            m_turn_speed = Mathf.Clamp(m_turn_speed, -8.0f, 8.0f);

            var delta_turn = dt * (m_turn_speed);
            // Bob is a random walk, clamped below to 0..0.5.
            var delta_bob = dt * UnityEngine.Random.Range(-15.0f, 15.0f);

            m_turn = Mathf.Clamp(m_turn + delta_turn, -1.0f, 1.0f);
            m_bob = Mathf.Clamp(m_bob + delta_bob, 0.0f, 0.5f);
        }

        void CarAnimator.SetAnimation(MaterialPropertyBlock mpb)
        {
            // Packs turn into x and bob into y.
            mpb.SetVector(HEAD_ANIM_PARAMS, new Vector4(m_turn, m_bob, 0, 0));
        }
    }

    public class MorphingSuspensionAnimator : CarAnimator
    {
        /// <summary>
        /// Wheel height in car space that maps to a suspension weight of 1.
        /// </summary>
        private const float REF_SUSPENSION_DELTA_Y = 0.05715f;
        private const float REF_STEER_ANGLE = 30f;

        /// <summary>
        /// Offset of a unit right vector after turning 30 degrees about up; it serves as the
        /// full-steer reference for each direction.
        /// </summary>
        private static readonly Vector3 REF_STEER_LEFT_DELTA = calc_reference_steer_delta(-REF_STEER_ANGLE);
        private static readonly Vector3 REF_STEER_RIGHT_DELTA = calc_reference_steer_delta(REF_STEER_ANGLE);

        private static readonly int ANIM_BLEND_WEIGHTS_ID = Shader.PropertyToID("_AnimBlendWeights");

        /// <summary>
        /// Six blend weights; set_suspension writes each suspension shape at its enum value, and
        /// index 4 holds steering.
        /// </summary>
        private float[] m_weights;

        public MorphingSuspensionAnimator()
        {
            m_weights = new float[6];
        }

        bool CarAnimator.Init(CarAnimatorData anim_data) {
            return anim_data.type == CarAnimatorType.MorphingSuspension;
        }
        CarAnimator CarAnimator.Clone() {
            return new MorphingSuspensionAnimator();
        }

        private static Vector3 calc_reference_steer_delta(float angle_in_degrees)
        {
            return Quaternion.AngleAxis(angle_in_degrees, Vector3.up) * Vector3.right - Vector3.right;
        }

        /// <summary>
        /// Rotates a unit side vector by the wheel rotation into car space, measures its offset
        /// from (1,0,0), and projects that offset onto the 30-degree reference for its turn
        /// direction; for the left wheel, +30 degrees about up gives 1 and -30 gives -1.
        /// </summary>
        private static float get_steer_coefficient(Quaternion inv_car_rot, Quaternion wheel_rot, bool left)
        {
            float bias = left ? 1 : -1;

            Vector3 steer_locator = inv_car_rot * wheel_rot * new Vector3(bias, 0, 0);
            steer_locator.x -= 1; // for linear approximation
            float steer_dir = Mathf.Sign(steer_locator.z);
            Vector3 reference = steer_dir > 0 ? REF_STEER_LEFT_DELTA : REF_STEER_RIGHT_DELTA;
            float steer_coefficient = Vector3.Dot(reference, steer_locator) / reference.sqrMagnitude;

            return -steer_dir * steer_coefficient;
        }

        /// <summary>
        /// The weight is the wheel's height relative to the car origin in car space, divided by the
        /// reference; for example, 0.05715 gives 1, half of that gives 0.5, and a wheel below the
        /// origin gives a negative weight.
        /// </summary>
        private void set_suspension(CarAnimShape shape, Vector3 car_pos, Quaternion inv_car_rot, Vector3 wheel_pos)
        {
            int index = (byte)shape;
            float suspension_state = ((inv_car_rot * (wheel_pos - car_pos)).y / REF_SUSPENSION_DELTA_Y);
            m_weights[index] = suspension_state;
        }

        void CarAnimator.UpdateAnimation(PhysType.LCarPacket cp, float dt)
        {
            var model_pos = cp.model_f.pos.Convert();
            var inv_model_rot = Quaternion.Inverse(cp.model_f.q.Convert());

            var wheel_pos_lf = cp.wheel_lf.f.pos.Convert();
            var wheel_pos_rf = cp.wheel_rf.f.pos.Convert();
            var wheel_pos_lr = cp.wheel_lr.f.pos.Convert();
            var wheel_pos_rr = cp.wheel_rr.f.pos.Convert();
            var wheel_rot_lf = cp.wheel_lf.f.q.Convert();
            var wheel_rot_rf = cp.wheel_rf.f.q.Convert();

            set_suspension(CarAnimShape.SUSP_FRONT_LEFT, model_pos, inv_model_rot, wheel_pos_lf);
            set_suspension(CarAnimShape.SUSP_FRONT_RIGHT, model_pos, inv_model_rot, wheel_pos_rf);
            set_suspension(CarAnimShape.SUSP_REAR_LEFT, model_pos, inv_model_rot, wheel_pos_lr);
            set_suspension(CarAnimShape.SUSP_REAR_RIGHT, model_pos, inv_model_rot, wheel_pos_rr);

            float steer_factor_l = get_steer_coefficient(inv_model_rot, wheel_rot_lf, true);
            float steer_factor_r = get_steer_coefficient(inv_model_rot, wheel_rot_rf, false);
            // Steering weight is the average of both front wheels.
            float steer_factor = 0.5f * (steer_factor_l + steer_factor_r);

            m_weights[4] = steer_factor; // FRONT_STEER
        }

        void CarAnimator.SetAnimation(MaterialPropertyBlock mpb)
        {
            // Sends all six weights, including any index no shape writes, which stays 0.
            mpb.SetFloatArray(ANIM_BLEND_WEIGHTS_ID, m_weights);
        }
    }
}
