/*
 * Holds a user's display name together with a flag for whether that user is verified, as a plain
 * value pair.
 */
using UnityEngine;
using DORNEMEX;
using WebAPI.Responses;

namespace DORNEMEX.UI.Screens.Multiplayer_RollingSeasonUpdate
{
    public struct RollingSeason_User_Name
    {
        public string name;
        public bool is_verified;

        public RollingSeason_User_Name(string _name, bool isVerified)
        {
            name = _name;
            is_verified = isVerified;
        }
    }
}
