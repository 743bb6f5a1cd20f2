/*
 * Holds one finished race in a rolling season list, returning points through GetInt and the
 * finishing position through GetInt2.
 */
namespace DORNEMEX.UI.Elements.MachElements 
{
	public class RollingSeasonDataElement : AMachListDataElement
    {
 		private string m_id;
		private string m_title;
		private int m_points;
		private int m_finish;

		/// <summary>
		/// Builds a placeholder row with finish -1, disabled, and "BLANK" as both id and title.
		/// </summary>
		public RollingSeasonDataElement()
		   :base()
     	{
			m_id = "BLANK";
			m_title = "BLANK";
			m_points = 0;
			m_finish = -1;
			m_is_enabled = false;
        }

		public RollingSeasonDataElement(string track_name, int points, int finish)
		 : base() 
		 {
			// The id is the track name followed by the finish, so track "T" with finish 3 gives
			// "T3".
			m_id = track_name + finish.ToString ();
			m_title = track_name;
			m_points = points;
			m_finish = finish;
		 }

		public override string GetId ()
		{
			return m_id;
		}

		public override string GetTitle ()
		{
			return m_title;
		}

		public override int GetInt ()
		{
			return m_points;
		}

		public override int GetInt2 ()
		{
			return m_finish;
		}
	}
}
