/*
 * A plain value type that pairs a jingle's id and name with its category, all set by the
 * constructor.
 */
using DORNEMEX.AudioSystem;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.AudioSystem
{
	public struct JingleFontendInfo
	{
		public string id;
		public string name;
		public JingleCategory category;

		public JingleFontendInfo(string _id, string _name, JingleCategory _category)
		{
			id = _id;
			name = _name;
			category = _category;
		}
	}
}
