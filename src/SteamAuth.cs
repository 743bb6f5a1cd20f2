/*
 * Gets a Steam auth session ticket once, at construction, and later turns it into a session-create
 * request whose token is the ticket bytes serialized as JSON. Without a valid ticket, the request
 * coroutine yields a 418 error result instead. Dispose cancels the ticket with Steam and resets it
 * to invalid.
 */
using System.Collections.Generic;
using Steamworks;
using Newtonsoft.Json;
using UnityEngine;
using DORNEMEX;

// attempts to log into the steam backend and fetch an auth ticket.
class SteamAuth : IPlatformAuth
{
    /// <summary>
    /// Serialized whole with JsonConvert to become the request's auth_token.
    /// </summary>
    class Token
    {
        public byte[] auth_session_ticket;
    }

    private HAuthTicket m_auth_ticket;
    private Token m_token;

    static bool is_valid(HAuthTicket t)
    {
        return !t.Equals(HAuthTicket.Invalid);
    }

    /// <summary>
    /// Copies only the first size bytes of the 4096-byte buffer that Steam filled.
    /// </summary>
    static Token create_token(byte[] raw, uint size)
    {
        // the raw data includes too much contextual information, slice
        // it down to the actual size.
        var farr = new byte[(int)size];
        System.Array.Copy(raw, farr, size);
        return new Token() { auth_session_ticket = farr };
    }

    public SteamAuth()
    {
        var token_data = new byte[4096];
        uint token_len;
        // If Steam returns an invalid ticket, m_token stays null and the login request yields an
        // error.
        m_auth_ticket = SteamUser.GetAuthSessionTicket(token_data, 4096, out token_len);
        if(is_valid(m_auth_ticket))
        {
            m_token = create_token(token_data, token_len);
        }
    }

    void IPlatformAuth.Dispose()
    {
        // The handle is reset after cancelling, so a second Dispose does nothing.
        if(is_valid(m_auth_ticket))
        {
            SteamUser.CancelAuthTicket(m_auth_ticket);
            m_auth_ticket = HAuthTicket.Invalid;
        }
        m_token = null;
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

    bool IPlatformAuth.IsChatSupported()
    {
        return false;
    }

    IEnumerator<WebAPI.IWWWResult> IPlatformAuth.MakeUserCreateRequest()
    {
        // Yields a single error result and stops, so no request is built.
        if(m_token == null)
        {
            yield return new WebAPI.GenericErrorResult(
                418,
                "Failed to authenticate",
                WebAPI.EErrorTermination.User,
                WebAPI.EIsMultiplayerAllowed.No
            );
            yield break;
        }

        var req = PlatAuth.ManufactureUserSessionCreateRequest(
            "stm",
            JsonConvert.SerializeObject(m_token)
        );
        yield return new WebAPI.SuccessWWWResult(201, req);
    }
}
