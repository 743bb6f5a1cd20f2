/*
 * Row for one driver in a career stats table: name, a number sprite, position, points, poles, top
 * 20, 10 and 5 counts, wins, average finish and a player flag. The fields are public, so callers
 * can read or change them directly as well as through the slot getters. The slot order differs
 * from the field order: after position and points come wins, top 5, top 10, top 20, poles, then
 * average finish.
 */
using System.Collections.Generic; // List
using UnityEngine;
using System.Runtime.Versioning;


namespace DORNEMEX.UI.Elements.MachElements
{
    public partial class CareerStatsDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        public string driverName;
        /// <summary>
        /// Holds a Sprite, which is what GetImage returns.
        /// </summary>
        public Sprite driverNumber;

        public int pos;
        public int points;
        public int poles;
        public int top20;
        public int top10;
        public int top5;
        public int wins;
        /// <summary>
        /// Stored as an int, so this row carries no fractional part of an average finish.
        /// </summary>
        public int averageFinish;

        public bool isPlayer;

        // #####
        // public methods
        // #####
        public CareerStatsDataElement(string _driver_name, Sprite _driver_number, int _pos, int _points, int _poles, int _top20, int top_10, int top_5, int _wins, int _average_finish, bool _is_player)
        {
            // top_10 and top_5 arrive in the same order as init's _top10 and _top5 parameters, so
            // each lands in its matching field.
            init(_driver_name, _driver_number, _pos, _points, _poles, _top20, top_10, top_5, _wins, _average_finish, _is_player);
            races = -1;
        }

        private void init(string _driver_name, Sprite _driver_number, int _pos, int _points, int _poles, int _top20, int _top10, int _top5, int _wins, int _average_finish, bool _is_player)
        {
            driverName = _driver_name;
            driverNumber = _driver_number;

            pos = _pos;
            points = _points;
            poles = _poles;
            top20 = _top20;
            top10 = _top10;
            top5 = _top5;
            wins = _wins;
            averageFinish = _average_finish;

            isPlayer = _is_player;
        }

        /// <summary>
        /// The driver name is the id, so two drivers with the same name share an id.
        /// </summary>
        public override string GetId()
        {
            return (driverName);
        }

        public override string GetLabel()
        {
            return (driverName);
        }

        public override Sprite GetImage()
        {
            return driverNumber;
        }

        public override int GetInt()
        {
            return (pos);
        }

        public override int GetInt2()
        {
            return (points);
        }

        /// <summary>
        /// GetInt3 is wins, not poles. Poles move to GetInt7, after the top 5, 10 and 20 counts.
        /// </summary>
        public override int GetInt3()
        {
            return (wins);
        }

        public override int GetInt4()
        {
            return (top5);
        }

        public override int GetInt5()
        {
            return (top10);
        }

        public override int GetInt6()
        {
            return (top20);
        }

        public override int GetInt7()
        {
            return (poles);
        }

        public override int GetInt8()
        {
            return (averageFinish);
        }

        public override bool GetBool()
        {
            return (isPlayer);
        }
    }
}
