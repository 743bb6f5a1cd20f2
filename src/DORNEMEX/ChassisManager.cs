using System;
using System.Collections.Generic;

namespace DORNEMEX
{
    /// <summary>
    /// Finds a chassis by id among the chassis the leagues race with, unavailable leagues
    /// included.
    /// </summary>
    public static class ChassisManager
    {
        private static List<IChassisInfo> all_chassis()
        {
            var list = new List<IChassisInfo>();
            var leagues = Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetAllLeagueInfosIncludingUnavailableAndInvalid();
            for (int i = 0; i < leagues.Count; ++i) {
                IChassisInfo c = leagues[i] == null ? null : leagues[i].chassisInfo;
                if (c != null && !list.Contains(c)) list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// The chassis with that id, or null.
        /// </summary>
        public static IChassisInfo GetChassisInfo(ChassisId id)
        {
            var list = all_chassis();
            for (int i = 0; i < list.Count; ++i) {
                if (list[i].id == id) return list[i];
            }
            return null;
        }

        /// <summary>
        /// Calls f once for each chassis.
        /// </summary>
        public static void ForAllChassis(Action<IChassisInfo> f)
        {
            var list = all_chassis();
            for (int i = 0; i < list.Count; ++i) {
                f(list[i]);
            }
        }
    }
}
