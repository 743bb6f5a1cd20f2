/*
 * Holds list data for a tournament entry: the id, a series logo, the track name returned as
 * GetLabel and the minutes-left text returned as GetLabel2. Its fields are public, so callers can
 * change them after construction and the getters then return the new values. One constructor
 * forwards enabled, selectable and visible flags to the base, and the other uses the base
 * defaults.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class TournamentSelectDataElement : AMachListDataElement
	{
		public string id;
		public Sprite series_logo;
		public string track_name;
		public string minutes_left;

        private void init(string _id, Sprite _series_logo, string _track_name, string _minutes_left)
        {
            id = _id;
            series_logo = _series_logo;
            track_name = _track_name;
            minutes_left = _minutes_left;
        }

        public TournamentSelectDataElement(string _id, Sprite _logo, string _track_name, string _minutes_left) : base()
		{
			init(_id, _logo, _track_name, _minutes_left);
		}

		public TournamentSelectDataElement(string _id, Sprite _logo, string _track_name, string _minutes_left, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
		{
            init(_id, _logo, _track_name, _minutes_left);
		}

		public override string GetId()
		{
			return id;
		}

		public override string GetLabel()
		{
			return track_name;
		}

		public override string GetLabel2()
		{
			return minutes_left;
		}

		public override Sprite GetImage()
		{
			return series_logo;
		}
	}
}
