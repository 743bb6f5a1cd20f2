/*
 * Shows one player's live throttle, brake and steering on three sliders. The screen does nothing
 * until "SetPlayerIdx" arrives. That message stores the index and builds rate-controlled throttle
 * and brake inputs from the player's rate settings. After that, FixedUpdate feeds raw controller
 * analog values into those inputs, and Update copies their current values to the sliders. Steering
 * goes to its slider directly from the controller.
 */
using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using DORNEMEX.Input;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Popups.TestInput_Popup
{
    public class TestInput_Popup : AMachScreen
    {
        [SerializeField] InputSlider m_brake_slider;
        [SerializeField] InputSlider m_throttle_slider;
        [SerializeField] InputSlider m_steering_slider;
        private RateControlledInput m_throttle_input;
        private RateControlledInput m_brake_input;
        /// <summary>
        /// -1 means no player has been set yet, and both FixedUpdate and Update skip all work until
        /// it is 0 or more.
        /// </summary>
        private int m_player_idx = -1;

        /// <summary>
        /// Builds new throttle and brake inputs on each call, so changing the player resets any
        /// earlier rate state.
        /// </summary>
        private void set_player_idx(int idx)
        {
            m_player_idx = idx;
            PerPlayerSettings player_settings = GSProxy.playerState.GetPerPlayerSettingsData(idx);
            m_throttle_input = new RateControlledInput(0.3f, 0.075f, player_settings.throttleRate);
            m_brake_input = new RateControlledInput(0.3f, 0.3f, player_settings.brakeRate);
        }

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<int>("SetPlayerIdx", set_player_idx);
            base.mach_init();
        }

        /// <summary>
        /// Feeds the inputs at the fixed timestep, so the rate-limited value changes at a steady
        /// step rate whatever the frame rate is.
        /// </summary>
        private void FixedUpdate()
        {
            if (m_player_idx >= 0)
            {
                IGameControllerState controller_state = InputSys.Global().GetPlayerControls(m_player_idx).GetGameControllerState();
                if (m_throttle_input != null)
                {
                    m_throttle_input.UpdateVal(controller_state.GetAnalog(GameAnalogControlType.THROTTLE));
                }
                if (m_brake_input != null)
                {
                    m_brake_input.UpdateVal(controller_state.GetAnalog(GameAnalogControlType.BRAKE));
                }
            }
        }

        /// <summary>
        /// Only reads values here. The throttle and brake sliders show the rate-limited value,
        /// while steering shows the raw analog value.
        /// </summary>
        private void Update()
        {
            if (m_player_idx >= 0)
            {
                IGameControllerState controller_state = InputSys.Global().GetPlayerControls(m_player_idx).GetGameControllerState();
                if (m_brake_input != null)
                {
                    m_brake_slider.selectedAmt = m_brake_input.GetVal();
                }
                if (m_throttle_input != null)
                {
                    m_throttle_slider.selectedAmt = m_throttle_input.GetVal();
                }
                m_steering_slider.selectedAmt = controller_state.GetAnalog(GameAnalogControlType.STEER);
            }
        }
    }
}
