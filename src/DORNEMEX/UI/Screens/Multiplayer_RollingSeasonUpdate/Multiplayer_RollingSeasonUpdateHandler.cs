/*
 * Drives the multiplayer Rolling Season update screen and reports how it ended. On transition it
 * finds the local user on the net connection and pushes that user's name and participant id into
 * the screen. After the screen's own transition it either reports network errors or marks the
 * result as an error until input arrives. The update loop accepts on the accept button or after
 * two seconds, while watching the net model for loss or errors. The shared retVal object carries
 * the drop-out flag from the error callback into the reported result.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate;
using DORNEMEX.GameState;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate
{
    public class Multiplayer_RollingSeasonUpdateReturn : HandlerReturn{
        public Multiplayer_RollingSeasonUpdateReturn(HandlerAction action_to_exit)
          :base(action_to_exit)
        {
        }
        /// <summary>
        /// drop_out is set only by catch_bounce_error; disconnected starts true and is cleared only
        /// on accept.
        /// </summary>
        public bool drop_out = false;
        public bool disconnected = true;
    }
    public class Multiplayer_RollingSeasonUpdateHandler
      : AMachScreenHandler<Multiplayer_RollingSeasonUpdateReturn>
    {
        bool m_should_exit;
        Multiplayer_RollingSeasonUpdateReturn retVal
          = new Multiplayer_RollingSeasonUpdateReturn(HandlerAction.HA_ERROR);

        public Multiplayer_RollingSeasonUpdateHandler()
          : base(typeof(Multiplayer_RollingSeasonUpdate).ToString(), HandlerAction.HA_PRESENT)
        {
        }

        protected override IEnumerator mach_transition_on()
        {
            // Reported first so that any early exit below ends with HA_ERROR.
            SetReturnValue(retVal);
            var net_model = GSProxy.gameState.GetNetGameModel();
            // Any exit() here sets m_should_exit, so mach_update's loop never runs and the result
            // stays HA_ERROR. If the model already has an error, the screen is left uninitialized.
            if (null == net_model) {
                exit();
            } else if (!net_model.HasError()) {
                var connection = get_connection();
                if (null == connection) {
                    exit();
                } else {
                    // find identity of local user
                    var local_user =
                      MultiplayerUtil.FindLocalUser(connection.GetUsers());
                    if (null == local_user) {
                        exit();
                    } else {
                        // call raw handler with local user info from game server's model
                        m_screen.DoImmediateAction<RollingSeason_User_Name>(
                          "SetUserName",
                          new RollingSeason_User_Name( local_user.name
                                                     , local_user.isVerifiedUser));
                        m_screen.DoImmediateAction<ParticipantId>(
                            "InitializeScreen",
                            local_user.participantId);
                    }
                }
            }
            yield return base.mach_transition_on();

            if( null != net_model && net_model.HasError())
            {
                yield return handle_mp_errors(net_model);
            }
            else
            {
                // With no error, the result is a fresh HA_ERROR until mach_update replaces it on
                // accept or timeout.
                SetReturnValue(new Multiplayer_RollingSeasonUpdateReturn(HandlerAction.HA_ERROR));
            }
        }
        protected override IEnumerator mach_update()
        {
            // Countdown in seconds: the screen accepts on its own after about 2 seconds of frames,
            // even with no input.
            float wait_time = 2f;
            while (!m_should_exit) {
                wait_time -= Time.deltaTime;
                if (m_input_state.ACCEPT_BTN || wait_time <= 0f) {
                    m_should_exit = true;
                    retVal = new Multiplayer_RollingSeasonUpdateReturn(HandlerAction.HA_ACCEPT);
                    retVal.disconnected = false;
                    SetReturnValue(retVal);
                }

                // Checked even on the frame that accepted, so an error there is still reported
                // before the loop ends.
                var net_game_model = GSProxy.gameState.GetNetGameModel();
                if (null == net_game_model) {
                    exit();
                    yield break;
                }
                if (net_game_model.HasError()) {
                    yield return handle_mp_errors(net_game_model);
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Always a fresh HA_EXIT result, independent of retVal.
        /// </summary>
        public override Multiplayer_RollingSeasonUpdateReturn GetExitValue()
        {
            return new Multiplayer_RollingSeasonUpdateReturn(HandlerAction.HA_EXIT);
        }

        static INetGameConnection
          get_connection()
        {
            var net_model = GSProxy.gameState.GetNetGameModel();
            if( null == net_model ) return null;
            return net_model.Connection();
        }

        void exit()
        {
            m_should_exit = true;
        }

        IEnumerator handle_mp_errors(INetGameModel ngm)
        {
            yield return MultiplayerErrorHelper.ReportErrors(ngm,
                                                             catch_bounce_error);
            m_should_exit = true;
            // retVal is whichever instance is current: the initial HA_ERROR one or the HA_ACCEPT
            // one from mach_update. Without a bounce, the earlier return value stands.
            if(retVal.drop_out) {
                SetReturnValue(retVal);
            }
        }

        void catch_bounce_error(INetError e)
        {
            if(e.UserShouldGetBouncedToMainMenu()) {
                retVal.drop_out = true;
            }
        }
    }
}
