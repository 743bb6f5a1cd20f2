namespace WebAPI.Responses
{
    /// <summary>
    /// The answer to joining a session: the title server to connect to and the key that admits
    /// this user, with the user's multiplayer index.
    /// </summary>
    public class JoinResponse
    {
        public string game_id;
        public string host;
        public int port;
        public string token;
        public int idx;

        /// <summary>
        /// A connection can be started only with a session, a server address and a port.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(game_id) && !string.IsNullOrEmpty(host) && port > 0 && port <= 65535;
        }
    }
}
