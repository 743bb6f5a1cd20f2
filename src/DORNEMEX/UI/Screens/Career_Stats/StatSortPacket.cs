/*
 * Bundles an ascending and a descending comparison for career stat rows with the id of the header
 * row selected for sorting.
 */
using System; // comparison
using DORNEMEX.UI.Elements.MachElements; // CareerStatsDataElement

namespace DORNEMEX.UI.Screens.Career_Stats
{
    public class StatSortPacket
    {
        public Comparison<CareerStatsDataElement> sortAscending;
        public Comparison<CareerStatsDataElement> sortDescending;
        public string selected_header_row_id;
    }
}
