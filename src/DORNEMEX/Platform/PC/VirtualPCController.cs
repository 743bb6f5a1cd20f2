/*
 * Merges several physical PC input devices into one virtual controller for a single player, driven
 * by a list of digital and a list of analog mappings. Each mapping names a virtual control, a
 * device id and a button or axis index, plus min/max extents for axes. Mappings come from a
 * per-player JSON config, from per-product devicemap files in streaming assets, or from built-in
 * XInput defaults. Resolving them builds the active-device list and the per-device state slots
 * that Update refreshes and GetState reads. Interactive coroutines record new mappings by watching
 * for changes against a baseline snapshot of every device.
 */
using DORNEMEX.Input;
using DORNEMEX.Utility.Coroutines;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Globals;

namespace DORNEMEX.Platform.PC
{
    public class VirtualPCController : IMGIInputDevice, IVirtualPCController
    {
        /// <summary>
        /// One binding from a virtual control to a button or axis on one device, serialized to and
        /// from JSON by the save/load methods.
        /// </summary>
        [Serializable]
        private class InputMapping<T> : IInputMapping<T>
        {
            /// <summary>
            /// Display name of the virtual control, set from ToString or from InputSys.
            /// </summary>
            public string vcon_name;
            /// <summary>
            /// Set by resolve_active_devices: true only when controller_id matched a device in
            /// m_controllers.
            /// </summary>
            public bool active;
            /// <summary>
            /// Index into m_active_controllers and m_states, or -1 if the device was not found; it
            /// is recomputed on every resolve.
            /// </summary>
            public int controller_idx;
            public T virt_control;
            /// <summary>
            /// Device instance id compared against IPCController.GetId(); add_mappings overwrites
            /// it for loaded profiles.
            /// </summary>
            public string controller_id;
            public int control_idx;
            /// <summary>
            /// Raw axis value that maps to the low end of the virtual range; max maps to the high
            /// end. Both are unused for digital mappings.
            /// </summary>
            public float min;
            public float max;
            public string controller_name;
            public string control_name;
            /// <summary>
            /// Only mappings recorded interactively set this true; constructed and file-loaded ones
            /// keep false unless the file says otherwise, and the Clear methods skip those.
            /// </summary>
            public bool deletable;

            /// <summary>
            /// Placeholder device name; add_mappings replaces it with the real instance id or
            /// product name.
            /// </summary>
            void default_init()
            {
                controller_name = "DefaultXInput";
            }

            public InputMapping()
            {
            }

            /// <summary>
            /// Analog binding with explicit extents, such as 0..1 for the default sticks and
            /// triggers. control_name becomes "Analog n".
            /// </summary>
            public InputMapping(T virt_control, int control_idx, float min, float max)
            {
                default_init();
                control_name = string.Format("Analog {0}", control_idx);
                vcon_name = virt_control.ToString();
                this.virt_control = virt_control;
                this.control_idx = control_idx;
                this.min = min;
                this.max = max;
            }

            /// <summary>
            /// Digital binding; min and max stay 0 and control_name becomes "Digital n".
            /// </summary>
            public InputMapping(T virt_control, int control_idx)
            {
                default_init();
                control_name = string.Format("Digital {0}", control_idx);
                vcon_name = virt_control.ToString();
                this.virt_control = virt_control;
                this.control_idx = control_idx;
            }

            string IInputMapping<T>.GetControlName()
            {
                return control_name;
            }

            /// <summary>
            /// A leading '*' marks a mapping that the Clear methods will not remove, e.g.
            /// "*DefaultXInput".
            /// </summary>
            string IInputMapping<T>.GetControllerName()
            {
                if (!deletable)
                {
                    return string.Format("*{0}", controller_name);
                }

                return controller_name;
            }

            T IInputMapping<T>.GetVirtualControl()
            {
                return virt_control;
            }
        }

        /// <summary>
        /// The JSON shape of a config or devicemap file: one list per mapping kind.
        /// </summary>
        [Serializable]
        private class MappingsSaveData
        {
            public List<InputMapping<ControllerDigitalControlType>> dig;
            public List<InputMapping<ControllerAnalogControlType>> ana;

            /// <summary>
            /// Snaps a value to the nearest whole or half. A fraction below 0.25 rounds down, 0.25
            /// to 0.75 gives n.5, and above 0.75 rounds up. For example 0.2 gives 0, 0.6 gives 0.5,
            /// 0.9 gives 1, and -0.3 gives -0.5 (floor -1, fraction 0.7).
            /// </summary>
            private static float round_extent(float val)
            {
                float floor = Mathf.Floor(val);
                float decimals = val - floor;
                float ceil = Mathf.Ceil(val);
                if (decimals >= 0f && decimals < 0.25f)
                {
                    return floor;
                }
                else if (decimals >= 0.25f && decimals <= 0.75f)
                {
                    return floor + 0.5f;
                }
                else
                {
                    return ceil;
                }
            }

            /// <summary>
            /// Applies round_extent to min and max of every mapping, including digital ones where
            /// the extents are not used. Both lists must be non-null.
            /// </summary>
            public void RoundExtents()
            {
                for (int i = 0; i < dig.Count; ++i)
                {
                    var m = dig[i];
                    m.min = round_extent(m.min);
                    m.max = round_extent(m.max);
                }

                for (int i = 0; i < ana.Count; ++i)
                {
                    var m = ana[i];
                    m.min = round_extent(m.min);
                    m.max = round_extent(m.max);
                }
            }
        }

        private readonly string m_name;

        private readonly int m_player_idx;

        /// <summary>
        /// Every device handed in through AddController, whether or not any mapping refers to it.
        /// </summary>
        private List<IPCController> m_controllers;
        /// <summary>
        /// Devices named by at least one mapping, in first-reference order; m_states holds one
        /// state per entry at the same index.
        /// </summary>
        private List<IPCController> m_active_controllers;
        /// <summary>
        /// Latest normalized state per active device, filled by Update and read by GetState through
        /// controller_idx.
        /// </summary>
        private List<NormalizedPCControllerState> m_states;
        private List<InputMapping<ControllerDigitalControlType>> m_dig_controls;
        private List<InputMapping<ControllerAnalogControlType>> m_ana_controls;

