/*
 * Describes one event of a season schedule: its event info, date, winnings, optional showcase and
 * whether it counts for points. seasonBracketIdx is not serialized; the owning season fills it in
 * at play time.
 */
using UnityEngine;
using DORNEMEX;

[System.Serializable]
public class SeasonEvent
{
	[SerializeField] private EventInfo _eventInfo;
	[System.NonSerialized][HideInInspector] public int seasonBracketIdx;


    [System.Serializable]
    public struct Date
    {
        public int year;
        public int month;
        public int day;

        public Date(int y, int m, int d)
        {
            year = y;
            month = m;
            day = d;
        }

        /// <summary>
        /// Returns the difference in the first field that differs, checked as year, then month,
        /// then day, so the sign gives the order. With equal years and months 3 and 1, the result
        /// is 2 whatever the days.
        /// </summary>
        public int Compare(Date d)
        {
            if(this.year - d.year != 0)
                return this.year - d.year;

            if (this.month - d.month != 0)
                return this.month - d.month;

            return this.day - d.day;
        }

        public override string ToString()
        {
            // Renders month first, then day, then year, separated by slashes.
            return string.Format("{0}/{1}/{2}", month, day, year);
        }
    }

    [SerializeField] private Date _date;
	[SerializeField] private int _winningsValue;
	[Header("Showcase")]
	[SerializeField] private ShowcaseInfo _showcase;
	[SerializeField] private bool _isIntroShowcase;
	[Header("\"Exhibition\" race")]
	[SerializeField] private bool _abstainsFromPoints;

    public SeasonEvent.Date date
    {
        get
        {
            return _date;
        }
    }

    public int winningsValue
	{
		get { return _winningsValue;}
	}

	public ShowcaseInfo showcase
	{
		get { return _showcase;}
	}

	public bool isIntroShowcase
	{
		get { return _isIntroShowcase;}
	}

	// Non-premium events that DO NOT qualify the subscriber for season points
	public bool abstainsFromPoints
	{
		get { return _abstainsFromPoints;}
	}

    public IEventInfo eventInfo
    {
        get
        {
            return _eventInfo;
        }
    }
}
