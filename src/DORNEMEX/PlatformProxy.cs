using DORNEMEX.Globals;
using DORNEMEX.Platform.Steam;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;

namespace DORNEMEX
{
  /// <summary>
  /// Single access point for platform services. The constructor always creates the Steam
  /// implementations.
  /// </summary>
  public class PlatformProxy : Singleton<PlatformProxy>
  {
    private readonly IPlatformFeatures         m_plat_features;
    private readonly IPlatformUserFeatures     m_plat_user_features;
    private bool                               m_user_begun;
    
    public static IPlatformUserFeatures platformUserFeatures
    {
      get
      {
        AppManager.AppRunModeIsGameProject();
            
        return Instance.m_plat_user_features;
      }
    }
    
    public static IPlatformFeatures platformFeatures
    {
      get
      {
        return Instance.m_plat_features;
      }
    }

    public PlatformProxy()
    {
      m_plat_features      = new SteamPlatformFeatures();
      m_plat_user_features = new SteamPlatformUserFeatures();
    }

    public static Coroutine UserBegin()
    {
      // The flag is set before the coroutine starts, so hasUserBegun is already true while
      // UserBegin is still running.
      Instance.m_user_begun = true;
      return DORNEMEXCoroutine.Start("PlatformProxy.Begin", Instance.m_plat_user_features.UserBegin() ).theCoroutine;
    }

    public static Coroutine UserEnd()
    {
      // Cleared before the end coroutine runs, so hasUserBegun is already false while UserEnd is
      // still in progress.
      Instance.m_user_begun = false;
      return DORNEMEXCoroutine.Start("PlatformProxy.End", Instance.m_plat_user_features.UserEnd()).theCoroutine;
    }

    public static bool hasUserBegun
    {
      get { return Instance.m_user_begun; }
    }
    
    // Returns true if an invite is pending or if a party has been joined already.
    public static bool SneakIsInvitePendingPotentiallyBeforeUserBegun()
    {
      // Reads the invite manager without checking hasUserBegun, so this can be called before
      // UserBegin. A missing manager counts as no invite.
      IPlatformInviteManager invite_mgr = Instance.m_plat_user_features.GetInviteManager();
      return invite_mgr != null && ( invite_mgr.HasInvitation() || invite_mgr.HasParty() );
    }

    public static Coroutine PlatformInit()
    {
      // Must be called before Init(), because things like language detection (which
      // is in platformFeatures.InitLocalization(), which is called by Init()), rely on platform
      // specific information that may require this call.
      return DORNEMEXCoroutine.StartCoroutine(Instance.m_plat_features.PlatformInit());
    }
  }
}
