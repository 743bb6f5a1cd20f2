/*
 * Row for one season in a career history list. It holds the season number and a race count upper
 * bound, exposed as GetInt and GetInt2.
 */
using System.Collections.Generic; // List
using UnityEngine;
using System.Runtime.Versioning;


namespace DORNEMEX.UI.Elements.MachElements
{
    public class CareerHistoryDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        int season;
        int raceCountUpperBound;

        // #####
        // public methods
        // #####
        public CareerHistoryDataElement(int season, int race_count_upper_bound)
        {
            init(season, race_count_upper_bound);
        }

        private void init(int _season, int race_count_upper_bound)
        {
            season = _season;
            raceCountUpperBound = race_count_upper_bound;
        }

        public override string GetId()
        {
            // The season number as text is the id, so two rows for the same season would share an
            // id.
            return (season.ToString());
        }

        public override int GetInt()
        {
            return (season);
        }

        public override int GetInt2()
        {
            return (raceCountUpperBound);
        }
    }

}
