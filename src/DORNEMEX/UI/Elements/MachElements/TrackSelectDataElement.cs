/*
 * Holds list data for a track choice, with an id, one or two labels and a locked flag returned by
 * GetBool.
 */
namespace DORNEMEX.UI.Elements.MachElements
{
	public class TrackSelectDataElement : AMachListDataElement
	{
 		private string m_id;
		/// <summary>
		/// These fields are protected, so a subclass can set them directly.
		/// </summary>
		protected string m_label;
		protected string m_label2;
		protected bool m_is_locked;
		
		/// <summary>
		/// The single-label form uses the label as the id and leaves the entry unlocked.
		/// </summary>
		public TrackSelectDataElement (string label)
		   :base()
     	{
			m_id = label;
			m_label = label;
			m_label2 = "";
			m_is_locked = false;
        }
		
		public TrackSelectDataElement (string id, string label, bool locked)
		: base()
		{
			m_id = id;
			m_label = label;
			m_label2 = "";
			m_is_locked = locked;
		}

		public TrackSelectDataElement(string id, string label, string label2, bool locked)
		: base()
		{
			m_id = id;
			m_label = label;
			m_label2 = label2;
			m_is_locked = locked;
		}

		public override string GetId()
		{
			return m_id;
		}

		public override string GetLabel()
		{
			return m_label;
		}

		public override string GetLabel2()
		{
			return m_label2;
		}

		public override bool GetBool()
		{
			return m_is_locked;
		}
	}
}