        /// <summary>
        /// Button index treated as Escape on the keyboard device, used to cancel interactive
        /// mapping.
        /// </summary>
        private const int KEYBOARD_ESC_BUTTON_IDX = 1;
        /// <summary>
        /// Product id that identifies the keyboard among m_controllers.
        /// </summary>
        private const string KEYBOARD_PRODUCT_ID = "Keyboard";

        #region Project Configuration Settings
        /// <summary>
        /// Fixed switches for the project. As written they round devicemap extents, honour the
        /// deletable flag, do not force XInput defaults in game mode, and let Escape cancel
        /// mapping.
        /// </summary>
        private static bool round_standard_mappings_on_load()
        {
            return true;
        }

        private static bool obey_deletable()
        {
            return true;
        }

        private static bool should_force_default_xinput_controls()
        {
            return false;
        }

        private static bool escape_cancels_mapping()
        {
            return true;
        }
        #endregion

        #region Active Controller Methods
        /// <summary>
        /// Linear search by product id; returns the first match or null when no keyboard is
        /// registered.
        /// </summary>
        private IPCController find_keyboard()
        {
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                if (m_controllers[i].GetProductId() == KEYBOARD_PRODUCT_ID)
                {
                    return m_controllers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Reads a fresh state straight from the keyboard instead of m_states, so it works even
        /// when the keyboard is not an active device. Returns false without a keyboard.
        /// </summary>
        private bool peek_keyboard_button_is_down(int button_idx)
        {
            var keyboard = find_keyboard();
            if (keyboard != null)
            {
                var state = new NormalizedPCControllerState();
                keyboard.GetState(ref state);
                return state.buttons[button_idx];
            }

            return false;
        }

        /// <summary>
        /// Returns the device's slot in m_active_controllers, appending the device and a new state
        /// slot the first time it is seen. Returns -1 when no registered device has that id, which
        /// leaves the mapping inactive.
        /// </summary>
        private int try_add_active_controller(string id)
        {
            int result_idx = m_active_controllers.FindIndex(x => x.GetId() == id);
            if (result_idx < 0)
            {
                var ctrl = m_controllers.Find(x => x.GetId() == id);
                if (ctrl != null)
                {
                    m_active_controllers.Add(ctrl);
                    m_states.Add(new NormalizedPCControllerState());
                    return m_active_controllers.Count - 1;
                }
                return -1;
            }
            return result_idx;
        }

        /// <summary>
        /// Rebuilds the active list from scratch, digital mappings first, so slot order follows the
        /// first mapping that names each device. It must run after any change to the mapping lists
        /// or to m_controllers before GetState can trust controller_idx.
        /// </summary>
        private void resolve_active_devices()
        {
            m_active_controllers.Clear();

            for (int i = 0; i < m_dig_controls.Count; ++i)
            {
                var c = m_dig_controls[i].controller_id;
                m_dig_controls[i].controller_idx = try_add_active_controller(c);
                m_dig_controls[i].active = m_dig_controls[i].controller_idx >= 0;
            }

            for (int i = 0; i < m_ana_controls.Count; ++i)
            {
                var c = m_ana_controls[i].controller_id;
                m_ana_controls[i].controller_idx = try_add_active_controller(c);
                m_ana_controls[i].active = m_ana_controls[i].controller_idx >= 0;
            }
        }
        #endregion

        #region Active added mapping methods
        /// <summary>
        /// Built-in XInput layout: 14 buttons by their XInput button index and 6 axes with 0..1
        /// extents. Because these mappings are not deletable, they show up with a '*' prefix.
        /// </summary>
        private MappingsSaveData get_default_xinput_config()
        {
            var result = new MappingsSaveData();

            var default_xinput_dig_map = new InputMapping<ControllerDigitalControlType>[]
            {
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.DPAD_DOWN, 1),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.DPAD_LEFT, 2),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.DPAD_RIGHT, 3),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.DPAD_UP, 0),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.NORTH, 13),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.SOUTH, 10),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.EAST, 11),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.WEST, 12),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.L_BUMPER, 8),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.R_BUMPER, 9),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.START, 4),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.SELECT, 5),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.L_STICK, 6),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.R_STICK, 7)
            };

            var default_xinput_ana_map = new InputMapping<ControllerAnalogControlType>[]
            {
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.L_STICK_X, 0, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.L_STICK_Y, 1, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.R_STICK_X, 2, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.R_STICK_Y, 3, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.L_TRIGGER, 4, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.R_TRIGGER, 5, 0.0f, 1.0f)
            };

            result.dig = new List<InputMapping<ControllerDigitalControlType>>(default_xinput_dig_map);
            result.ana = new List<InputMapping<ControllerAnalogControlType>>(default_xinput_ana_map);
            return result;
        }

        /// <summary>
        /// Extra debug bindings that add_debug_xinput_mappings merges into the player's own XInput
        /// pad after every load.
        /// </summary>
        private MappingsSaveData get_xinput_debug_config()
        {
            var result = new MappingsSaveData();

            var debug_xinput_dig_map = new InputMapping<ControllerDigitalControlType>[]
            {
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.BLIMP_R_BUMPER, 9),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.SELECT, 5),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.MACRO_RECORD, 6),
                new InputMapping<ControllerDigitalControlType>(ControllerDigitalControlType.MACRO_PLAY, 7)
            };

            var debug_xinput_ana_map = new InputMapping<ControllerAnalogControlType>[]
            {
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.BLIMP_L_STICK_X, 0, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.BLIMP_L_STICK_Y, 1, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.BLIMP_R_STICK_X, 2, 0.0f, 1.0f),
                new InputMapping<ControllerAnalogControlType>(ControllerAnalogControlType.BLIMP_R_STICK_Y, 3, 0.0f, 1.0f)
            };

            result.dig = new List<InputMapping<ControllerDigitalControlType>>(debug_xinput_dig_map);
            result.ana = new List<InputMapping<ControllerAnalogControlType>>(debug_xinput_ana_map);
            return result;
        }

        /// <summary>
        /// Coroutine that waits for the first new button press on any connected device and binds it
        /// to con. A press counts only when the button is down now and was up in the baseline, so
        /// buttons already held when mapping starts are ignored.
        /// </summary>
        private IEnumerator add_digital_mapping(ControllerDigitalControlType con)
        {
            // Baseline snapshot for every device; disconnected devices keep an empty state so the
            // indexes still line up with m_controllers.
            var old_states = new List<NormalizedPCControllerState>(m_controllers.Count);
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var state = new NormalizedPCControllerState();
                var ctrl = m_controllers[i];
                if (ctrl.IsConnected()) ctrl.GetState(ref state);
                old_states.Add(state);
            }

            // Skips one frame so the press that started the mapping is not captured.
            yield return null;

            var state_iter = new NormalizedPCControllerState();
            while (true)
            {
                // Also bounded by old_states.Count, so devices added after the baseline are
                // ignored until the next mapping run.
                for (int i = 0; i < m_controllers.Count && i < old_states.Count; ++i)
                {
                    state_iter.Clear();
                    var ctrl = m_controllers[i];
                    if (ctrl.IsConnected())
                    {
                        ctrl.GetState(ref state_iter);
                        var old_state = old_states[i];
                        for (int b = 0; b < state_iter.buttons.Length; ++b)
                        {
                            // Edge detection against the baseline rather than the previous frame,
                            // so a button must be released and pressed again only if it was
                            // already down at the start.
                            if (state_iter.buttons[b] && !old_state.buttons[b])
                            {
                                var mapping = new InputMapping<ControllerDigitalControlType>();
                                mapping.vcon_name = InputSys.Global().GetDigitalControlName(con);
                                mapping.virt_control = con;
                                mapping.controller_id = ctrl.GetId();
                                mapping.control_idx = b;
                                mapping.controller_name = ctrl.GetName();
                                mapping.control_name = ctrl.GetButtonName(b);
                                mapping.deletable = true;

                                // Escape is skipped here so the scan keeps going; the wrapper in
                                // AddDigitalMapping sees Escape and stops stepping this coroutine.
                                if (escape_cancels_mapping()
                                    && ctrl.GetProductId() == KEYBOARD_PRODUCT_ID
                                    && b == KEYBOARD_ESC_BUTTON_IDX)
                                {
                                    // will be handled outside of coroutine
                                    // so user can cancel
                                    continue;
                                }

                                // Duplicate check on virtual control, device id and button index.
                                // An identical binding is not added twice, but the coroutine still
                                // ends as if it had succeeded.
                                bool add_mapping = true;
                                for (int d = 0; d < m_dig_controls.Count; ++d)
                                {
                                    var mappingInDictionary = m_dig_controls[d];
                                    if (mappingInDictionary.virt_control == con &&
                                        mappingInDictionary.controller_id == mapping.controller_id &&
                                        mappingInDictionary.control_idx == mapping.control_idx)
                                    {
                                        add_mapping = false;
                                        break;
                                    }
                                }

                                if (add_mapping)
                                    m_dig_controls.Add(mapping);
                                // Ends after the first qualifying press, whether or not it was
                                // added.
                                yield break;
                            }
                        }
                    }
                }

                // Nothing pressed this frame, so poll again next frame.
                yield return null;
            }
        }

        /// <summary>
        /// Coroutine for one-way axes such as triggers and pedals. It waits for an axis to move
        /// more than 0.4 from its baseline, tracks the furthest value while it stays more than 0.25
        /// away, and stores baseline as min and that peak as max.
        /// </summary>
        private IEnumerator add_unidirection_analog_mapping(ControllerAnalogControlType con)
        {
            var orig_states = new List<NormalizedPCControllerState>(m_controllers.Count);
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var state = new NormalizedPCControllerState();
                var ctrl = m_controllers[i];
                if (ctrl.IsConnected()) ctrl.GetState(ref state);
                orig_states.Add(state);
            }

            int act_con = -1;
            int act_axis = -1;
            float best_val = 0.0f;
            float val = 0.0f;
            float delta = 0.0f;

            var state_iter = new NormalizedPCControllerState();
            // The first connected device and axis, in list order, to pass the threshold wins; the
            // break leaves state_iter holding that device's state.
            while (act_con == -1)
            {
                yield return null;

                for (int i = 0; i < m_controllers.Count && i < orig_states.Count; ++i)
                {
                    var ctrl = m_controllers[i];
                    state_iter.Clear();
                    if (ctrl.IsConnected())
                    {
                        ctrl.GetState(ref state_iter);
                        for (int a = 0; a < state_iter.axes.Length; ++a)
                        {
                            // The offset is measured from the baseline snapshot, so resting values
                            // that are not zero, such as a pedal that idles at 1, still work.
                            float d = (state_iter.axes[a] - orig_states[i].axes[a]);
                            if (Mathf.Abs(d) > 0.4f)
                            {
                                act_con = i;
                                act_axis = a;
                                val = state_iter.axes[a];
                                delta = Mathf.Abs(d);
                                break;
                            }
                        }

                        if (act_con != -1) break;
                    }
                }
            }

            // Peak tracking: each pass first keeps the previous sample if it beat the current
            // best, then reads a new sample. For example, with baseline 0 and samples 0.5, 0.8,
            // 0.6, 0.1, best becomes 0.8 and the loop ends when 0.1 falls within 0.25 of the
            // baseline.
            best_val = val;
            while (delta > 0.25f)
            {
                yield return null;

                float diff = Mathf.Abs(best_val - orig_states[act_con].axes[act_axis]);
                if (delta > diff)
                {
                    best_val = val;
                }

                m_controllers[act_con].GetState(ref state_iter);
                val = state_iter.axes[act_axis];
                delta = Mathf.Abs(val - orig_states[act_con].axes[act_axis]);
            }

            // min is the resting baseline and max is the peak, so an axis whose value falls when
            // pressed gets min greater than max.
            var mapping = new InputMapping<ControllerAnalogControlType>();
            mapping.vcon_name = InputSys.Global().GetAnalogControlName(con);
            mapping.virt_control = con;
            mapping.controller_id = m_controllers[act_con].GetId();
            mapping.control_idx = act_axis;
            mapping.min = orig_states[act_con].axes[act_axis];
            mapping.max = best_val;
            mapping.controller_name = m_controllers[act_con].GetName();
            mapping.control_name = string.Format("Axis {0}", act_axis);
            mapping.deletable = true;

            // An existing binding of the same control, device and axis is recalibrated in place
            // rather than duplicated.
            bool add_mapping = true;
            for (int i = 0; i < m_ana_controls.Count; ++i)
            {
                var mappingInDictionary = m_ana_controls[i];
                if (mappingInDictionary.virt_control == con
                    && mappingInDictionary.controller_id == mapping.controller_id 
                    && mappingInDictionary.control_idx == mapping.control_idx)
                {
                    add_mapping = false;
                    mappingInDictionary.min = mapping.min;
                    mappingInDictionary.max = mapping.max;
                    break;
                }
            }

            if (add_mapping)
                m_ana_controls.Add(mapping);
        }

        /// <summary>
        /// Coroutine for two-way axes such as sticks and a steering wheel. The user moves the axis
        /// fully one way, then fully the other. Each end is taken as the extreme reached before the
        /// axis retreats 0.3 from it: the first becomes min, the second becomes max.
        /// </summary>
        private IEnumerator add_bidirection_analog_mapping(ControllerAnalogControlType con)
        {
            var orig_states = new List<NormalizedPCControllerState>(m_controllers.Count);
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var state = new NormalizedPCControllerState();
                var ctrl = m_controllers[i];
                if (ctrl.IsConnected()) ctrl.GetState(ref state);
                orig_states.Add(state);
            }

            int act_con = -1;
            int act_axis = -1;
            float delta = 0.0f;

            var state_iter = new NormalizedPCControllerState();
            while (act_con == -1)
            {
                yield return null;

                for (int i = 0; i < m_controllers.Count && i < orig_states.Count; ++i)
                {
                    var ctrl = m_controllers[i];
                    state_iter.Clear();
                    if (ctrl.IsConnected())
                    {
                        ctrl.GetState(ref state_iter);
                        for (int a = 0; a < state_iter.axes.Length; ++a)
                        {
                            // A lower threshold than the one-way case (0.3 against 0.4).
                            float d = (state_iter.axes[a] - orig_states[i].axes[a]);
                            if (Mathf.Abs(d) > 0.3f)
                            {
                                act_con = i;
                                act_axis = a;
                                // delta keeps its sign. A negative first move therefore makes the
                                // first sample below always replace best_val, since any absolute
                                // offset is larger.
                                delta = d;
                                break;
                            }
                        }

                        if (act_con != -1) break;
                    }
                }
            }

            // The device is fixed from here on; baseline-relative offsets for the first end use
            // orig_states[act_con].
            var controller = m_controllers[act_con];
            float max_delta = delta;
            float best_val = state_iter.axes[act_axis];
            float half_diff = max_delta;

            // First end: runs until the axis has come back at least 0.3 from its furthest offset.
            // For example, with baseline 0 and a push to -1, the loop stops once the axis is above
            // -0.7, and min is -1.
            do
            {
                yield return null;

                state_iter.Clear();
                controller.GetState(ref state_iter);
                half_diff = Mathf.Abs(state_iter.axes[act_axis] - orig_states[act_con].axes[act_axis]);
                if (half_diff > max_delta)
                {
                    best_val = state_iter.axes[act_axis];
                    max_delta = half_diff;
                }

            } while ((max_delta - half_diff) < 0.3f);

            // Second end: distances are now measured from min instead of the baseline. With min
            // -1, swinging to +1 gives distance 2, and the loop stops once the axis drops below
            // 0.7.
            float min = best_val;
            max_delta = Mathf.Abs(state_iter.axes[act_axis] - min);
            best_val = state_iter.axes[act_axis];
            do
            {
                yield return null;

                state_iter.Clear();
                controller.GetState(ref state_iter);
                half_diff = Mathf.Abs(state_iter.axes[act_axis] - min);
                if (half_diff > max_delta)
                {
                    best_val = state_iter.axes[act_axis];
                    max_delta = half_diff;
                }

            } while ((max_delta - half_diff) < 0.3f);

            // max holds the furthest raw value from min on the second swing; the axis direction
            // follows the order in which the user moved it.
            float max = best_val;

            var mapping = new InputMapping<ControllerAnalogControlType>();
            mapping.vcon_name = InputSys.Global().GetAnalogControlName(con);
            mapping.virt_control = con;
            mapping.controller_id = m_controllers[act_con].GetId();
            mapping.control_idx = act_axis;
            mapping.min = min;
            mapping.max = max;
            mapping.controller_name = m_controllers[act_con].GetName();
            mapping.control_name = string.Format("Axis {0}", act_axis);
            mapping.deletable = true;


            // Same recalibrate-or-append rule as the one-way mapping.
            bool add_mapping = true;
            for (int i = 0; i < m_ana_controls.Count; ++i)
            {
                var mappingInDictionary = m_ana_controls[i];
                if (mappingInDictionary.virt_control == con
                    && mappingInDictionary.controller_id == mapping.controller_id 
                    && mappingInDictionary.control_idx == mapping.control_idx)
                {
                    mappingInDictionary.min = min;
                    mappingInDictionary.max = max;
                    add_mapping = false;
                    break;
                }
            }

            if (add_mapping)
                m_ana_controls.Add(mapping);
        }
        #endregion

        #region Input Mapping Save/Load Methods
        /// <summary>
        /// Returns the text before the first '-' in a product id; this field is used as the
        /// devicemap file prefix.
        /// </summary>
        private static string get_pid_vid(string product_guid)
        {
            var guid_fields = product_guid.Split('-');
            return guid_fields[0];
        }

        /// <summary>
        /// Drops the first four characters of that field, e.g. "12345678" gives "5678". The input
        /// must be at least four characters long.
        /// </summary>
        private static string get_vid_from_pidvid(string pidvid)
        {
            return pidvid.Substring(4);
        }

        /// <summary>
        /// Maps a vendor code to the base name of a shared fallback devicemap, or "Unknown" when
        /// none is listed.
        /// </summary>
        private static string get_generic_devmap_filename_for_vid(string vid)
        {
            switch (vid)
            {
                case "0eb7": return "Generic_Fanatec";
                case "044f": return "Generic_Thrustmaster";
                case "046d": return "Generic_Logitech";
            }

            return "Unknown";
        }

        /// <summary>
        /// Per-user Config directory from the platform's local storage; it holds the per-player
        /// config files and the StandardConfigs output.
        /// </summary>
        private static string get_config_path()
        {
            var store = PlatformProxy.platformFeatures.GetLocalStorage();
            var locator_user = store.GetLocator(LocalStorageType.USER);
            return locator_user.GetSubdir("Config");
        }

        /// <summary>
        /// One file per player, e.g. player 0 gives "User0Controls.cfg".
        /// </summary>
        private static string get_config_filename(int player_idx)
        {
            return string.Format("User{0}Controls.cfg", player_idx);
        }

        /// <summary>
        /// Read-only per-product profiles ship under ControllerProfiles in the platform-specific
        /// streaming assets.
        /// </summary>
        private static string get_standard_config_path()
        {
            return Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.PlatformSpecific), "ControllerProfiles");
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read or parsed; any exception is
        /// swallowed, so callers must check for null.
        /// </summary>
        private MappingsSaveData load_mappings_from_file(string path)
        {
            MappingsSaveData d = null;
            if (File.Exists(path))
            {
                try
                {
                    string file = File.ReadAllText(path);
                    // Files are read without type-name handling, even though
                    // write_mappings_to_file writes them with it.
                    d = JsonConvert.DeserializeObject<MappingsSaveData>(file, new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.None
                    });
                }
                catch (Exception)
                {
                }
            }

            return d;
        }

        /// <summary>
        /// Serializes indented JSON with type names. Returns false instead of throwing on any
        /// failure.
        /// </summary>
        private bool write_mappings_to_file(MappingsSaveData d, string path)
        {
            try
            {
                string data = JsonConvert.SerializeObject(d, Formatting.Indented, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                });
                File.WriteAllText(path, data);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Stamps every loaded mapping with the real device id and display name before appending.
        /// Profiles on disk can therefore be shared across device instances. A null d is ignored.
        /// </summary>
        private void add_mappings(MappingsSaveData d, string instance_id, string controller_name)
        {
            if (d != null)
            {
                for (int i = 0; i < d.dig.Count; ++i)
                {
                    d.dig[i].controller_id = instance_id;
                    d.dig[i].controller_name = controller_name;
                }

                for (int i = 0; i < d.ana.Count; ++i)
                {
                    d.ana[i].controller_id = instance_id;
                    d.ana[i].controller_name = controller_name;
                }

                m_dig_controls.AddRange(d.dig);
                m_ana_controls.AddRange(d.ana);
            }
        }

        #region Entry points for Init or Input Device Change
        /// <summary>
        /// Full reload for this player. If the saved per-player config exists and parses, it is
        /// used and standard profiles are added only for allowed devices that it does not already
        /// cover. Otherwise only standard profiles are used. Debug XInput mappings are merged in
        /// last either way.
        /// </summary>
        private void load_mappings()
        {
            m_dig_controls.Clear();
            m_ana_controls.Clear();
            m_active_controllers.Clear();

            bool bMappingsProcessed = false;

            // has_saved_mappings and the Directory.Exists check both use the same config path, so
            // a file found here is read next.
            if (has_saved_mappings())
            {
                var cfg_fn = get_config_filename(m_player_idx);
                if (Directory.Exists(get_config_path()))
                {
                    var cfg_path = Path.Combine(get_config_path(), cfg_fn);

                    var d = load_mappings_from_file(cfg_path);
                    if (d != null)
                    {
                        // The parsed lists replace the working lists outright, so the saved file
                        // is the whole starting state.
                        m_dig_controls = d.dig;
                        m_ana_controls = d.ana;
                        // Must resolve first: add_standard_mappings uses m_active_controllers to
                        // skip devices that the saved config already maps.
                        resolve_active_devices();

                        add_standard_mappings();
                        bMappingsProcessed = true;
                    }
                }
            }

            // Reached when there is no saved file, or it could not be parsed.
            if (!bMappingsProcessed)
            {
                load_standard_mappings();
            }

            // NOTE: So that they don't show up in the editor
            add_debug_xinput_mappings();
        }

        /// <summary>
        /// Picks the devices this player may use and loads their product devicemap when they have
        /// no mappings yet. Player 1 gets only "XInput 1". Every other player index gets any other
        /// XInput pad. Non-XInput devices go only to player 0.
        /// </summary>
        private void add_standard_mappings()
        {
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var inst_id = m_controllers[i].GetId();
                bool allowed = false;
                if (inst_id.StartsWith("XInput"))
                {
                    if (m_player_idx == 1)
                    {
                        if (inst_id == "XInput 1") allowed = true;
                    }
                    else
                    {
                        if (inst_id != "XInput 1") allowed = true;
                    }
                }
                else
                {
                    // Non-XInput devices such as the keyboard and wheels default to player 0 only.
                    allowed = (m_player_idx == 0);
                }

                if (allowed)
                {
                    // A device that is already active already has mappings, from a saved config
                    // for example, so its profile is not layered on top.
                    var result_idx = m_active_controllers.Find(x => x.GetId() == inst_id);
                    if (result_idx == null)
                    {
                        add_standard_product_mappings(m_controllers[i].GetProductId(),
                                                        inst_id, m_controllers[i].GetName());
                    }
                }
            }
            resolve_active_devices();
        }

        /// <summary>
        /// Drops all current mappings and rebuilds them only from product profiles.
        /// </summary>
        private void load_standard_mappings()
        {
            m_dig_controls.Clear();
            m_ana_controls.Clear();
            m_active_controllers.Clear();

            add_standard_mappings();
        }

        /// <summary>
        /// Appends built-in defaults only for the XInput device whose id matches this player's
        /// index, e.g. player 2 maps "XInput 2". The existing lists are not cleared first.
        /// </summary>
        private void load_default_xinput_mappings()
        {
            // NOTE: This will only correctly affect Xbox or Windows XInput
            // controllers. Otherwise, it won't do anything
            var expected_inst_id = string.Format("XInput {0}", m_player_idx);
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var inst_id = m_controllers[i].GetId();
                if (inst_id.StartsWith("XInput"))
                {
                    if (inst_id == expected_inst_id)
                    {
                        var d = get_default_xinput_config();
                        add_mappings(d, inst_id, inst_id);
                    }
                }
            }
            resolve_active_devices();
        }

        /// <summary>
        /// Merges debug bindings into this player's XInput pad, removing any whose control and
        /// index this device already has, so repeated loads do not stack duplicates.
        /// </summary>
        private void add_debug_xinput_mappings()
        {
            var expected_inst_id = string.Format("XInput {0}", m_player_idx);
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var inst_id = m_controllers[i].GetId();
                if (inst_id.StartsWith("XInput"))
                {
                    if (inst_id == expected_inst_id)
                    {
                        var d = get_xinput_debug_config();
                        d.dig.RemoveAll(m => m_dig_controls.Exists(x => x.virt_control == m.virt_control && x.controller_id == inst_id && x.control_idx == m.control_idx));
                        d.ana.RemoveAll(m => m_ana_controls.Exists(x => x.virt_control == m.virt_control && x.controller_id == inst_id && x.control_idx == m.control_idx));
                        add_mappings(d, inst_id, inst_id);
                    }
                }
            }
            resolve_active_devices();
        }
        #endregion

        /// <summary>
        /// Only checks that the file exists; load_mappings decides whether it parses.
        /// </summary>
        private bool has_saved_mappings()
        {
            string fn = get_config_filename(m_player_idx);

            return File.Exists(Path.Combine(get_config_path(), fn));
        }

        private bool has_standard_mappings(string filename)
        {
            return File.Exists(Path.Combine(get_standard_config_path(), filename));
        }

        /// <summary>
        /// Looks up a devicemap in ControllerProfiles whose name starts with the device's first
        /// product-id field before an underscore. If none matches, it falls back to
        /// "&lt;vid&gt;_&lt;generic name&gt;.devicemap". The result is optionally rounded and
        /// stamped with this device's id and name.
        /// </summary>
        private void add_standard_product_mappings(string product_id, string instance_id, string product_name)
        {
            var json_config_folder = get_standard_config_path();
            if (Directory.Exists(json_config_folder))
            {
                var pid_vid = get_pid_vid(product_id);
                var vid = get_vid_from_pidvid(pid_vid);
                var devmap_search_pattern = string.Format("*.{0}", "devicemap");
                var devmaps = Directory.GetFiles(json_config_folder, devmap_search_pattern);
                string devmap_file = null;

                for (int i = 0; i < devmaps.Length; ++i)
                {
                    var devmap = devmaps[i];
                    // The last matching file in directory order wins if several share a prefix.
                    if (Path.GetFileNameWithoutExtension(devmap).Split('_')[0] == pid_vid
                        && File.Exists(devmap))
                    {
                        devmap_file = devmap;
                    }
                }

                // WARNING: This is a bit of potentially a risky decision. More
                // likely, we should be relying on an exact PID/VID/GUID mapping.
                // NOTE: Keeping these around so that USB wheels will auto-assoc
                // to a PID/VID(/GUID) that they can still "reasonably assume" is
                // correct for controls.
                if (devmap_file == null)
                {
                    // Fallback file name built from the vendor part only, e.g. a vendor with no
                    // listed generic name looks for "<vid>_Unknown.devicemap".
                    var default_controlmap_path = string.Format("{0}_{1}.{2}",
                        vid, get_generic_devmap_filename_for_vid(vid), "devicemap");
                    var default_controlmap_file = Path.Combine(json_config_folder, default_controlmap_path);
                    if (File.Exists(default_controlmap_file))
                    {
                        devmap_file = default_controlmap_file;
                    }
                }

                if (devmap_file != null)
                {
                    var d = load_mappings_from_file(devmap_file);
                    // Rounding snaps extents to halves so that slightly off saved values become
                    // clean limits, e.g. 0.98 becomes 1.
                    if (d != null && round_standard_mappings_on_load())
                    {
                        d.RoundExtents();
                    }
                    // add_mappings ignores a null result, so an unreadable profile adds nothing.
                    add_mappings(d, instance_id, product_name);
                }
            }
        }
        #endregion

        /// <summary>
        /// Only allocates state; devices must be added with AddController and mappings loaded by
        /// Init before input is read.
        /// </summary>
        public VirtualPCController(int player_id)
        {
            m_player_idx = player_id;
            m_name = string.Format("VirtualPCController{0}", player_id);
            m_controllers = new List<IPCController>();
            m_active_controllers = new List<IPCController>();
            m_states = new List<NormalizedPCControllerState>();
            // Initial capacity is the virtual control count for each kind.
            m_dig_controls = new List<InputMapping<ControllerDigitalControlType>>((int)ControllerDigitalControlType.MAX);
            m_ana_controls = new List<InputMapping<ControllerAnalogControlType>>((int)ControllerAnalogControlType.MAX);
        }

        /// <summary>
        /// Loads mappings for the current run mode, then registers with InputSys and attaches to
        /// this player's controls. Devices should already be added so that profiles and active
        /// devices can resolve.
        /// </summary>
        public void Init()
        {
            // The game project uses saved and product mappings; any other run mode gets only the
            // XInput defaults for this player's pad.
            if (AppManager.AppRunModeIsGameProject())
            {
                load_mappings();

                if (should_force_default_xinput_controls())
                {
                    load_default_xinput_mappings();
                }
            }
            else
            {
                // Always use simple defaults for DORNEMEXEditor
                load_default_xinput_mappings();
            }

            // Registration comes after loading, so the first GetState already sees resolved
            // mappings.
            InputSys.Global().RegisterDevice(this);
            var player_controls = InputSys.Global().GetPlayerControls(m_player_idx);
            player_controls.AssociateDevice(this);
        }

        /// <summary>
        /// Does not resolve mappings; call ResolveActiveDevices or a load method for the new device
        /// to become active.
        /// </summary>
        public void AddController(IPCController dev)
        {
            m_controllers.Add(dev);
        }

        /// <summary>
        /// Removes the device and its state slot at the same index. Other mappings' controller_idx
        /// values are not renumbered until the next resolve.
        /// </summary>
        public void RemoveController(IPCController dev)
        {
            m_controllers.Remove(dev);
            // IndexOf uses the list's default equality, so the same device instance must be passed
            // in.
            int active_index = m_active_controllers.IndexOf(dev);
            if (active_index >= 0)
            {
                m_active_controllers.RemoveAt(active_index);
                m_states.RemoveAt(active_index);
            }
        }

        /// <summary>
        /// Refreshes each active device's state slot; call it before GetState each frame.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < m_active_controllers.Count; ++i)
            {
                var state = m_states[i];
                m_active_controllers[i].GetState(ref state);
            }
        }

        void IVirtualPCController.ResolveActiveDevices()
        {
            resolve_active_devices();
        }

        /// <summary>
        /// No effect when there is no keyboard or it exposes no keyboard interface.
        /// </summary>
        void IVirtualPCController.SetKeyboardMuted(bool b)
        {
            var keyboard = find_keyboard();
            if (keyboard != null)
            {
                var ikeyboard = keyboard.GetKeyboard();
                if (ikeyboard != null)
                {
                    ikeyboard.SetMuted(b);
                }
            }
        }

        /// <summary>
        /// Wraps the recording coroutine so it can be abandoned: each step checks Escape first and
        /// stops before the inner coroutine advances again, leaving the mappings unchanged.
        /// </summary>
        IEnumerator IVirtualPCController.AddDigitalMapping(ControllerDigitalControlType con)
        {
            var nc = new NestedCoroutineIterator(add_digital_mapping(con));
            while (nc.Update())
            {
                if (escape_cancels_mapping())
                {
                    if (peek_keyboard_button_is_down(KEYBOARD_ESC_BUTTON_IDX))
                    {
                        yield break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Triggers and the clutch use one-way calibration; every other axis, sticks included, uses
        /// two-way calibration.
        /// </summary>
        IEnumerator IVirtualPCController.AddAnalogMapping(ControllerAnalogControlType con)
        {
            IEnumerator iter = null;
            switch (con)
            {
                case ControllerAnalogControlType.L_TRIGGER:
                case ControllerAnalogControlType.R_TRIGGER:
                case ControllerAnalogControlType.CLUTCH_PEDAL:
                    iter = add_unidirection_analog_mapping(con);
                    break;
                default:
                    iter = add_bidirection_analog_mapping(con);
                    break;
            }

            var nc = new NestedCoroutineIterator(iter);
            while (nc.Update())
            {
                if (escape_cancels_mapping())
                {
                    if (peek_keyboard_button_is_down(KEYBOARD_ESC_BUTTON_IDX))
                    {
                        yield break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not skip the next element. Mappings that are not
        /// deletable stay while obey_deletable returns true.
        /// </summary>
        void IVirtualPCController.ClearDigitalMappingsForControl(ControllerDigitalControlType con)
        {
            for (int i = m_dig_controls.Count - 1; i >= 0; --i)
            {
                if (m_dig_controls[i].virt_control == con)
                {
                    if (m_dig_controls[i].deletable || !obey_deletable())
                    {
                        m_dig_controls.RemoveAt(i);
                    }
                }
            }
        }

        void IVirtualPCController.ClearAnalogMappingsForControl(ControllerAnalogControlType con)
        {
            for (int i = m_ana_controls.Count - 1; i >= 0; --i)
            {
                if (m_ana_controls[i].virt_control == con)
                {
                    if (m_ana_controls[i].deletable || !obey_deletable())
                    {
                        m_ana_controls.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a read-only list of wrappers over the same mapping objects, so later changes to
        /// a mapping show through it.
        /// </summary>
        IList<IInputMapping<ControllerDigitalControlType>> IVirtualPCController.GetDigitalMappings()
        {
            return m_dig_controls.ConvertAll(x => x as IInputMapping<ControllerDigitalControlType>).AsReadOnly();
        }

        IList<IInputMapping<ControllerAnalogControlType>> IVirtualPCController.GetAnalogMappings()
        {
            return m_ana_controls.ConvertAll(x => x as IInputMapping<ControllerAnalogControlType>).AsReadOnly();
        }

        /// <summary>
        /// Writes the whole working lists, built-in and debug entries included, to this player's
        /// config file. Directory or write errors are swallowed.
        /// </summary>
        void IVirtualPCController.SaveMappings()
        {
            var cfg_fn = get_config_filename(m_player_idx);
            try
            {
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(get_config_path());
                if (Directory.Exists(get_config_path()))
                {
                    {
                        var d = new MappingsSaveData();
                        d.dig = m_dig_controls;
                        d.ana = m_ana_controls;
                        var cfg_path = Path.Combine(get_config_path(), cfg_fn);
                        write_mappings_to_file(d, cfg_path);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes one devicemap per active device into Config/StandardConfigs, holding only that
        /// device's mappings.
        /// </summary>
        void IVirtualPCController.SaveStandardProductMappings()
        {
            var save_folder = "StandardConfigs";
            var cfg_path = Path.Combine(get_config_path(), save_folder);
            try
            {
                Directory.CreateDirectory(cfg_path);
                if (Directory.Exists(cfg_path))
                {
                    for (int i = 0; i < m_active_controllers.Count; ++i)
                    {
                        var inst_id = m_active_controllers[i].GetId();
                        // Mappings are selected by device id; add_mappings restamps the id when
                        // the file is loaded again.
                        var controller_dig_controls = m_dig_controls.FindAll(x => x.controller_id == inst_id);
                        var controller_ana_controls = m_ana_controls.FindAll(x => x.controller_id == inst_id);

                        var d = new MappingsSaveData();
                        d.dig = controller_dig_controls;
                        d.ana = controller_ana_controls;

                        // File name is the product-id prefix, an underscore, then the device name,
                        // matching the prefix that add_standard_product_mappings searches for. The
                        // files are written under the user config folder, not ControllerProfiles.
                        var file_name = string.Format("{0}_{1}.devicemap", get_pid_vid(m_active_controllers[i].GetProductId()),
                            m_active_controllers[i].GetName());
                        var cfg_file = Path.Combine(cfg_path, file_name);
                        write_mappings_to_file(d, cfg_file);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        bool IVirtualPCController.HasSavedMappings()
        {
            return has_saved_mappings();
        }

        bool IVirtualPCController.HasStandardMappings(string filename)
        {
            return has_standard_mappings(filename);
        }

        void IVirtualPCController.LoadMappings()
        {
            load_mappings();
        }

        void IVirtualPCController.LoadStandardMappings()
        {
            load_standard_mappings();
        }

        void IVirtualPCController.AddStandardMappings()
        {
            add_standard_mappings();
        }

        void IVirtualPCController.LoadDefaultXInputMappings()
        {
            load_default_xinput_mappings();
        }

        #region IMGIInputDevice Interface
        string IMGIInputDevice.GetName()
        {
            return m_name;
        }

        string IMGIInputDevice.GetDisplayName()
        {
            return "Controller";
        }

        /// <summary>
        /// Adds this player's physical input into s without resetting it, so other devices writing
        /// the same state combine with it.
        /// </summary>
        void IMGIInputDevice.GetState(ref VirtualControllerState s)
        {
            for (int i = 0; i < m_dig_controls.Count; ++i)
            {
                var control = m_dig_controls[i];
                // Inactive mappings point at no device and are skipped.
                if (control.active)
                {
                    var state = m_states[control.controller_idx];
                    if (state.IsControllerInUse())
                    {
                        // Once any mapping sets a button, later mappings cannot clear it, so all
                        // bindings for a button act as OR.
                        if (!s.GetButton(control.virt_control))
                        {
                            s.SetButton(control.virt_control, state.buttons[control.control_idx]);
                        }
                    }
                }
            }

            for (int i = 0; i < m_ana_controls.Count; ++i)
            {
                var control = m_ana_controls[i];
                if (control.active)
                {
                    var state = m_states[control.controller_idx];
                    if (state.IsControllerInUse())
                    {
                        float old_val = s.GetAnalog(control.virt_control);

                        float vmin, vmax;
                        PlayerControls.GetAnalogRange(control.virt_control, out vmin, out vmax);
                        // Converts the raw axis from the mapping's min..max extents into the
                        // virtual control's range given by PlayerControls.GetAnalogRange.
                        float new_val = DORNEMEXMath.Map(control.min, control.max, vmin, vmax, state.axes[control.control_idx]);

                        // The mapping with the larger magnitude wins: with values 0.3 and -0.7 for
                        // the same stick, -0.7 is kept.
                        if (Mathf.Abs(old_val) < Mathf.Abs(new_val))
                        {
                            s.SetAnalog(control.virt_control, new_val);
                        }
                    }
                }
            }
        }

        // NOTE: This is a bit wasteful, because we could
        // rely on the caller to do this as a shortcut for
        // our InputSys object.
        bool IMGIInputDevice.IsPrimaryDevice()
        {
            return true;
        }

        /// <summary>
        /// Sends the same force to every active device.
        /// </summary>
        void IMGIInputDevice.SetForceFeedback(float force)
        {
            for (int i = 0; i < m_active_controllers.Count; ++i)
            {
                m_active_controllers[i].SetForceFeedback(force);
            }
        }

        void IMGIInputDevice.SetRumble(float rumble1, float rumble2)
        {
            for (int i = 0; i < m_active_controllers.Count; ++i)
            {
                m_active_controllers[i].SetRumble(rumble1, rumble2);
            }
        }

        bool IMGIInputDevice.DoesPersistAssociation()
        {
            return false;
        }

        void IMGIInputDevice.OnAssociated(int player_idx)
        {
        }

        void IMGIInputDevice.OnUnassociated()
        {
        }

        void IMGIInputDevice.OnEnterTrack()
        {
        }

        void IMGIInputDevice.OnLeaveTrack()
        {
        }

        /// <summary>
        /// Combines the capability flags of every registered device, active or not.
        /// </summary>
        DeviceCaps IMGIInputDevice.GetCaps()
        {
            DeviceCaps caps = DeviceCaps.NONE;
            for (int i = 0; i < m_controllers.Count; ++i)
            {
                var device = m_controllers[i];
                caps |= device.GetCaps();
            }

            return caps;
        }

        /// <summary>
        /// False when no player state exists; otherwise the per-player wheel hint.
        /// </summary>
        bool IMGIInputDevice.IsWheel()
        {
            return GSProxy.playerState != null && GSProxy.playerState.GetPerPlayerSettingsData(m_player_idx).wheelHint;
        }

        /// <summary>
        /// Per-player steering range, or 360 when no player state exists.
        /// </summary>
        float IMGIInputDevice.GetWheelSteeringRange()
        {
            if (GSProxy.playerState != null)
            {
                return GSProxy.playerState.GetPerPlayerSettingsData(m_player_idx).steeringRange;
            }
            return 360.0f;
        }

        /// <summary>
        /// Passes the same telemetry to every active device.
        /// </summary>
        void IMGIInputDevice.UpdateTelemetry(TelemetryData d)
        {
            for (int i = 0; i < m_active_controllers.Count; ++i)
            {
                m_active_controllers[i].UpdateTelemetry(d);
            }
        }

        /// <summary>
        /// This device has no Xbox One controller object to return.
        /// </summary>
        IMGIXboxOneController IMGIInputDevice.GetXboxOneController()
        {
            return null;
        }
        #endregion
    }
}
