/*
 * Runs a one-stage popup that binds a physical button to one digital game control for one player.
 * mach_init sets HA_ACCEPT as the default return, names the control in the body text and shows
 * only the cancel button. mach_update then yields the virtual controller's AddDigitalMapping
 * result with no Accept confirmation first. It ends early on non-PC platforms or when the player
 * has no virtual controller.
 */
using System.Collections;
using DORNEMEX.Input;
using DORNEMEX.Platform.PC;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Popups.Options_MapButton_Popup
{
    public class Options_MapButton_PopupReturn : HandlerReturn
    {
        public bool accept;

        public Options_MapButton_PopupReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    public class Options_MapButton_PopupHandler : AMachScreenHandler<Options_MapButton_PopupReturn>
    {
        private readonly ControllerDigitalControlType m_control;
        private readonly int m_player_idx = 0;

        public Options_MapButton_PopupHandler(HandlerAction action_to_enter, ControllerDigitalControlType c, int player_idx) : 
            base(typeof(Options_MapButton_Popup).ToString(), action_to_enter)
        {
            m_control = c;
            m_player_idx = player_idx;
        }

        protected override void mach_init()
        {
            Options_MapButton_PopupReturn default_return = new Options_MapButton_PopupReturn(HandlerAction.HA_ACCEPT);
            SetReturnValue(default_return);

            base.mach_init();

            // The control's display name comes from InputSys. For a control named Jump, the text
            // reads "Press the button you want to use for Jump."
            string body_text = string.Format("Press the button you want to use for {0}.\n\nPress Escape to cancel.", InputSys.Global().GetDigitalControlName(m_control));
            m_screen.DoImmediateAction("SetBodyText", body_text);
            m_screen.DoImmediateAction("DisplayAcceptButton", false);
            m_screen.DoImmediateAction("DisplayCancelButton", true);
        }

        protected override IEnumerator mach_update()
        {
            IPCPlatformFeatures pc_platform = (PlatformProxy.platformFeatures as IPCPlatformFeatures);
            if(pc_platform == null)
            {
                yield break;
            }

            IVirtualPCController player_controller = pc_platform.GetPCControllerManager().GetVirtualController(m_player_idx);
            if(player_controller == null)
            {
                // This might happen on a hot-plug situation. Probably a rare error condition.
                yield break;
            }
            // Mapping starts on the first update pass, because this popup has no rest position to
            // confirm.
            yield return player_controller.AddDigitalMapping(m_control);
        }

        public override Options_MapButton_PopupReturn GetExitValue()
        {
            return new Options_MapButton_PopupReturn(HandlerAction.HA_EXIT);
        }
    }
}
