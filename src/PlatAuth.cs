/*
 * Builds the session-create request used by each auth class and supplies the Steam platform id and
 * Steam auth object.
 */
using WebAPI;
using WebAPI.Request;
using Newtonsoft.Json;
using DORNEMEX;

static class PlatAuth
{
    //--------------------------------------------------------------
    //  Platform specific code - steam
    //--------------------------------------------------------------

    public static string GetPlatformID()
    {
        return "stm";
    }

    public static UserSessionCreateRequest ManufactureUserSessionCreateRequest(string platform_id, string token)
    {
        // Each platform's request carries the same fixed version and client_version strings; only
        // platform and token differ.
        return new UserSessionCreateRequest()
        {
            platform = platform_id,
            auth_token = token,
            version = "ap0",
            client_version = "cv4"
        };
    }

    public static IPlatformAuth Create()
    {
        return new SteamAuth();
    }

}
