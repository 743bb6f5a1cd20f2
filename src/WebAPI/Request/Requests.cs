using System.Collections.Generic;

namespace WebAPI.Request
{
    using ApplicationData;

    public class UserSessionConfigRequest
    {
        public Dictionary<string, string> config;
    }

    /// <summary>
    /// A score posted to a round: a lap (data) or a finished race (racetime_data).
    /// </summary>
    public class GameSessionScoreEvent
    {
        public LapData data;
        public RaceTimeData racetime_data;
    }

    public class ConsumeInvitationRequest
    {
        public string invitation_id;
    }

    public class MultipleInviteRequest
    {
        public string platform_session_id;
        public string[] platform_user_ids;
    }
}
