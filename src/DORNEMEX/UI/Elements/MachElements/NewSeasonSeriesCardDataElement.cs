using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// A series card offered for the new season: the series' name and logo, the team and sponsor
    /// logos and the team's stars out of the most. The series name is also its id.
    /// </summary>
    public class NewSeasonSeriesCardDataElement : AMachListDataElement
    {
        private string m_series_name;
        private Sprite m_series_logo;
        private Sprite m_team_logo;
        private Sprite m_sponsor_logo;
        private int m_stars;
        private int m_stars_max;

        public NewSeasonSeriesCardDataElement(string series_name, Sprite series_logo, Sprite team_logo, Sprite sponsor_logo,
            int stars, int stars_max)
        {
            m_series_name = series_name;
            m_series_logo = series_logo;
            m_team_logo = team_logo;
            m_sponsor_logo = sponsor_logo;
            m_stars = stars;
            m_stars_max = stars_max;
        }

        public override string GetId() { return m_series_name; }
        public override string GetLabel() { return m_series_name; }
        public override Sprite GetImage() { return m_series_logo; }
        public override Sprite GetImage2() { return m_team_logo; }
        public override Sprite GetImage3() { return m_sponsor_logo; }
        public override int GetInt() { return m_stars; }
        public override int GetInt2() { return m_stars_max; }
    }
}
