/*
 * Holds five part ratings and a repair flag for a team's car, along with lower and upper limits
 * fetched from the team data library for whichever league is current when the object is built. The
 * default constructor starts every part at that minimum. The other two constructors take values as
 * given and do not check them against the limits.
 */
using DORNEMEX;
using System;
using UnityEngine;
using Game = DORNEMEX.Game;

namespace DORNEMEX
{
    [Serializable]
    public class TeamChassis
    {
        public int engine;
        public int chassis;
        public int suspension;
        public int tires;
        public int wings;
        public bool needsRepairs;
        /// <summary>
        /// These initializers run in every constructor, copies included, so each new instance asks
        /// for the limits of the league current at that moment.
        /// </summary>
        readonly int STAT_MIN = Game.TeamDataLibrary.GetPartPerformanceMinimum(LeagueManager.GetCurrentLeagueId());
        readonly int STAT_MAX = Game.TeamDataLibrary.GetPartPerformanceHighCap(LeagueManager.GetCurrentLeagueId());

        public TeamChassis()
        {
            engine = STAT_MIN;
            chassis = STAT_MIN;
            suspension = STAT_MIN;
            tires = STAT_MIN;
            wings = STAT_MIN;
        }

        public TeamChassis(int e, int c, int s, int t, int w)
        {
            engine = e;
            chassis = c;
            suspension = s;
            tires = t;
            wings = w;
        }

        /// <summary>
        /// Copies the five ratings only; needsRepairs is not copied and starts false.
        /// </summary>
        public TeamChassis(TeamChassis c)
        {
            engine = c.engine;
            chassis = c.chassis;
            suspension = c.suspension;
            tires = c.tires;
            wings = c.wings;
        }
        public int GetStatMin()
        {
            return STAT_MIN;
        }
        public int GetStatMax()
        {
            return STAT_MAX;
        }
        public int GetStatByDepartment(GameState.TeamDepartmentType team_department_type)
        {
            switch (team_department_type)
            {
                case GameState.TeamDepartmentType.TDT_ENGINE: return engine;
                case GameState.TeamDepartmentType.TDT_CHASSIS: return chassis;
                case GameState.TeamDepartmentType.TDT_SUSPENSION: return suspension;
                case GameState.TeamDepartmentType.TDT_TIRES: return tires;
                case GameState.TeamDepartmentType.TDT_WINGS: return wings;
                // TDT_MAX and any unlisted value give 1 rather than a part rating.
                case GameState.TeamDepartmentType.TDT_MAX: return 1;
                default: return 1;
            }
        }
    }
}
