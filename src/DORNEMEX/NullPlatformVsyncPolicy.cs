/*
 * Vsync policy in which every notification does nothing, so vsync settings are left as they are.
 */
using UnityEngine;

namespace DORNEMEX
{
  public class NullPlatformVsyncPolicy : IPlatformVsyncPolicy
  {
    void IPlatformVsyncPolicy.NotifyEnterTrack()
    {
    }

    void IPlatformVsyncPolicy.NotifyLeaveTrack()
    {
    }

    void IPlatformVsyncPolicy.NotifyEnterFullscreenMovie()
    {
    }

    void IPlatformVsyncPolicy.NotifyLeaveFullscreenMovie()
    {
    }
  }
}
