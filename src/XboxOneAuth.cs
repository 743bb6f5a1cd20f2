/*
 * Xbox One login: pumps a multiplayer privilege check one frame at a time and yields an error
 * result when the privilege is missing. Otherwise it sends the refreshed user's uid as a JSON
 * token under platform "xb1". Chat is reported as supported, using the refreshed user's id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WebAPI;
using WebAPI.Request;
using DORNEMEX;
using UnityEngine;    

class XboxOneAuth : IPlatformAuth
{
    private struct AuthToken
    {
        public string uid;
    }

    public XboxOneAuth()
    {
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
        // User info is refreshed before every read, so the chat id follows the current user.
        IPlatformUserFeatures ui = PlatformProxy.platformUserFeatures;
        ui.UpdateUserInfo();
        return ui.GetUserInfo().xb1_user_id;
    }

    bool IPlatformAuth.IsChatSupported()
    {
        return true;
    }

    IEnumerator<IWWWResult> IPlatformAuth.MakeUserCreateRequest()
    {
        var privcheck = PlatformProxy.platformUserFeatures.GetPrivilegeChecker();
        {
            var authCort = privcheck.CheckPrivilege(PlatformPrivilegeTypes.MULTIPLAYER);
            // The privilege coroutine is stepped manually, yielding null per step, so HasPrivilege
            // is read only after the check finishes.
            while(authCort.MoveNext())
                yield return null;
        }
        if(!privcheck.HasPrivilege())
        {
            yield return new WebAPI.GenericErrorResult(
                0, 
                "invisible",
                EErrorTermination.Application,
                EIsMultiplayerAllowed.No
            );
            yield break;
        }

        IPlatformUserFeatures uif = PlatformProxy.platformUserFeatures;
        uif.UpdateUserInfo();
        var str = new AuthToken();
        str.uid = uif.GetUserInfo().xb1_uid;
        var req = PlatAuth.ManufactureUserSessionCreateRequest(
            "xb1",
            JsonConvert.SerializeObject(str)
        );

        yield return new WebAPI.SuccessWWWResult(201, req);
    }
}
