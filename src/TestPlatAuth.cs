/*
 * Test login: builds a session-create request whose JSON token carries the player name, a hex hash
 * of the device identifier and a user id from the command line. The platform id is "test", or
 * "spec" when the command line allows browsing all multiplayer sessions. Chat, hooks and disposal
 * do nothing.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;


class TestPlatAuth : IPlatformAuth
{
    /// <summary>
    /// Every field is written by JsonConvert into the request's auth_token.
    /// </summary>
    private struct AuthToken
    {
        public string username;
        public string device_uid;
        public string esport_platform_uid;
    }

    private AuthToken m_auth;

    /// <summary>
    /// Returns false, so the example error branch in MakeUserCreateRequest is never taken.
    /// </summary>
    static bool should_produce_test_errors()
    {
        return false;
    }

    public TestPlatAuth()
    {
        string pn = GSProxy.GetPlayerName(0);
        m_auth.username = pn;
        // Formatted as eight uppercase hex digits of the identifier string's hash code, not the
        // raw identifier.
        m_auth.device_uid = SystemInfo.deviceUniqueIdentifier.GetHashCode().ToString("X8");

        var cmd_line = PlatformProxy.platformFeatures.GetCommandLineParams();
        m_auth.esport_platform_uid = cmd_line.EsportTestPlatformUserID();
    }

    void IPlatformAuth.Dispose()
    {
    }

    IPlatformOnlineHook IPlatformAuth.OnlineHook()
    {
        return null;
    }

    IPlatformRoundHook IPlatformAuth.RoundHook()
    {
        return null;
    }

    int IPlatformAuth.GetChatUserID()
    {
        return 0;
    }

    // Return false to indicate that chat is currently not supported on this platform
    bool IPlatformAuth.IsChatSupported()
    {
        return false;
    }
    IEnumerator<WebAPI.IWWWResult> IPlatformAuth.MakeUserCreateRequest()
    {
        if(should_produce_test_errors())
        {
            yield return new WebAPI.GenericErrorResult(
                0,
                "Test Platform example error.",
                WebAPI.EErrorTermination.User,
                WebAPI.EIsMultiplayerAllowed.LoginAgain
            );
            yield break;
        }


        string platform_id = "test";

        var privs = PlatformProxy.platformFeatures.GetCommandLineParams();
        // Sessions granted browse-all rights on the command line log in under the "spec" platform
        // id.
        if (privs.CanBrowseAllMultiplayerGameSessions())
        {
            platform_id = "spec";
        }

        var req = PlatAuth.ManufactureUserSessionCreateRequest(
            platform_id,
            JsonConvert.SerializeObject(m_auth)
        );

        yield return new WebAPI.SuccessWWWResult(201, req);
    }
}
