/*
 * Checks each active player's controls once per frame. When a player has no primary device, it
 * disables UI input and shows a controller prompt until an unowned device presses the SOUTH
 * button, then binds that device to the player. Begin starts the watching coroutine. End asks it
 * to stop and yields until the coroutine reports IDLE. The index of the player being waited on can
 * be read through the interface, and is -1 when no player is waiting.
 */
using UnityEngine;
using System.Collections;
using DORNEMEX.Input;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX
{
  public class DisconnectedControllerMonitor : IDisconnectedControllerMonitor
  {
    private int m_num_players = 1;
    private enum UpdateCheckState
    {
      IDLE,
      RUNNING,
      END_REQUESTED
    };

    private UpdateCheckState m_update_check_state = UpdateCheckState.IDLE;
    private int m_player_missing_controller = -1;

    private IEnumerator detect_and_associate_controller_for_player( int player_idx )
    {
      m_player_missing_controller = player_idx;

      InputSys.Global().SetUIEnabled( false );
      PlatformCriticalMessage.Enable( UserControllerPromptType.CONTROLLER );

      IPlayerControls pc = InputSys.Global().GetPlayerControls( player_idx );

      while ( !pc.HasPrimaryDevice() )
      {
        IMGIInputDevice device_down = InputSys.Global().FindDevicePressingButton( ControllerDigitalControlType.SOUTH );
        // Devices that any player already owns are ignored, so pressing a button on another
        // player's controller cannot take it over.
        if ( device_down != null && InputSys.Global().AnyPlayerOwnsDevice( device_down ) == false )
        {
          pc.AssociateDevice( device_down );
        }
        // wait for a frame
        yield return null;
      }

      // Recorded button hits are dropped before UI input is re-enabled, such as the SOUTH press
      // that claimed the device.
      pc.ClearButtonHits();

      PlatformCriticalMessage.Disable();
      InputSys.Global().SetUIEnabled( true );

      m_player_missing_controller = -1;
    }

    private IEnumerator update_user_and_controller_check()
    {
      m_update_check_state = UpdateCheckState.RUNNING;

      while ( true )
      {
        // handle any end requests
        if ( m_update_check_state == UpdateCheckState.END_REQUESTED )
        {
          break;
        }

        // look for any disconnected controllers
        for ( int player_idx = 0; player_idx < m_num_players; player_idx++ )
        {
          IPlayerControls pc = InputSys.Global().GetPlayerControls( player_idx );

          if ( pc.GetPrimaryDevice() == null )
          {
            // An End request is checked only at the top of each outer pass, never inside this
            // prompt for a missing controller.
            yield return detect_and_associate_controller_for_player( player_idx );
          }
        }

        // wait for a frame
        yield return null;
      }

      // we're done!
      m_update_check_state = UpdateCheckState.IDLE;
    }

    public void Begin()
    {
      // Begin always resets the count to one player, so SetNumberPlayers has to be called after
      // Begin to watch more players.
      m_num_players = 1;
      DORNEMEXCoroutine.StartCoroutine( update_user_and_controller_check() );
    }

    public IEnumerator End()
    {
      m_update_check_state = UpdateCheckState.END_REQUESTED;

      // we need to wait for the coroutine to actually finish
      for( ; m_update_check_state != UpdateCheckState.IDLE; )
      {
        yield return null;
      }
    }

    void IDisconnectedControllerMonitor.SetNumberPlayers( int num )
    {
      m_num_players = num;
    }

    int IDisconnectedControllerMonitor.GetDisconnectedControllerPlayerIdx()
    {
      return m_player_missing_controller;
    }
  }
}
