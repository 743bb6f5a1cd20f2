/*
 * Supplies an ActivationTrack target for scene objects the proxy cannot reference directly. For
 * the flag-waver type, it gathers the matching mesh objects under one holder GameObject and
 * returns that holder, so the timeline can switch them all on and off together.
 */
using UnityEngine;
using UnityEngine.Timeline;
using DORNEMEX;


namespace DORNEMEX
{
	public class TimelineGenericActivatableProxy : BaseTimelineGenericProxy
	{
		private enum ActivatableType
		{
			STATIC_FLAG_WAVERS
		}
		#region Inspector Properties
		[SerializeField]
		private ActivatableType m_type;
		#endregion
		#region Private Class Methods
		private static bool name_indicates_waver(string name)
		{
			// Case-insensitive prefix match against either name, so numbered copies such as
			// "flagwaver (3)" also match.
			foreach(string waver_name in new string[]{"flagwaver", "CrowdMale_Body01_Dirt"})
			{
				string check_name = waver_name.ToLower();
				if(name.ToLower().StartsWith(check_name))
				{
					return true;
				}
			}
			return false;
		}

		private static GameObject find_flag_wavers()
		{
			GameObject[] world_objs = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			// The holder is looked up by name first, so repeated calls reuse it and objects
			// already moved are simply reparented again.
			GameObject wavers = GameObject.Find("Flagwavers (relocated in hierarchy)");
			if(wavers == null)
			{
				wavers = new GameObject("Flagwavers (relocated in hierarchy)");
			}

			if(world_objs != null)
			{
				for(int i = 0; i < world_objs.Length; i++)
				{
					// Only objects with a MeshFilter are moved, which skips empty parents that
					// share the name.
					if(world_objs[i].GetComponent<MeshFilter>() != null)
					{
						if(name_indicates_waver(world_objs[i].name))
						{
							world_objs[i].transform.SetParent(wavers.transform);
						}
					}
				}
			}
			return wavers;
		}

		#endregion
		#region Protected Methods
		protected override GameObject find_target()
		{
			switch(m_type)
			{
			case ActivatableType.STATIC_FLAG_WAVERS:
				return find_flag_wavers();
			}
			return null;
		}
		#endregion
		#region Public Methods
		#region Track Methods
		public override TrackTypeFlags GetRequiredTracks()
		{
			return TrackTypeFlags.ACTIVATION;
		}
		#endregion//TrackMethods
		#endregion
	}
}
