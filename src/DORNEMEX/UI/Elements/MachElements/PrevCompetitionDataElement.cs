using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One past competition: its track, dates, class logo, the player's rank (1 is first) and race
    /// time. A blank row only pads the list; it has no logo and can't be selected.
    /// </summary>
    public class PrevCompetitionDataElement : AMachListDataElement
    {
        private string m_id;
        private string m_track_name = "";
        private string m_date = "";
        private Sprite m_class_logo;
        private int m_rank;
        private string m_race_time = "";

        public PrevCompetitionDataElement(string track_name, string date, Sprite class_logo, int rank, string race_time)
        {
            m_id = track_name + " " + date;
            m_track_name = track_name;
            m_date = date;
            m_class_logo = class_logo;
            m_rank = rank;
            m_race_time = race_time;
        }

        public PrevCompetitionDataElement(int index) : base(false, false, true)
        {
            m_id = index.ToString();
        }

        public override string GetId()
        {
            return m_id;
        }

        public override string GetTitle()
        {
            return m_track_name;
        }

        public override string GetSubHeading()
        {
            return m_date;
        }

        public override Sprite GetImage()
        {
            return m_class_logo;
        }

        public override int GetInt()
        {
            return m_rank;
        }

        public override string GetLabel()
        {
            return m_race_time;
        }
    }
}
