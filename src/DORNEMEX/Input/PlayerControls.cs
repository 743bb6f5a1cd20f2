/*
 * Turns the raw input of every device bound to one player into that player's per-frame game
 * control state, and answers button, hit and device queries about it. UpdateState swaps the
 * current and previous Controls buffers, ORs each device's VirtualControllerState into the current
 * one, optionally routes it through a macro recorder, then convert_current_controls maps it to a
 * GameControllerState. Buttons go through a layout GamepadMap plus fixed fallback buttons; analog
 * axes go through deadzone and sensitivity curves, and gamepad steering also goes through a rate
 * limiter fed with the previous frame's steering. StorePrevState has to run later in the tick to
 * derive edge-triggered hits and auto-repeat from a third buffer, lastUIControls. Every change to
 * the device list recomputes the cached primary device and wheel info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using UnityEngine;
using DORNEMEXAppSettings = DORNEMEX.GameState.Settings.PerPlayerSettings;

namespace DORNEMEX.Input
{
    /// <summary>
    /// One instance serves one player index for its whole life. The index picks the per-player
    /// settings and is passed to each device on association. State carried between frames: three
    /// Controls buffers, the steering acceleration, the hit and repeat arrays, and the device list.
    /// </summary>
    public class PlayerControls : IPlayerControls
    {
        /// <summary>
        /// Digital button configurations for unsupported devices.
        /// </summary>
        private class GamepadMap
        {
            /// <summary>
            /// One slot per GameDigitalControlType, indexed by the enum's integer value, holding
            /// the physical virtual button bound to that game control.
            /// </summary>
            ControllerDigitalControlType[] m_cons;

            /// <summary>
            /// The index is cast straight to int with no range check, so a control whose value is
            /// at or beyond the size passed to the constructor throws IndexOutOfRangeException.
            /// </summary>
            public ControllerDigitalControlType this[GameDigitalControlType i]
            {
                get { return m_cons[(int)i]; }
                set { m_cons[(int)i] = value; }
            }

            /// <summary>
            /// Used as the exclusive upper bound when scanning a map by enum value in
            /// get_game_control_for_options_display.
            /// </summary>
            public int Count { get { return m_cons.Length; } }

            /// <summary>
            /// Callers pass GameDigitalControlType.MAX so every game control has a slot.
            /// </summary>
            public GamepadMap(int size)
            {
                m_cons = new ControllerDigitalControlType[size];
                // Every slot starts as INVALID, so a game control the layout never binds looks up
                // the INVALID virtual button rather than a real one.
                for (int i = 0; i < m_cons.Length; i++)
                {
                    m_cons[i] = ControllerDigitalControlType.INVALID;
                }
            }
        }

        // There are a few fun features of the game that require old school
        // gamepad schematics, so I figured this was just the easiest way to
        // do that. If you're a developer and reading this and are thinking
        // "WTF THAT'S SO HACKY", then you're probably right. Please improve
        // upon it, but I'd argue that this is a really straightforward solution.
        const int GAMEPAD_MAP_COUNT = 2;
        /// <summary>
        /// Index of the layout chosen for wheels on non-PC platforms; index 0 is the default layout
        /// and also the fallback for any out-of-range index.
        /// </summary>
        const int STEERING_WHEEL_GAMEPAD_MAP = 1;

        /// <summary>
        /// Order matters: cache_device_info takes the first primary device and the first wheel it
        /// finds in this list.
        /// </summary>
        readonly List<IMGIInputDevice> m_devices;
        readonly int m_player_idx;
        /// <summary>
        /// Filled once by init_gamepad_maps with GAMEPAD_MAP_COUNT layouts and never resized.
        /// </summary>
        GamepadMap[] m_gamepad_maps;

        /// <summary>
        /// Scratch buffer reused for every device in UpdateState; it is cleared before each
        /// GetState so one device's buttons never leak into the next.
        /// </summary>
        VirtualControllerState m_dev_state_buffer = new VirtualControllerState();
        /// <summary>
        /// These three are a cache rebuilt by cache_device_info whenever devices are added or
        /// removed, and on every UpdateState on PC.
        /// </summary>
        bool m_has_wheel;
        float m_wheel_steering_angle;
        IMGIInputDevice m_primary_device;

        /// <summary>
        /// Binds the instance to a player index and prepares empty buffers, repeat timers and the
        /// button layouts before any device is associated.
        /// </summary>
        public PlayerControls(int player_idx)
        {
            m_devices = new List<IMGIInputDevice>();
            m_player_idx = player_idx;
            // m_macro stays null unless this returns true; UpdateState checks for null before
            // using it.
            if (should_enable_macro_recorder())
            {
                m_macro = new MacroRecorder();
            }

            // The three buffers must be distinct objects, because UpdateState swaps curControls
            // and lastControls by reference and StorePrevState copies into lastUIControls.
            curControls = new Controls();
            lastControls = new Controls();
            lastUIControls = new Controls();
            // INVALID_REPEAT marks "no repeat scheduled"; StorePrevState writes a real time only
            // once a repeatable button is first held.
            for (int i = 0; i < m_repeat_times.Length; i++)
            {
                m_repeat_times[i] = INVALID_REPEAT;
            }
            // The maps must exist before the first UpdateState, because convert_current_controls
            // indexes them straight away.
            init_gamepad_maps();
        }

        // Is used to record input macros for consistent CI testing.
        // The actual macro should go in InputMacroManager.
        static bool should_enable_macro_recorder() { return false; }

        /// <summary>
        /// Settings are read fresh on every call, so a changed option applies on the next converted
        /// frame without any cache to invalidate.
        /// </summary>
        static DORNEMEXAppSettings get_settings_data(int player_idx)
        {
            return GSProxy.playerState.GetPerPlayerSettingsData(player_idx);
        }

        /// <summary>
        /// Transform a zero to one range and emphasize the middle of the range.
        /// This will make the input stick to become less sensitive at the middle.
        /// At the min, it's at an ideal min, and at the mid, we return the value,
        /// and we interpolate up to the max given the passed in sensitivity.
        /// The direction of the value is dictated by the sign of val.
        /// The sensitivity, the min, mid, and max points should all be normalized
        /// within [0, 1].
        /// </summary>
        /// <returns>The pow sensitivity.</returns>
        static float apply_pow_sensitivity(float val, float sensitivity, float min, float mid, float max)
        {
            // k becomes the exponent of the curve. Sensitivity 0 gives min, 0.5 gives mid and 1
            // gives max, interpolating linearly within each half. Sensitivity 0.75 with mid 1.9
            // and max 0.2 gives k = 1.05.
            float k = mid;

            // Exactly 0.5 takes this branch, and it still yields mid because it is the start of
            // the upper half.
            if (sensitivity >= 0.5f)
            {
                k = DORNEMEXMath.Map(0.5f, 1f, mid, max, sensitivity);
            }
            else
            {
                k = DORNEMEXMath.Map(0f, 0.5f, min, mid, sensitivity);
            }

            // The curve is applied to the magnitude and the sign is restored afterwards, so left
            // and right respond symmetrically. Zero counts as positive, and 0 raised to any
            // positive k stays 0.
            float sign = (val < 0 ? -1 : 1);
            val = Mathf.Abs(val);
            // For |val| in [0,1], a larger k pushes partial deflection toward zero. Example for a
            // gamepad: val 0.5 at sensitivity 0 (k 4) gives 0.0625, at 0.5 (k 1.9) about 0.268,
            // and at 1 (k 0.2) about 0.87. Full deflection 1 stays 1 for any k.
            return Mathf.Pow(val, k) * sign;
        }

        /// <summary>
        /// Gamepad exponents run from 4 down to 0.2, so even the middle setting (1.9) is well below
        /// linear around the stick centre.
        /// </summary>
        static float apply_pow_sensitivity_for_nonwheel(float val, float sensitivity)
        {
            return apply_pow_sensitivity(val, sensitivity, 4f, 1.9f, 0.2f);
        }

        /// <summary>
        /// Wheel exponents are centred on 1, so the middle sensitivity 0.5 leaves the wheel linear;
        /// 0 gives exponent 2.5 and 1 gives 0.2.
        /// </summary>
        static float apply_pow_sensitivity_for_wheel(float val, float sensitivity)
        {
            return apply_pow_sensitivity(val, sensitivity, 2.5f, 1f, 0.2f);
        }

        /// <summary>
        /// Exponential smoothing toward val: it returns old_val moved by fraction k of the gap. k
        /// is 0.025 at rate 0, 0.1 at 0.5 and 1 at rate 1; rate 0.25 gives k 0.0625, so old 0 and
        /// val 1 returns 0.0625.
        /// </summary>
        static float apply_steering_rate_old(float val, float old_val, float rate)
        {
            float k = 0f;
            float extreme = rate;

            // Exactly 0.5 falls into the lower branch here, which still yields 0.1 at its end.
            if (extreme > 0.5f)
            {
                k = DORNEMEXMath.Map(0.5f, 1f, 0.1f, 1f, extreme);
            }
            else
            {
                k = DORNEMEXMath.Map(0f, 0.5f, 0.025f, 0.1f, extreme);
            }

            return (val - old_val) * k + old_val;
        }

        /// <summary>
        /// Smoothed magnitude of the steering change, kept across calls by apply_steering_rate and
        /// exposed through GetSteerAcc.
        /// </summary>
        float m_steer_acc;
        float m_steer_v;

        /// <summary>
        /// Returns the value left by the most recent apply_steering_rate call; it does not change
        /// when a wheel is in use, because only the gamepad path calls apply_steering_rate.
        /// </summary>
        public float GetSteerAcc()
        {
            return m_steer_acc;
        }

        /// <summary>
        /// Allows the steering to have a non-linear response.
        /// Applies an acceleration to the steering value since we're just blindly
        /// using the default joystick values, and we don't want the car to suddenly
        /// turn as soon as you move the joystick. It will lerp behind the desired
        /// steering regardless of the sampling rate of the input or the rendering.
        /// </summary>
        float apply_steering_rate(float val, float old_val, float rate)
        {
            // We do the NEW linear steering response now.
            float diff = val - old_val;
            // Direction of travel from the previous steering toward the new target; zero
            // difference counts as positive, and the final Bound holds the result at old_val in
            // that case.
            float sign = 1f;
            if (diff < 0)
            {
                sign = -1;
            }

            // This magnitude is the target that m_steer_acc is blended toward, so large stick
            // jumps build up speed and small ones let it decay.
            float desired_speed = Mathf.Abs(diff);

            // m_steer_acc carries over from the previous call, giving the steering response
            // inertia across frames.
            float cur_speed = m_steer_acc;
            float cur_target_speed = desired_speed;

            // The aggressiveness of the input: if aggressive, we simulate more
            // apply_steering_ senstivity.
            float level = rate;
            float k = 1f;

            // Gamepad steering speed setting mapped to a rate multiplier: 0 gives 0.25, 0.5 gives
            // 0.833 and 1 gives 2. The setting 0.75 gives about 1.42.
            if (level < 0.5f)
            {
                k = DORNEMEXMath.Map(0f, 0.5f, 0.25f, 0.833f, level);
            }
            else
            {
                k = DORNEMEXMath.Map(0.5f, 1f, 0.833f, 2f, level);
            }

            // When returning to center, we want a faster response.
            bool allow_returning_to_center = Mathf.Abs(val) < Mathf.Abs(old_val);

            // Moving toward centre (smaller magnitude than before) uses full blend weight and a
            // base rate of 10. Moving outward uses weight 0.25 and base 5.5. Example: from 0.8 to
            // 0.2 is returning, from 0.2 to 0.8 is not; crossing centre, -0.3 to 0.5 is not
            // returning.
            float interpolation_scalar = allow_returning_to_center ? 1f : 0.25f;
            float target_steer_rate = (allow_returning_to_center ? 10f : 5.5f) * k;

            // When the tuning object exists, its four values replace both the blend weights and
            // the rates, and the speed setting multiplier k no longer applies.
            if(InputParamTester.isInstantiated)
            {
                InputParamTester tester = InputParamTester.Instance;

                interpolation_scalar = allow_returning_to_center ? tester.returnLerpFactor : tester.lerpFactor;
                target_steer_rate = allow_returning_to_center ? tester.returnSteerRate : tester.steerRate;
            }
            // Blends the remembered speed toward this call's desired speed using the chosen
            // weight, so outward moves build speed more gradually than returns.
            m_steer_acc = DORNEMEXMath.Interpolate(cur_speed, cur_target_speed, interpolation_scalar);
            // The result is clamped between the previous and the target value, so a large step can
            // reach the target but never overshoot it.
            float allowed_max = Mathf.Max(old_val, val);
            float allowed_min = Mathf.Min(old_val, val);

            //we dont want to use a pow curve sradius here..we just want to normalize it over a range.
            float dt = target_steer_rate * Time.fixedDeltaTime;

            // Speeds from 0 to 2 map linearly to a factor from 0 to 1. With m_steer_acc at 1 the
            // factor is 0.5, and with a factor of 0 the steering does not move this call.
            const float kMaxAcceleration = 2f;
            const float kMinAcceleration = 0f;
            float acceleration_factor = DORNEMEXMath.Map(kMinAcceleration, kMaxAcceleration, 0, 1, m_steer_acc);
            // Step = rate times Time.fixedDeltaTime times the factor. Example: outward at setting
            // 0.5 gives rate 5.5 × 0.833 ≈ 4.58; with a 0.02 s fixed step, dt ≈ 0.092, and a
            // factor of 0.5 moves steering about 0.046 toward the target.
            return DORNEMEXMath.Bound(old_val + ((dt * sign) * acceleration_factor), allowed_min, allowed_max);
        }

        /// <summary>
        /// Gamepad steering pipeline: shape the deadzoned stick value with the power curve, then
        /// rate-limit it against old_val. old_val is the previous frame's STEER output, so the
        /// limiter tracks what the game last received.
        /// </summary>
        float tweak_steering_for_nonwheel(float val, float old_val)
        {
            // Steering deadzone is applied elsewhere.
            var app_settings = get_settings_data(m_player_idx);

            //high curve (0.8) creates more linearity throughout wider range. low curve midpoints might only land at 10% depressed
            //basically the middle sensistiivty knobs are inverted (higher means lower, so you need to reverse the ranges sent) ...blah just look at apply_pow_sensitivity
            val = apply_pow_sensitivity_for_nonwheel(val, app_settings.steeringSensitivity);
            // Order matters: the curve is applied to the raw target first, and the rate limiter
            // then chases that shaped target.
            val = apply_steering_rate(val, old_val, app_settings.gamepadSteeringSpeed);
            return val;
        }

        /// <summary>
        /// Wheel steering pipeline: rescale so the user's chosen rotation range reaches full lock,
        /// clamp to [-1,1], then apply the wheel power curve. wheel_angle is the device range
        /// cached by cache_device_info.
        /// </summary>
        float tweak_steering_for_wheel(float val, float wheel_angle)
        {
            // Steering deadzone is applied elsewhere.
            var app_settings = get_settings_data(m_player_idx);
            // The range setting in [0,1] maps to total degrees: 0 gives 90, 0.5 gives 180, 0.75
            // gives 270 and 1 gives 360.
            float range_user_set = app_settings.wheelSteeringRange;

            float desired = 180f;

            if (range_user_set >= 0.5f)
            {
                desired = DORNEMEXMath.Map(0.5f, 1f, 180f, 360f, range_user_set);
            }
            else
            {
                desired = DORNEMEXMath.Map(0f, 0.5f, 90f, 180f, range_user_set);
            }

            // Clamp to a sane amount, depending on the user's settings.
            if (wheel_angle > desired)
            {
                // Only narrows the range, never widens it. Example: a 900° wheel with 270° chosen
                // scales by about 3.33, so an input of 0.3 (270° of the wheel's 900°) becomes 1. A
                // wheel whose range is at or below the chosen range passes through unchanged.
                val = (wheel_angle / desired) * val;
            }

            //only go to what the user wanted first
            //then rescale from zero to their normalized max
            //the scale makes sure their global max (avaible from device)
            //maps from 0 - 1 always.
            val = Mathf.Clamp(val, -1, 1);

            // Clamping happens before the curve, so the power curve always sees a magnitude of at
            // most 1 and full lock stays exactly ±1.
            return apply_pow_sensitivity_for_wheel(val, app_settings.wheelSteeringSensitivity);
        }

        /// <summary>
        /// Gamepad triggers reuse the wheel pedal curve; only the min, mid and max break points
        /// passed in differ.
        /// </summary>
        static float tweak_pedal_for_nonwheel(float val, float sensitivity,
            float min, float mid, float max)
        {
            return tweak_pedal_for_wheel(val, sensitivity, min, mid, max);
        }

        /// <summary>
        /// Brake break points 0.6, 0.9 and 1 match the throttle constants in Consts, so both
        /// gamepad triggers respond the same at equal sensitivity.
        /// </summary>
        static float tweak_brake_for_nonwheel(float val, float sensitivity)
        {
            return tweak_pedal_for_nonwheel(val, sensitivity, 0.6f, 0.9f, 1f);
        }

        /// <summary>
        /// Uses the Consts throttle break points 0.6, 0.9 and 1.
        /// </summary>
        static float tweak_throttle_for_nonwheel(float val, float sensitivity)
        {
            return tweak_pedal_for_nonwheel(val, sensitivity,
                Consts.THROTTLE_MIN, Consts.THROTTLE_MID, Consts.THROTTLE_MAX);
        }

        // High sensitivity == low resistance.
        static float tweak_pedal_for_wheel(float val, float sensitivity,
            float min, float mid, float max)
        {
            // Inverted so that high sensitivity gives a small k, meaning less pedal travel is
            // needed for full output.
            float inv_sensitivity = 1f - sensitivity;
            float k = 1f;

            // k is the travel fraction that counts as fully pressed. inv 0 gives min, inv 0.5
            // gives mid and inv 1 gives max.
            if (inv_sensitivity >= 0.5f)
            {
                k = DORNEMEXMath.Map(0.5f, 1f, mid, max, inv_sensitivity);
            }
            else
            {
                k = DORNEMEXMath.Map(0f, 0.5f, min, mid, inv_sensitivity);
            }

            // Divides the input by k in effect. Example for a wheel throttle (0.5, 0.8, 1):
            // sensitivity 1 gives k 0.5, so 0.25 of travel yields 0.5. Sensitivity 0.5 gives k
            // 0.8, so 0.4 yields 0.5. Sensitivity 0 gives k 1, which leaves the input linear.
            return DORNEMEXMath.Map(0f, k, 0f, 1f, val);
        }

        /// <summary>
        /// Wheel throttle break points 0.5, 0.8 and 1 from Consts.
        /// </summary>
        static float tweak_throttle_for_wheel(float val, float sensitivity)
        {
            return tweak_pedal_for_wheel(val, sensitivity,
                Consts.WHEEL_THROTTLE_MIN, Consts.WHEEL_THROTTLE_MID,
                    Consts.WHEEL_THROTTLE_MAX);
        }

        /// <summary>
        /// Wheel brake break points 0.4, 0.8 and 1 from Consts; the lower min allows a shorter
        /// travel to full braking at high sensitivity.
        /// </summary>
        static float tweak_brake_for_wheel(float val, float sensitivity)
        {
            return tweak_pedal_for_wheel(val, sensitivity,
                Consts.WHEEL_BRAKE_MIN, Consts.WHEEL_BRAKE_MID,
                Consts.WHEEL_BRAKE_MAX);
        }

        /// <summary>
        /// Gates the emergency-brake button and the pitch axis in convert_current_controls. While
        /// it returns false, neither is written, so both stay at the values curControls.Clear left
        /// them.
        /// </summary>
        static bool enable_stadium_truck_controls()
        {
            return false;
        }

        /// <summary>
        /// Analog sticks may act as direction and scroll buttons for any non-wheel device, and for
        /// wheels only on PC.
        /// </summary>
        static bool allow_analog_digital_controls(bool is_wheel)
        {
            return !is_wheel || PlatformProxy.platformFeatures.GetPlatformType().isPC;
        }

        // This should only be enabled for standard xbox360 controllers.
        static bool is_ui_scroll_pressed(bool is_wheel, VirtualControllerState vstate,
            ControllerDigitalControlType dig,
            ControllerAnalogControlType ana, ControllerAnalogControlType ana2,
            Func<float, bool> ana_test)
        {
            // A mapped digital button wins outright; the analog axes are only consulted when it is
            // not held.
            bool result = vstate.GetButton(dig);

            // ana_test is the threshold predicate from the caller, e.g. x > 0.7 for scroll up;
            // either of the two axes passing is enough.
            if (!result && allow_analog_digital_controls(is_wheel))
            {
                result = ana_test(vstate.GetAnalog(ana)) ||
                    ana_test(vstate.GetAnalog(ana2));
            }

            return result;
        }

        static void set_directional_button(GameControllerState dst, VirtualControllerState src,
            bool enable_analog,
            GameDigitalControlType dst_analog,
            GameDigitalControlType dst_digital,
            GameDigitalControlType dst_merged,
            ControllerDigitalControlType src_digital,
            ControllerAnalogControlType src_analog,
            ControllerAnalogControlType src_analog2,
            Func<float, bool> ana_test)
        {
            // The digital part is always read. The analog part is forced false when analog
            // directions are disabled, so on a non-PC wheel the analog and merged buttons ignore
            // the sticks.
            bool dig_combo = src.GetButton(src_digital);
            bool ana_combo = enable_analog &&
                (ana_test(src.GetAnalog(src_analog)) || ana_test(src.GetAnalog(src_analog2)));

            // Three outputs let callers ask for digital-only, analog-only or either. The merged
            // one is what StorePrevState treats as repeatable (UI_UP etc.).
            dst.SetButton(dst_digital, dig_combo);
            dst.SetButton(dst_analog, ana_combo);
            dst.SetButton(dst_merged, ana_combo || dig_combo);
        }

        static float abs_max(float a, float b)
        {
            // Picks the input with the larger magnitude and keeps its sign: abs_max(-0.6, 0.4) is
            // -0.6. On a tie b is returned, which lets a merged device axis win over the stick.
            return (Mathf.Abs(a) > Mathf.Abs(b)) ? a : b;
        }

        /// <summary>
        /// Overloads analog controls with digital controls.
        /// </summary>
        static bool apply_digital_analog_vals(bool min, bool max, ref float val)
        {
            // If both buttons are held, min wins and the value becomes -1. The return value tells
            // callers whether to skip merging the analog sources.
            if (min)
            {
                val = -1;
            }
            else if (max)
            {
                val = 1;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies a rescaled deadzone for a single analog axis of a stick.
        /// The transition from 'deadzone' to '1' is mapped to a range of 0 - 1.
        /// Also applies for the negative axis as well.
        /// This should be accompanied with a circular deadzone applied per stick.
        /// </summary>
        static float apply_deadzone(float val, float deadzone)
        {
            // Chooses the half-axis by sign so the same deadzone is mirrored on the negative side;
            // zero takes the positive branch.
            float neg_start = deadzone;
            float neg_end = 1f;

            if (val < 0f)
            {
                neg_start = -deadzone;
                neg_end = -1f;
            }

            // Rescales so the deadzone edge becomes 0 and full deflection stays full. Example with
            // deadzone 0.1: 0.55 maps to 0.5, -0.55 to -0.5, and ±1 to ±1.
            return DORNEMEXMath.Map(neg_start, neg_end, 0f, neg_end, val);
        }

        /// <summary>
        /// Triggers and the clutch pedal are one-sided axes in [0,1]; every other analog control is
        /// treated as the full [-1,1] range.
        /// </summary>
        public static void GetAnalogRange(ControllerAnalogControlType t, out float min, out float max)
        {
            switch (t)
            {
                case ControllerAnalogControlType.R_TRIGGER:
                case ControllerAnalogControlType.L_TRIGGER:
                case ControllerAnalogControlType.CLUTCH_PEDAL:
                    min = 0;
                    max = 1;
                    return;
                default:
                    break;
            }

            min = -1f;
            max = 1f;
        }

        /// <summary>
        /// Duplicates are not checked, since List.Add accepts the same device twice. The device is
        /// told its player index before the caches are rebuilt.
        /// </summary>
        void IPlayerControls.AssociateDevice(IMGIInputDevice d)
        {
            m_devices.Add(d);
            d.OnAssociated(m_player_idx);
            cache_device_info();
        }

        /// <summary>
        /// Reference or Equals lookup in the device list, so a device counts as associated for
        /// exactly as long as it sits in m_devices.
        /// </summary>
        bool IPlayerControls.HasAssociatedDevice(IMGIInputDevice d)
        {
            return m_devices.Contains(d);
        }

        /// <summary>
        /// ignore_persistence true removes every device; false keeps devices that report
        /// DoesPersistAssociation.
        /// </summary>
        void IPlayerControls.ClearAssociatedDevices(bool ignore_persistence)
        {
            // Iterates backwards because DeassociateDevice removes from m_devices. Walking forward
            // would skip the device that shifts into the removed slot.
            for (int i = m_devices.Count - 1; i >= 0; i--)
            {
                if (ignore_persistence || !m_devices[i].DoesPersistAssociation())
                {
                    DeassociateDevice(m_devices[i]);
                }
            }

            // Rebuilds the caches even when no device was removed, leaving them consistent with
            // the list.
            cache_device_info();
        }

        private PlayerControls.GamepadMap get_digital_gamepad_map(int map_idx)
        {
            // Any index at or past the end falls back to layout 0, e.g. index 2 with two layouts
            // uses layout 0.
            if (map_idx >= m_gamepad_maps.Length)
            {
                map_idx = 0;
            }

            return m_gamepad_maps[map_idx];
        }

        private PlayerControls.GamepadMap get_current_digital_gamepad_map()
        {
            int map_idx = 0;

            // PC always uses layout 0. On other platforms a wheel forces layout 1; otherwise the
            // player's gamepadConfiguration option chooses, with out-of-range values falling back
            // to 0.
            if (!PlatformProxy.platformFeatures.GetPlatformType().isPC)
            {
                if (has_wheel())
                {
                    map_idx = STEERING_WHEEL_GAMEPAD_MAP;
                }
                else
                {
                    map_idx = GSProxy.playerState.GetPerPlayerSettingsData(m_player_idx).gamepadConfiguration;
                }
            }

            return get_digital_gamepad_map(map_idx);
        }

        /// <summary>
        /// Called by UpdateState after the virtual state is merged. It reads
        /// curControls.virtualControls and writes every game button and axis into
        /// curControls.gameControls, using lastControls only for the previous steering value.
        /// </summary>
        void convert_current_controls()
        {
            GameControllerState gdcs = curControls.gameControls;
            VirtualControllerState vdcs = curControls.virtualControls;
            bool is_wheel = has_wheel();
            float max_deg = get_steering_angle();

            PlayerControls.GamepadMap cur_gamepad_map = get_current_digital_gamepad_map();

            var app_settings = get_settings_data(m_player_idx);
            // Wheels use all four per-device deadzones from the settings. Gamepads replace
            // throttle and brake with a fixed 0.01 and steering with the separate gamepad steering
            // deadzone.
            float ds_steering = app_settings.deadzoneSteering;
            float ds_throttle = app_settings.deadzoneThrottle;
            float ds_brake = app_settings.deadzoneBrake;
            float ds_clutch = app_settings.deadzoneClutch;
            if (!is_wheel)
            {
                ds_throttle = ds_brake = 0.01f;
                ds_steering = app_settings.gamepadSteeringDeadzone;
            }
            // Look, UI rotate and zoom, and pitch all share the steering deadzone from the
            // settings, even for gamepads.
            float ds_look = app_settings.deadzoneSteering;
            float ds_ui_xyz = app_settings.deadzoneSteering;
            float ds_ui_rz = app_settings.deadzoneSteering;
            float ds_pitch = app_settings.deadzoneSteering;

            // Computed once and reused by all four direction buttons; the scroll buttons recompute
            // the same rule inside is_ui_scroll_pressed.
            bool enable_analog = allow_analog_digital_controls(is_wheel);

            // An analog axis must pass ±0.7 to count as a direction or scroll press; the lambdas
            // below capture these values.
            float dig_dpad_min = -0.7f, dig_dpad_max = 0.7f;

            // Up tests the left stick Y and the UI up/down axis for values above 0.7, so positive
            // Y is up here.
            set_directional_button(gdcs, vdcs, enable_analog, GameDigitalControlType.UI_ANALOG_UP,
                        GameDigitalControlType.UI_DIGITAL_UP, GameDigitalControlType.UI_UP,
                        cur_gamepad_map[GameDigitalControlType.UI_DIGITAL_UP],
                        ControllerAnalogControlType.L_STICK_Y, ControllerAnalogControlType.UI_UPDOWN,
                        (x) => x > dig_dpad_max);

            set_directional_button(gdcs, vdcs, enable_analog,
                GameDigitalControlType.UI_ANALOG_DOWN, GameDigitalControlType.UI_DIGITAL_DOWN,
                GameDigitalControlType.UI_DOWN,
                cur_gamepad_map[GameDigitalControlType.UI_DIGITAL_DOWN],
                ControllerAnalogControlType.L_STICK_Y, ControllerAnalogControlType.UI_UPDOWN,
                (x) => x < dig_dpad_min);

            set_directional_button(gdcs, vdcs, enable_analog,
                GameDigitalControlType.UI_ANALOG_LEFT, GameDigitalControlType.UI_DIGITAL_LEFT,
                GameDigitalControlType.UI_LEFT,
                cur_gamepad_map[GameDigitalControlType.UI_DIGITAL_LEFT],
                ControllerAnalogControlType.L_STICK_X, ControllerAnalogControlType.UI_LEFTRIGHT,
                (x) => x < dig_dpad_min);

            set_directional_button(gdcs, vdcs, enable_analog,
                GameDigitalControlType.UI_ANALOG_RIGHT, GameDigitalControlType.UI_DIGITAL_RIGHT,
                GameDigitalControlType.UI_RIGHT,
                cur_gamepad_map[GameDigitalControlType.UI_DIGITAL_RIGHT],
                ControllerAnalogControlType.L_STICK_X, ControllerAnalogControlType.UI_LEFTRIGHT,
                (x) => x > dig_dpad_max);

            //if wheel, ui stuff works normaly, nice
            //if gamepad, they will usualy be rebinded depending on what they choose in options
            //unless they are one of these commented lines
            gdcs.SetButton(GameDigitalControlType.UI_ACCEPT,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_ACCEPT]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_ACCEPT));

            // Skip animation fires on its own mapped button or on the fixed virtual UI_ACCEPT, so
            // accepting also skips.
            gdcs.SetButton(GameDigitalControlType.UI_SKIP_ANIMATION,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_SKIP_ANIMATION]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_ACCEPT));

            gdcs.SetButton(GameDigitalControlType.UI_CANCEL,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_CANCEL]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_CANCEL));

            gdcs.SetButton(GameDigitalControlType.UI_ALT_1,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_ALT_1]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_ALT1));

            gdcs.SetButton(GameDigitalControlType.UI_ALT_2,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_ALT_2]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_ALT2));

            gdcs.SetButton(GameDigitalControlType.UI_START,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_START]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_START));

            //tons of things use select..
            //assumed to only be for rebinding stuff in garage
            gdcs.SetButton(GameDigitalControlType.UI_SELECT,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_SELECT]));

            gdcs.SetButton(GameDigitalControlType.UI_NEXT_PAGE,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_NEXT_PAGE]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_NEXT_PAGE));

            gdcs.SetButton(GameDigitalControlType.UI_PREV_PAGE,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.UI_PREV_PAGE]) ||
                    vdcs.GetButton(ControllerDigitalControlType.UI_PREV_PAGE));

            // Scroll uses the same 0.7 thresholds, but on the UI scroll axis instead of the
            // up/down axis.
            gdcs.SetButton(GameDigitalControlType.UI_SCROLL_UP,
                is_ui_scroll_pressed(is_wheel, vdcs,
                    cur_gamepad_map[GameDigitalControlType.UI_SCROLL_UP],
                    ControllerAnalogControlType.L_STICK_Y, ControllerAnalogControlType.UI_SCROLL,
                    (x) => x > dig_dpad_max));

            gdcs.SetButton(GameDigitalControlType.UI_SCROLL_DOWN,
                is_ui_scroll_pressed(is_wheel, vdcs,
                    cur_gamepad_map[GameDigitalControlType.UI_SCROLL_DOWN],
                    ControllerAnalogControlType.L_STICK_Y, ControllerAnalogControlType.UI_SCROLL,
                    (x) => x < dig_dpad_min));

            gdcs.SetButton(GameDigitalControlType.PAUSE,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.PAUSE]) ||
                    vdcs.GetButton(ControllerDigitalControlType.PAUSE));

            // Stored in a local because the same press also drives BLIMP_L_BUMPER below.
            bool just_mirror = vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.TOGGLE_MIRROR]) ||
                vdcs.GetButton(ControllerDigitalControlType.TOGGLE_MIRROR);
            gdcs.SetButton(GameDigitalControlType.TOGGLE_MIRROR, just_mirror);

            gdcs.SetButton(GameDigitalControlType.RACE_INFO,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.RACE_INFO]) ||
                    vdcs.GetButton(ControllerDigitalControlType.RACE_INFO));

            gdcs.SetButton(GameDigitalControlType.CAR_INFO,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.CAR_INFO]) ||
                    vdcs.GetButton(ControllerDigitalControlType.CAR_INFO));

            gdcs.SetButton(GameDigitalControlType.CHANGE_VIEW,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.CHANGE_VIEW]) ||
                    vdcs.GetButton(ControllerDigitalControlType.CHANGE_VIEW));

            gdcs.SetButton(GameDigitalControlType.SHIFT_UP,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.SHIFT_UP]) ||
                    vdcs.GetButton(ControllerDigitalControlType.SHIFT_UP));

            gdcs.SetButton(GameDigitalControlType.SHIFT_DOWN,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.SHIFT_DOWN]) ||
                    vdcs.GetButton(ControllerDigitalControlType.SHIFT_DOWN));

            gdcs.SetButton(GameDigitalControlType.HELP,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.HELP]) ||
                    vdcs.GetButton(ControllerDigitalControlType.HELP));

            if (enable_stadium_truck_controls())
            {
                gdcs.SetButton(GameDigitalControlType.EMERGENCY_BRAKE,
                    vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.EMERGENCY_BRAKE]) ||
                        vdcs.GetButton(ControllerDigitalControlType.EMERGENCY_BRAKE));
            }

            // Direct shifter gears bypass the layout and read fixed virtual buttons, so they are
            // the same in every layout.
            gdcs.SetButton(GameDigitalControlType.FREE_SHIFT_R, vdcs.GetButton(ControllerDigitalControlType.SHIFT_R));
            gdcs.SetButton(GameDigitalControlType.FREE_SHIFT_1, vdcs.GetButton(ControllerDigitalControlType.SHIFT_1));
            gdcs.SetButton(GameDigitalControlType.FREE_SHIFT_2, vdcs.GetButton(ControllerDigitalControlType.SHIFT_2));
            gdcs.SetButton(GameDigitalControlType.FREE_SHIFT_3, vdcs.GetButton(ControllerDigitalControlType.SHIFT_3));
            gdcs.SetButton(GameDigitalControlType.FREE_SHIFT_4, vdcs.GetButton(ControllerDigitalControlType.SHIFT_4));
            gdcs.SetButton(GameDigitalControlType.FREE_SHIFT_5, vdcs.GetButton(ControllerDigitalControlType.SHIFT_5));


            // Fixed bumper, not layout-dependent, unlike UI_NEXT_PAGE and CHANGE_VIEW, which can
            // also sit on R_BUMPER.
            gdcs.SetButton(GameDigitalControlType.BLIMP_R_BUMPER,
               vdcs.GetButton(ControllerDigitalControlType.R_BUMPER) || vdcs.GetButton(ControllerDigitalControlType.BLIMP_R_BUMPER));

            // Mirrors TOGGLE_MIRROR, so it follows whichever button the current layout binds to
            // the mirror.
            gdcs.SetButton(GameDigitalControlType.BLIMP_L_BUMPER, just_mirror);

            // Blimp directions read the physical D-pad directly and ignore the layout.
            gdcs.SetButton(GameDigitalControlType.BLIMP_DPAD_LEFT, vdcs.GetButton(ControllerDigitalControlType.DPAD_LEFT));
            gdcs.SetButton(GameDigitalControlType.BLIMP_DPAD_RIGHT, vdcs.GetButton(ControllerDigitalControlType.DPAD_RIGHT));
            gdcs.SetButton(GameDigitalControlType.BLIMP_DPAD_UP, vdcs.GetButton(ControllerDigitalControlType.DPAD_UP));
            gdcs.SetButton(GameDigitalControlType.BLIMP_DPAD_DOWN, vdcs.GetButton(ControllerDigitalControlType.DPAD_DOWN));

            gdcs.SetButton(GameDigitalControlType.REPLAY_FF,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.REPLAY_FF]) ||
                    vdcs.GetButton(ControllerDigitalControlType.REPLAY_FF));
            gdcs.SetButton(GameDigitalControlType.REPLAY_REW,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.REPLAY_REW]) ||
                    vdcs.GetButton(ControllerDigitalControlType.REPLAY_REW));
            gdcs.SetButton(GameDigitalControlType.REPLAY_PAUSE,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.REPLAY_PAUSE]) ||
                    vdcs.GetButton(ControllerDigitalControlType.REPLAY_PAUSE));
            gdcs.SetButton(GameDigitalControlType.REPLAY_CHANGE_VIEW,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.REPLAY_CHANGE_VIEW]) ||
                    vdcs.GetButton(ControllerDigitalControlType.REPLAY_CHANGE_VIEW));
            gdcs.SetButton(GameDigitalControlType.REPLAY_TOGGLE_OVERLAYS,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.REPLAY_TOGGLE_OVERLAYS]) ||
                    vdcs.GetButton(ControllerDigitalControlType.REPLAY_TOGGLE_OVERLAYS));
            gdcs.SetButton(GameDigitalControlType.REPLAY_TOGGLE_MUSIC,
                vdcs.GetButton(cur_gamepad_map[GameDigitalControlType.REPLAY_TOGGLE_MUSIC]) ||
                    vdcs.GetButton(ControllerDigitalControlType.REPLAY_TOGGLE_MUSIC));
                  
            // Steering source order: digital steer-left or steer-right force -1 or +1; otherwise
            // the left stick and the device steering axis are merged by larger magnitude.
            float left_ana_val = vdcs.GetAnalog(ControllerAnalogControlType.L_STICK_X);
            if (!apply_digital_analog_vals(vdcs.GetButton(ControllerDigitalControlType.DIG_STEER_LEFT),
                vdcs.GetButton(ControllerDigitalControlType.DIG_STEER_RIGHT), ref left_ana_val))
            {
                left_ana_val = abs_max(left_ana_val,
                    vdcs.GetAnalog(ControllerAnalogControlType.STEERING));
            }

            // A digital throttle button forces full throttle, whatever the trigger reads.
            float RT_val = vdcs.GetAnalog(ControllerAnalogControlType.R_TRIGGER);
            if (vdcs.GetButton(ControllerDigitalControlType.DIG_THROTTLE))
            {
                RT_val = 1f;
            }

            float LT_val = vdcs.GetAnalog(ControllerAnalogControlType.L_TRIGGER);
            if (vdcs.GetButton(ControllerDigitalControlType.DIG_BRAKE))
            {
                LT_val = 1f;
            }

            // Stays 0 unless the wheel branch below reads a clutch pedal.
            float clutch_val = 0f;

            // Digital look-left gives -1 and look-right gives +1; otherwise the right stick X
            // merges with the device look axis.
            float right_left_ana_val = vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_X);
            if (!apply_digital_analog_vals(vdcs.GetButton(ControllerDigitalControlType.DIG_LOOK_LEFT),
                vdcs.GetButton(ControllerDigitalControlType.DIG_LOOK_RIGHT), ref right_left_ana_val))
            {
                right_left_ana_val = abs_max(right_left_ana_val,
                    vdcs.GetAnalog(ControllerAnalogControlType.LOOK_LEFT_RIGHT));
            }

            // Digital look-back is the min argument, so back is -1 and forward is +1, matching the
            // -0.7 look-back threshold below.
            float right_fwd_back_ana_val = vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_Y);
            if (!apply_digital_analog_vals(vdcs.GetButton(ControllerDigitalControlType.DIG_LOOK_BACK),
                vdcs.GetButton(ControllerDigitalControlType.DIG_LOOK_FWD), ref right_fwd_back_ana_val))
            {
                right_fwd_back_ana_val = abs_max(right_fwd_back_ana_val,
                    vdcs.GetAnalog(ControllerAnalogControlType.LOOK_FWD_BACK));
            }

            // With no digital pitch held, three analog sources are folded by larger magnitude.
            float left_fwd_back_ana_val = vdcs.GetAnalog(ControllerAnalogControlType.L_STICK_Y);
            if (!apply_digital_analog_vals(vdcs.GetButton(ControllerDigitalControlType.DIG_PITCH_BACK),
                vdcs.GetButton(ControllerDigitalControlType.DIG_PITCH_FWD), ref left_fwd_back_ana_val))
            {
                left_fwd_back_ana_val = abs_max(left_fwd_back_ana_val,
                    vdcs.GetAnalog(ControllerAnalogControlType.PITCH_FWD_BACK));

                left_fwd_back_ana_val = abs_max(left_fwd_back_ana_val,
                    vdcs.GetAnalog(ControllerAnalogControlType.PITCH_FWD));

                // PITCH_BACK is negated so a positive back reading becomes a negative pitch,
                // consistent with DIG_PITCH_BACK giving -1.
                left_fwd_back_ana_val = abs_max(left_fwd_back_ana_val,
                    -1f * vdcs.GetAnalog(ControllerAnalogControlType.PITCH_BACK));
            }

            // Rotate and zoom merge the right stick with the dedicated UI axes, with no digital
            // override.
            float right_ui_rotate = vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_X);
            right_ui_rotate = abs_max(right_ui_rotate,
                            vdcs.GetAnalog(ControllerAnalogControlType.UI_ROTATE_LEFT_RIGHT));
            float right_ui_zoom = vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_Y);
            right_ui_zoom = abs_max(right_ui_zoom,
                            vdcs.GetAnalog(ControllerAnalogControlType.UI_ZOOM_IN_OUT));

            // Non-linear deadzone magic, get the real percent pressed on analog axes of sticks.
            left_ana_val = apply_deadzone(left_ana_val, ds_steering); // Also apply analog filter for steering angle.
            // Deadzones are applied before the look thresholds and before the steering and pedal
            // curves, so those see values rescaled from the deadzone edge.
            RT_val = apply_deadzone(RT_val, ds_throttle);
            LT_val = apply_deadzone(LT_val, ds_brake);
            // Also applied here so clutch_val passes through the same deadzone path when the wheel
            // branch does not replace it.
            clutch_val = apply_deadzone(clutch_val, ds_clutch);
            right_left_ana_val = apply_deadzone(right_left_ana_val, ds_look);
            right_fwd_back_ana_val = apply_deadzone(right_fwd_back_ana_val, ds_look);
            left_fwd_back_ana_val = apply_deadzone(left_fwd_back_ana_val, ds_pitch);
            right_ui_rotate = apply_deadzone(right_ui_rotate, ds_ui_rz);
            right_ui_zoom = apply_deadzone(right_ui_zoom, ds_ui_xyz);

            const float pitchback_threshold = -0.7f;
            const float lr_look_threshold = 0.7f;

            // Thresholds apply to deadzoned values: with a 0.1 deadzone, a raw right stick Y of
            // about -0.73 is needed to cross -0.7.
            bool looking_back = right_fwd_back_ana_val < pitchback_threshold;
            gdcs.SetButton(GameDigitalControlType.LOOK_BACK, looking_back);
            // Left and right look are suppressed while looking back, so a diagonal back-left stick
            // gives only LOOK_BACK.
            gdcs.SetButton(GameDigitalControlType.LOOK_LEFT, right_left_ana_val < -lr_look_threshold && !looking_back);
            gdcs.SetButton(GameDigitalControlType.LOOK_RIGHT, right_left_ana_val > lr_look_threshold && !looking_back);

            // Wheels and gamepads take different curves; only the gamepad path rate-limits
            // steering.
            if (is_wheel)
            {
                // Tweak steering and pedal.
                left_ana_val = tweak_steering_for_wheel(left_ana_val, max_deg);
                RT_val = tweak_throttle_for_wheel(RT_val, app_settings.wheelThrottleSensitivity);
                LT_val = tweak_brake_for_wheel(LT_val, app_settings.wheelBrakeSensitivity);

                // The clutch pedal is read only with an H-shifter, clutch enabled and manual
                // transmission; otherwise CLUTCH stays at the deadzoned 0 from above.
                if (app_settings.wheelShiftType == ShiftType.SHIFTER &&
                    app_settings.wheelClutchOn && !app_settings.automaticTransmission)
                {
                    clutch_val = vdcs.GetAnalog(ControllerAnalogControlType.CLUTCH_PEDAL);
                    if (vdcs.GetButton(ControllerDigitalControlType.DIG_CLUTCH))
                    {
                        clutch_val = 1f;
                    }
                    clutch_val = apply_deadzone(clutch_val, ds_clutch);
                }
            }
            else // NOT A STEERING WHEEL CONTROLLER
            {
                // lastControls holds the previous UpdateState's output after the buffer swap, so
                // its STEER is the value the limiter moves from.
                IGameControllerState lastControllerStates = lastControls.gameControls;
                left_ana_val = tweak_steering_for_nonwheel(left_ana_val, lastControllerStates.GetAnalog(GameAnalogControlType.STEER));
                RT_val = tweak_throttle_for_nonwheel(RT_val, app_settings.throttleSensitivity);
                LT_val = tweak_brake_for_nonwheel(LT_val, app_settings.brakeSensitivity);
            }


            // UI rotate and zoom are written after deadzone only, with no sensitivity curve.
            gdcs.SetAnalog(GameAnalogControlType.UI_ROTATE_LEFT_RIGHT, right_ui_rotate);
            gdcs.SetAnalog(GameAnalogControlType.UI_ZOOM_IN_OUT, right_ui_zoom);

            // STEER is the combined signed axis; STEER_LEFT and STEER_RIGHT split it into two
            // halves.
            gdcs.SetAnalog(GameAnalogControlType.STEER, left_ana_val);
            // Convert one axis to two so we can bind them to controller buttons.
            gdcs.SetAnalog(GameAnalogControlType.STEER_LEFT, DORNEMEXMath.Map(0f, -1f, 0f, 1f, left_ana_val));
            // The left half uses a reversed input range: steering -0.5 gives STEER_LEFT 0.5, and
            // +0.5 gives STEER_RIGHT 0.5.
            gdcs.SetAnalog(GameAnalogControlType.STEER_RIGHT, DORNEMEXMath.Map(0f, 1f, 0f, 1f, left_ana_val));

            gdcs.SetAnalog(GameAnalogControlType.THROTTLE, RT_val);
            gdcs.SetAnalog(GameAnalogControlType.BRAKE, LT_val);
            gdcs.SetAnalog(GameAnalogControlType.CLUTCH, clutch_val);

            // The same split as steering, from the deadzoned right stick X.
            gdcs.SetAnalog(GameAnalogControlType.LOOK, right_left_ana_val);
            gdcs.SetAnalog(GameAnalogControlType.LOOK_LEFT, DORNEMEXMath.Map(0f, -1f, 0f, 1f, right_left_ana_val));
            gdcs.SetAnalog(GameAnalogControlType.LOOK_RIGHT, DORNEMEXMath.Map(0f, 1f, 0f, 1f, right_left_ana_val));
            gdcs.SetAnalog(GameAnalogControlType.LOOK_FWD_BACK, right_fwd_back_ana_val);

            if (enable_stadium_truck_controls())
            {
                gdcs.SetAnalog(GameAnalogControlType.PITCH_FWD_BACK, left_fwd_back_ana_val);
            }

            // Blimp triggers and sticks take raw virtual values, bypassing deadzones, sensitivity
            // and the digital overrides used for driving.
            gdcs.SetAnalog(GameAnalogControlType.BLIMP_R_TRIGGER, vdcs.GetAnalog(ControllerAnalogControlType.R_TRIGGER));
            gdcs.SetAnalog(GameAnalogControlType.BLIMP_L_TRIGGER, vdcs.GetAnalog(ControllerAnalogControlType.L_TRIGGER));

            gdcs.SetAnalog(GameAnalogControlType.BLIMP_L_STICK_X,
                abs_max(vdcs.GetAnalog(ControllerAnalogControlType.L_STICK_X),
                        vdcs.GetAnalog(ControllerAnalogControlType.BLIMP_L_STICK_X)));

            gdcs.SetAnalog(GameAnalogControlType.BLIMP_L_STICK_Y,
                abs_max(vdcs.GetAnalog(ControllerAnalogControlType.L_STICK_Y),
                        vdcs.GetAnalog(ControllerAnalogControlType.BLIMP_L_STICK_Y)));

            gdcs.SetAnalog(GameAnalogControlType.BLIMP_R_STICK_X,
                abs_max(vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_X),
                        vdcs.GetAnalog(ControllerAnalogControlType.BLIMP_R_STICK_X)));

            gdcs.SetAnalog(GameAnalogControlType.BLIMP_R_STICK_Y,
                abs_max(vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_Y),
                vdcs.GetAnalog(ControllerAnalogControlType.BLIMP_R_STICK_Y)));          

            // Replay shuttle (for now leverage the right stick x axis for shuttling instead of the new dpad control)
            float replay_shuttle_val = 0f;
            // Digital shuttle buttons force -1 or +1; otherwise the right stick X merges with the
            // dedicated shuttle axis. No deadzone is applied.
            if (!apply_digital_analog_vals(vdcs.GetButton(ControllerDigitalControlType.DIG_REPLAY_SHUTTLE_LEFT),
                vdcs.GetButton(ControllerDigitalControlType.DIG_REPLAY_SHUTTLE_RIGHT), ref replay_shuttle_val))
            {
                replay_shuttle_val = abs_max(vdcs.GetAnalog(ControllerAnalogControlType.R_STICK_X),
                    vdcs.GetAnalog(ControllerAnalogControlType.REPLAY_SHUTTLE));
            }

            gdcs.SetAnalog(GameAnalogControlType.REPLAY_SHUTTLE, replay_shuttle_val);
        }

        /// <summary>
        /// Reflects the cache from the last cache_device_info, not a fresh scan of the devices.
        /// </summary>
        bool IPlayerControls.HasWheel()
        {
            return has_wheel();
        }

        /// <summary>
        /// Resets both caches before scanning, so an empty device list leaves no primary device, no
        /// wheel and an angle of 0.
        /// </summary>
        void cache_device_info()
        {
            // The first device reporting IsPrimaryDevice wins; later primaries are ignored.
            m_primary_device = null;
            for (int i = 0; i < m_devices.Count; i++)
            {
                if (m_devices[i].IsPrimaryDevice())
                {
                    m_primary_device = m_devices[i];
                    break;
                }
            }

            m_has_wheel = false;
            m_wheel_steering_angle = 0;
            // The first wheel found sets both the flag and the steering range that
            // tweak_steering_for_wheel scales against.
            for (int i = 0; i < m_devices.Count; i++)
            {
                if (m_devices[i].IsWheel())
                {
                    m_has_wheel = true;
                    m_wheel_steering_angle = m_devices[i].GetWheelSteeringRange();
                    break;
                }
            }
        }

        bool has_wheel()
        {
            return m_has_wheel;
        }

        float get_steering_angle()
        {
            return m_wheel_steering_angle;
        }

        /// <summary>
        /// Four controls get display labels; any other value, including INVALID, falls back to its
        /// enum name.
        /// </summary>
        static string get_game_digital_control_name_for_options_display(GameDigitalControlType t)
        {
            switch (t)
            {
                case GameDigitalControlType.TOGGLE_MIRROR: return "Toggle Mirror";
                case GameDigitalControlType.CHANGE_VIEW: return "Change Camera";
                case GameDigitalControlType.SHIFT_UP: return "Shift Up";
                case GameDigitalControlType.SHIFT_DOWN: return "Shift Down";
                default: return t.ToString();
            }
        }

        // Horrible programming, but map the old dpad cameras to the new
        // non-dpad gamepad variant.
        static GameDigitalControlType get_game_control_for_options_display(
            GamepadMap gm, ControllerDigitalControlType ct)
        {
            // Scan bound is the map size, which init_gamepad_maps sets to
            // GameDigitalControlType.MAX.
            int con_count = gm.Count;
            GameDigitalControlType[] allowedTypes = new GameDigitalControlType[]
            {
                GameDigitalControlType.TOGGLE_MIRROR,
                GameDigitalControlType.CHANGE_VIEW,
                GameDigitalControlType.SHIFT_UP,
                GameDigitalControlType.SHIFT_DOWN
            };

            // Walks game controls in enum order from UI_UP and returns the first one bound to ct
            // that is also one of the four allowed controls. If ct also drives UI or replay
            // actions, those are skipped.
            for (GameDigitalControlType i = GameDigitalControlType.UI_UP;
                i < (GameDigitalControlType)con_count; i += 1)
            {
                // Example with layout 1: NORTH is bound to UI_ALT_2, TOGGLE_MIRROR and
                // EMERGENCY_BRAKE, but only TOGGLE_MIRROR is in the allowed list, so it is
                // returned.
                if (gm[i] == ct)
                {
                    for (int j = 0; j < allowedTypes.Length; j++)
                    {
                        if (i == allowedTypes[j])
                        {
                            return i;
                        }
                    }
                }
            }

            return GameDigitalControlType.INVALID;
        }

        /// <summary>
        /// Returns the label for what ct does in the given layout; an out-of-range index labels
        /// against layout 0, and an unmatched button gives the INVALID enum name.
        /// </summary>
        public string GetGameControlNameAccordingToMap(int gamepad_map_idx, ControllerDigitalControlType ct)
        {
            return get_game_digital_control_name_for_options_display(
                get_game_control_for_options_display(get_digital_gamepad_map(gamepad_map_idx), ct));
        }

        /// <summary>
        /// Pairs the merged device state with the game state derived from it, so one buffer swap or
        /// copy moves both together.
        /// </summary>
        public class Controls
        {
            /// <summary>
            /// Clears both halves; UpdateState relies on this so buttons not written this frame
            /// read as released.
            /// </summary>
            public void Clear()
            {
                virtualControls.Clear();
                gameControls.Clear();
            }

            /// <summary>
            /// Copies into this object's existing states instead of sharing c's, so later changes
            /// to c do not alter the copy.
            /// </summary>
            public void Copy(Controls c)
            {
                virtualControls.Copy(c.virtualControls);
                gameControls.Copy(c.gameControls);
            }

            public VirtualControllerState virtualControls = new VirtualControllerState();
            public GameControllerState gameControls = new GameControllerState();
        }

        /// <summary>
        /// Tuning constants grouped by control: steering angle range, gamepad and wheel pedal break
        /// points, and steering smoothing and speed ranges.
        /// </summary>
        private static class Consts
        {
            public const float DESIRED_ANGLE = 180f;
            public const float MIN_ANGLE = 90f;
            public const float MID_ANGLE = 180f;
            public const float MAX_ANGLE = 360;

            /// <summary>
            /// Used by tweak_throttle_for_nonwheel as the exponent-style break points of the pedal
            /// curve.
            /// </summary>
            public const float THROTTLE_MIN = 0.6f;
            public const float THROTTLE_MID = 0.9f;
            public const float THROTTLE_MAX = 1f;

            public const float BRAKE_MIN = 0.6f;
            public const float BRAKE_MID = 0.9f;
            public const float BRAKE_MAX = 1f;

            // 0.6f to 0.8f looks better
            public const float WHEEL_BRAKE_MIN = 0.4f;
            /// <summary>
            /// Passed to tweak_pedal_for_wheel by tweak_brake_for_wheel; min 0.4 is the travel
            /// fraction for full brake at maximum sensitivity.
            /// </summary>
            public const float WHEEL_BRAKE_MID = 0.8f;
            public const float WHEEL_BRAKE_MAX = 1f;

            public const float WHEEL_THROTTLE_MIN = 0.5f;
            public const float WHEEL_THROTTLE_MID = 0.8f;
            public const float WHEEL_THROTTLE_MAX = 1f;


            /// <summary>
            /// Same values as the literals in apply_steering_rate_old's smoothing range.
            /// </summary>
            public const float STEER_K_MIN = 0.025f;
            public const float STEER_K_MID = 0.1f;
            public const float STEER_K_MAX = 1.0f;

            /// <summary>
            /// Same values as the literals in apply_steering_rate's speed multiplier range.
            /// </summary>
            public const float STEER_SPEED_MIN = 0.25f;
            public const float STEER_SPEED_MID = 0.833f;
            public const float STEER_SPEED_MAX = 2f;
        }

        // Used to poll input for every input buffer during the render tick.
        const float INVALID_REPEAT = -9999f;

        /// <summary>
        /// Set by StorePrevState and read by the ButtonHit calls; indexed by the control's enum
        /// value.
        /// </summary>
        bool[] m_button_hit = new bool[(int)GameDigitalControlType.MAX];
        /// <summary>
        /// Per control: the realtime at which the next auto-repeat hit may fire, or INVALID_REPEAT
        /// when none is pending.
        /// </summary>
        float[] m_repeat_times = new float[(int)GameDigitalControlType.MAX];

        /// <summary>
        /// State built by the latest UpdateState; what ButtonDown and GetGameControllerState
        /// expose.
        /// </summary>
        Controls curControls;
        /// <summary>
        /// The previous UpdateState's state, swapped rather than copied each update.
        /// </summary>
        Controls lastControls;
        /// <summary>
        /// Snapshot taken at the end of StorePrevState, so hit detection compares against the last
        /// StorePrevState and not the last UpdateState.
        /// </summary>
        Controls lastUIControls;

        /// <summary>
        /// When non-null, it receives the merged virtual state each update and may return a
        /// different state to use instead.
        /// </summary>
        MacroRecorder m_macro;

        /// <summary>
        /// Call order per tick: UpdateState, then queries, then StorePrevState at the end of the
        /// tick. Associate or deassociate devices after UpdateState.
        /// </summary>
        public void UpdateState()
        {
            // On PC the caches are rebuilt every update, so a device changing its wheel or primary
            // status is picked up without re-association.
            if (PlatformProxy.platformFeatures.GetPlatformType().isPC)
            {
                cache_device_info();
            }

            // Swapping references makes last hold the previous frame's output without allocating;
            // the old last buffer is reused as the new current one.
            var temp = lastControls;
            lastControls = curControls;
            curControls = temp;

            // Cleared after the swap so the new frame starts from released and zeroed controls.
            curControls.Clear();

            for (int i = 0; i < m_devices.Count; i++)
            {
                // Per-device scratch state must be cleared, since GetState fills it by ref.
                m_dev_state_buffer.Clear();
                // The actual resulting state of a device association is the ORred
                // bitfields of every device, so call them all, no matter what the
                // device type is.
                m_devices[i].GetState(ref m_dev_state_buffer);
                // Merging every device ORs their inputs, so a button held on any associated device
                // counts as held.
                curControls.virtualControls.Merge(m_dev_state_buffer);
            }

            // The macro result replaces the virtual state object itself, so it must happen before
            // conversion reads curControls.virtualControls.
            if (m_macro != null)
            {
                curControls.virtualControls = m_macro.Update(curControls.virtualControls);
            }

            // Conversion runs last, on the final virtual state.
            convert_current_controls();
        }

        /// <summary>
        /// A hit is a press edge between two StorePrevState calls, plus auto-repeat for a fixed set
        /// of UI controls. Results are read through ButtonHit until the next call.
        /// </summary>
        public void StorePrevState()
        {
            // we're at the last frame of rendering for this frame.
            // we need to store our last frame's data for next frame's updates.
            // This is weird, but we need to store at the actual end of the tick.

            for (GameDigitalControlType i = GameDigitalControlType.UI_UP;
                i < GameDigitalControlType.MAX; i += 1)
            {
                // Example: a button held now but not at the previous StorePrevState yields a hit;
                // a button held at both yields none unless the repeat timer below fires.
                m_button_hit[(int)i] = curControls.gameControls.GetButton(i) &&
                    !lastUIControls.gameControls.GetButton(i);
            }

            // Repeat pressed behavior for select controls.
            // Helpful when cycling through many options.
            float cur_time = Time.realtimeSinceStartup;

            for (GameDigitalControlType i = GameDigitalControlType.UI_UP;
                    i < GameDigitalControlType.MAX; i += 1)
            {
                // Only controls listed in is_control_repeatable auto-repeat; every other control
                // gets a single hit per press.
                if (is_control_repeatable(i))
                {
                    if (curControls.gameControls.GetButton(i))
                    {
                        if (!lastUIControls.gameControls.GetButton(i))
                        {
                            // A fresh press already counted as a hit above; the first repeat waits
                            // 0.3 s of realtime.
                            m_repeat_times[(int)i] = cur_time + 0.3f;
                        }
                        else if (cur_time >= m_repeat_times[(int)i])
                        {
                            // After the first delay, repeats fire every 0.1 s while held. Example:
                            // press at 10.0 gives hits at 10.0, then at the first calls at or
                            // after 10.3, 10.4, 10.5 and so on.
                            m_button_hit[(int)i] = true;
                            m_repeat_times[(int)i] = cur_time + 0.1f;
                        }
                    }
                    else
                    {
                        // Releasing cancels any pending repeat, so the next press starts the 0.3 s
                        // delay again.
                        m_repeat_times[(int)i] = INVALID_REPEAT;
                    }
                }
            }

            // Must come after hit detection, because both loops compare against the previous
            // snapshot.
            lastUIControls.Copy(curControls);
        }

        // Important: disassociate after updating the state.
        public void DeassociateDevice(IMGIInputDevice d)
        {
            // The device is notified first, then removed, then the caches rebuilt; removing a
            // device not in the list still notifies it and still rebuilds the caches.
            d.OnUnassociated();
            m_devices.Remove(d);
            cache_device_info();
        }

        /// <summary>
        /// Builds two layouts. Layout 0 puts the mirror and camera on the bumpers and shifting on
        /// the face buttons; layout 1 swaps those, putting shifting on the bumpers. Every other
        /// binding is identical.
        /// </summary>
        void init_gamepad_maps()
        {
            m_gamepad_maps = new PlayerControls.GamepadMap[GAMEPAD_MAP_COUNT];
            // Sized to GameDigitalControlType.MAX so every game control has a slot; controls not
            // set below remain INVALID.
            PlayerControls.GamepadMap gm = new PlayerControls.GamepadMap((int)GameDigitalControlType.MAX);
            gm[GameDigitalControlType.UI_DIGITAL_UP] = ControllerDigitalControlType.DPAD_UP;
            gm[GameDigitalControlType.UI_DIGITAL_DOWN] = ControllerDigitalControlType.DPAD_DOWN;
            gm[GameDigitalControlType.UI_DIGITAL_LEFT] = ControllerDigitalControlType.DPAD_LEFT;
            gm[GameDigitalControlType.UI_DIGITAL_RIGHT] = ControllerDigitalControlType.DPAD_RIGHT;
            gm[GameDigitalControlType.UI_ACCEPT] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.UI_SKIP_ANIMATION] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.UI_CANCEL] = ControllerDigitalControlType.EAST;
            gm[GameDigitalControlType.UI_ALT_1] = ControllerDigitalControlType.WEST;
            gm[GameDigitalControlType.UI_ALT_2] = ControllerDigitalControlType.NORTH;
            gm[GameDigitalControlType.UI_START] = ControllerDigitalControlType.START;
            gm[GameDigitalControlType.UI_SELECT] = ControllerDigitalControlType.SELECT;
            gm[GameDigitalControlType.UI_NEXT_PAGE] = ControllerDigitalControlType.R_BUMPER;
            gm[GameDigitalControlType.UI_PREV_PAGE] = ControllerDigitalControlType.L_BUMPER;

            gm[GameDigitalControlType.UI_SCROLL_UP] = ControllerDigitalControlType.DPAD_UP;
            gm[GameDigitalControlType.UI_SCROLL_DOWN] = ControllerDigitalControlType.DPAD_DOWN;

            gm[GameDigitalControlType.PAUSE] = ControllerDigitalControlType.START;
            gm[GameDigitalControlType.TOGGLE_MIRROR] = ControllerDigitalControlType.L_BUMPER;
            gm[GameDigitalControlType.RACE_INFO] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.CAR_INFO] = ControllerDigitalControlType.EAST;
            gm[GameDigitalControlType.CHANGE_VIEW] = ControllerDigitalControlType.R_BUMPER;
            gm[GameDigitalControlType.SHIFT_UP] = ControllerDigitalControlType.NORTH;
            gm[GameDigitalControlType.SHIFT_DOWN] = ControllerDigitalControlType.WEST;
            gm[GameDigitalControlType.HELP] = ControllerDigitalControlType.SELECT;

            gm[GameDigitalControlType.REPLAY_FF] = ControllerDigitalControlType.R_BUMPER;
            gm[GameDigitalControlType.REPLAY_REW] = ControllerDigitalControlType.L_BUMPER;
            gm[GameDigitalControlType.REPLAY_PAUSE] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.REPLAY_CHANGE_VIEW] = ControllerDigitalControlType.WEST;
            gm[GameDigitalControlType.REPLAY_TOGGLE_OVERLAYS] = ControllerDigitalControlType.START;
            gm[GameDigitalControlType.REPLAY_TOGGLE_MUSIC] = ControllerDigitalControlType.SELECT;

            gm[GameDigitalControlType.EMERGENCY_BRAKE] = ControllerDigitalControlType.NORTH;

            // Layout 0 is the default, the PC layout and the fallback for out-of-range indices.
            m_gamepad_maps[0] = gm;

            gm = new PlayerControls.GamepadMap((int)GameDigitalControlType.MAX);
            gm[GameDigitalControlType.UI_DIGITAL_UP] = ControllerDigitalControlType.DPAD_UP;
            gm[GameDigitalControlType.UI_DIGITAL_DOWN] = ControllerDigitalControlType.DPAD_DOWN;
            gm[GameDigitalControlType.UI_DIGITAL_LEFT] = ControllerDigitalControlType.DPAD_LEFT;
            gm[GameDigitalControlType.UI_DIGITAL_RIGHT] = ControllerDigitalControlType.DPAD_RIGHT;
            gm[GameDigitalControlType.UI_ACCEPT] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.UI_SKIP_ANIMATION] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.UI_CANCEL] = ControllerDigitalControlType.EAST;
            gm[GameDigitalControlType.UI_ALT_1] = ControllerDigitalControlType.WEST;
            gm[GameDigitalControlType.UI_ALT_2] = ControllerDigitalControlType.NORTH;
            gm[GameDigitalControlType.UI_START] = ControllerDigitalControlType.START;
            gm[GameDigitalControlType.UI_SELECT] = ControllerDigitalControlType.SELECT;
            gm[GameDigitalControlType.UI_NEXT_PAGE] = ControllerDigitalControlType.R_BUMPER;
            gm[GameDigitalControlType.UI_PREV_PAGE] = ControllerDigitalControlType.L_BUMPER;

            gm[GameDigitalControlType.UI_SCROLL_UP] = ControllerDigitalControlType.DPAD_UP;
            gm[GameDigitalControlType.UI_SCROLL_DOWN] = ControllerDigitalControlType.DPAD_DOWN;

            gm[GameDigitalControlType.PAUSE] = ControllerDigitalControlType.START;
            // From here layout 1 differs: mirror on NORTH, camera on WEST, shift up on R_BUMPER
            // and shift down on L_BUMPER.
            gm[GameDigitalControlType.TOGGLE_MIRROR] = ControllerDigitalControlType.NORTH;
            gm[GameDigitalControlType.RACE_INFO] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.CAR_INFO] = ControllerDigitalControlType.EAST;
            gm[GameDigitalControlType.CHANGE_VIEW] = ControllerDigitalControlType.WEST;
            gm[GameDigitalControlType.SHIFT_UP] = ControllerDigitalControlType.R_BUMPER;
            gm[GameDigitalControlType.SHIFT_DOWN] = ControllerDigitalControlType.L_BUMPER;
            gm[GameDigitalControlType.HELP] = ControllerDigitalControlType.SELECT;

            gm[GameDigitalControlType.REPLAY_FF] = ControllerDigitalControlType.R_BUMPER;
            gm[GameDigitalControlType.REPLAY_REW] = ControllerDigitalControlType.L_BUMPER;
            gm[GameDigitalControlType.REPLAY_PAUSE] = ControllerDigitalControlType.SOUTH;
            gm[GameDigitalControlType.REPLAY_CHANGE_VIEW] = ControllerDigitalControlType.WEST;
            gm[GameDigitalControlType.REPLAY_TOGGLE_OVERLAYS] = ControllerDigitalControlType.START;
            gm[GameDigitalControlType.REPLAY_TOGGLE_MUSIC] = ControllerDigitalControlType.SELECT;

            gm[GameDigitalControlType.EMERGENCY_BRAKE] = ControllerDigitalControlType.NORTH;

            // Index 1 equals STEERING_WHEEL_GAMEPAD_MAP, so non-PC wheels use this layout.
            m_gamepad_maps[1] = gm;
        }

        /// <summary>
        /// Covers the merged UI directions, accept, cancel, start, scroll and paging; controls
        /// outside this list never auto-repeat.
        /// </summary>
        static bool is_control_repeatable(GameDigitalControlType c)
        {
            switch (c)
            {
                case GameDigitalControlType.UI_UP:
                case GameDigitalControlType.UI_DOWN:
                case GameDigitalControlType.UI_LEFT:
                case GameDigitalControlType.UI_RIGHT:
                case GameDigitalControlType.UI_ACCEPT:
                case GameDigitalControlType.UI_CANCEL:
                case GameDigitalControlType.UI_START:
                case GameDigitalControlType.UI_SCROLL_UP:
                case GameDigitalControlType.UI_SCROLL_DOWN:
                case GameDigitalControlType.UI_PREV_PAGE:
                case GameDigitalControlType.UI_NEXT_PAGE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns false whenever the global input system reports UI disabled, whatever is actually
        /// held.
        /// </summary>
        bool IPlayerControls.ButtonDown(GameDigitalControlType c)
        {
            // Gates only this call and ButtonHit; the stored state is untouched, so the Ignoring
            // variants still see it.
            if (!InputSys.Global().IsUIEnabled())
            {
                return false;
            }

            return ((IPlayerControls)this).ButtonDownIgnoringUIEnabled(c);
        }

        /// <summary>
        /// Hits come from the last StorePrevState, so a hit stays readable until the next
        /// StorePrevState call.
        /// </summary>
        bool IPlayerControls.ButtonHit(GameDigitalControlType c)
        {
            if (!InputSys.Global().IsUIEnabled())
            {
                return false;
            }

            return ((IPlayerControls)this).ButtonHitIgnoringUIEnabled(c);
        }

        /// <summary>
        /// Reads the array directly; a control value at or past MAX throws
        /// IndexOutOfRangeException.
        /// </summary>
        bool IPlayerControls.ButtonHitIgnoringUIEnabled(GameDigitalControlType c)
        {
            return m_button_hit[(int)c];
        }

        /// <summary>
        /// Reflects the latest UpdateState, not the last StorePrevState.
        /// </summary>
        bool IPlayerControls.ButtonDownIgnoringUIEnabled(GameDigitalControlType c)
        {
            return curControls.gameControls.GetButton(c);
        }


        /// <summary>
        /// Returns the live current buffer, which the next UpdateState's swap and clear will
        /// overwrite.
        /// </summary>
        IGameControllerState IPlayerControls.GetGameControllerState()
        {
            return curControls.gameControls;
        }



        /// <summary>
        /// The cached primary device; it is null when no associated device reports being primary.
        /// </summary>
        IMGIInputDevice IPlayerControls.GetPrimaryDevice()
        {
            return m_primary_device;
        }

        bool IPlayerControls.HasPrimaryDevice()
        {
            return m_primary_device != null;
        }

        /// <summary>
        /// ORs every device's capability flags; with no devices the result is DeviceCaps.NONE.
        /// </summary>
        DeviceCaps IPlayerControls.GetAllDeviceCaps()
        {
            DeviceCaps caps = DeviceCaps.NONE;
            int c = m_devices.Count;

            for (int i = 0; i < c; i++)
            {
                caps |= m_devices[i].GetCaps();
            }

            return caps;
        }

        /// <summary>
        /// Sends the same force to every associated device; devices without force feedback receive
        /// it too.
        /// </summary>
        void IPlayerControls.SetForceFeedback(float force)
        {
            for (int i = 0; i < m_devices.Count; i++)
            {
                m_devices[i].SetForceFeedback(force);
            }
        }

        /// <summary>
        /// Both rumble values go unchanged to each device.
        /// </summary>
        void IPlayerControls.SetRumble(float rumble1, float rumble2)
        {
            for (int i = 0; i < m_devices.Count; i++)
            {
                m_devices[i].SetRumble(rumble1, rumble2);
            }
        }

        /// <summary>
        /// The same telemetry object is passed to every device in list order.
        /// </summary>
        void IPlayerControls.UpdateTelemetry(TelemetryData data)
        {
            for (int i = 0; i < m_devices.Count; i++)
            {
                m_devices[i].UpdateTelemetry(data);
            }
        }

        /// <summary>
        /// Runs f on each device in list order; f must not add or remove devices during the loop.
        /// </summary>
        void for_all_devices(Action<IMGIInputDevice> f)
        {
            for (int i = 0; i < m_devices.Count; i++)
            {
                f(m_devices[i]);
            }
        }

        /// <summary>
        /// Only entering and leaving a track are forwarded to devices; any other event does
        /// nothing.
        /// </summary>
        void IPlayerControls.NotifyEvent(PlayerControlsEvent e)
        {
            switch (e)
            {
                case PlayerControlsEvent.ENTER_TRACK:
                    for_all_devices((x) => x.OnEnterTrack());
                    break;
                case PlayerControlsEvent.LEAVE_TRACK:
                    for_all_devices((x) => x.OnLeaveTrack());
                    break;
            }
        }

        /// <summary>
        /// Clears pending hits and marks every control as held in the hit snapshot. A button that
        /// is still held at the next StorePrevState produces no press-edge hit; repeatable controls
        /// still go through the repeat timer there.
        /// </summary>
        void IPlayerControls.ClearButtonHits()
        {
            for (GameDigitalControlType i = GameDigitalControlType.UI_UP;
                        i < GameDigitalControlType.MAX; i += 1)
            {
                // Pretending all buttons were held is what blocks the press edge, since
                // StorePrevState detects a hit only when the snapshot shows the button released.
                lastUIControls.gameControls.SetButton(i, true);
                m_button_hit[(int)i] = false;
            }
        }
    }
}
