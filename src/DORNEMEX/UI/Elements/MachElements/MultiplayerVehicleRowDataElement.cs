using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One series the player can race online: the driver, the series' logo and name. Its payload
    /// is the series' league; its id is its row index as two digits.
    /// </summary>
    public class MultiplayerVehicleRowDataElement : AMachListDataElement
    {
        private string m_id;
        private string m_driver_name;
        private Sprite m_league_logo;
        private string m_series_name;

        public MultiplayerVehicleRowDataElement(int idx, string driver_name, Sprite league_logo, string series_name, LeagueId league,
            bool is_enabled, bool is_selectable, bool is_visible)
            : base(is_enabled, is_selectable, is_visible)
        {
            m_id = idx.ToString("00");
            m_driver_name = driver_name;
            m_league_logo = league_logo;
            m_series_name = series_name;
            SetPayload(league);
        }

        public override string GetId() { return m_id; }
        public override string GetTitle() { return m_driver_name; }
        public override Sprite GetImage() { return m_league_logo; }
        public override string GetLabel() { return m_series_name; }
    }
}
