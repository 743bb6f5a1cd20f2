/*
 * Returns all league infos, their ids, and the default league id.
 */
using System.Collections.Generic;

namespace DORNEMEX
{
    public interface ILeagueInfoWarehouse
    {
        List<LeagueInfo> GetLeagueInfos();
        LeagueId[] GetLeagueIds();
        LeagueId GetDefaultLeagueId();
    }
}
