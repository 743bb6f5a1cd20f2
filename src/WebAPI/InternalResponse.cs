namespace WebAPI.InternalResponse
{
    /// <summary>
    /// The body the server sends with a non-2xx status.
    /// </summary>
    public class ErrorResponse
    {
        public string description;
        public bool show;
        public bool log_in_again;
        public bool no_mp;
    }

    /// <summary>
    /// The answer to a login: the token sent with later requests and the user's session id.
    /// </summary>
    public class UserSessionCreateResponse
    {
        public string dornemex_token;
        public string session_id;
    }
}
