/*
 * Turns vsync on only while a track or a fullscreen movie is active, and turns it off otherwise. A
 * counter records how many such regions are open, so overlapping regions keep vsync on until the
 * last one closes. The sync interval is 1 on enhanced hardware and 2 otherwise.
 */
using UnityEngine;

namespace DORNEMEX
{
  public class PS4VsyncPolicy : IPlatformVsyncPolicy
  {
    /************************************************************************************************/
    private int m_vsync_region_counter;

    /************************************************************************************************/
    private static int get_vsync_count()
    {
      bool b_is_enhanced = PlatformProxy.platformFeatures.GetPlatformType().isEnhanced;
      // A vSyncCount of 2 waits for every second vertical blank, so a 60 Hz display is capped at
      // 30 frames per second. Enhanced hardware syncs on every blank.
      int result = b_is_enhanced ? 1 : 2;
      return result;
    }
    /************************************************************************************************/
    public PS4VsyncPolicy()
    {
      m_vsync_region_counter = 0;
      // Vsync starts off, and only an enter notification turns it on.
      QualitySettings.vSyncCount = 0;
    }

    /************************************************************************************************/
    private void enter_vsync_region()
    {
      m_vsync_region_counter++;
      if (m_vsync_region_counter > 0)
      {
        UnityEngine.QualitySettings.vSyncCount = get_vsync_count();
      }
    }

    /************************************************************************************************/
    private void leave_vsync_region()
    {
      // Enter and leave calls must be paired. Entering a track and then a movie gives a count of
      // 2. Leaving the movie gives 1, and vsync stays on. Leaving the track gives 0, and vsync
      // turns off.
      m_vsync_region_counter--;
      if (m_vsync_region_counter <= 0)
      {
        UnityEngine.QualitySettings.vSyncCount = 0;
      }
    }

    /************************************************************************************************/
    void IPlatformVsyncPolicy.NotifyEnterTrack()
    {
      enter_vsync_region();
    }

    /************************************************************************************************/
    void IPlatformVsyncPolicy.NotifyLeaveTrack()
    {
      leave_vsync_region();
    }

    /************************************************************************************************/
    void IPlatformVsyncPolicy.NotifyEnterFullscreenMovie()
    {
      enter_vsync_region();
    }

    /************************************************************************************************/
    void IPlatformVsyncPolicy.NotifyLeaveFullscreenMovie()
    {
      leave_vsync_region();
    }

    /************************************************************************************************/
  }
}
