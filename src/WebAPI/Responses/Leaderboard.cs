/*
 * Leaderboard query answers: each entry holds a user's display name, platform id, verified flag
 * and float value.
 */
namespace WebAPI.Responses
{
    public class LeaderboardEntry
    {
        public string display_name;
        public string platform_user_id;
        public bool is_verified_user;
        public float val;
    }

    public class LeaderboardQueryResponse
    {
        public LeaderboardEntry[] entries;
    }

    public class LeaderboardCheckValidityResponse
    {
    }
}
