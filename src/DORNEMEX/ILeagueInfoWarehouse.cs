using System.Collections.Generic;

namespace DORNEMEX
{
    /// <summary>
    /// Lists the leagues and names the one used by default.
    /// </summary>
    public interface ILeagueInfoWarehouse
    {
        List<global::LeagueInfo> GetLeagueInfos();
        /// <summary>
        /// The league ids the game knows.
        /// </summary>
        global::LeagueId[] GetLeagueIds();
        global::LeagueId GetDefaultLeagueId();
    }
}
