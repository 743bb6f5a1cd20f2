/*
 * Reasons a session can end, from a user request to a received error.
 */
using UnityEngine;

namespace DORNEMEX.GameState
{
  public enum DisconnectReason
  {
    UserRequest,
    HorrificSynchronization,
    GameIsSuspended,
    PlayerInactivity,
    PlayerDrivingBackwards,
    ReceivedError
  }
}
