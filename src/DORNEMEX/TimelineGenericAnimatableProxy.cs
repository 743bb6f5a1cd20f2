/*
 * Supplies an AnimationTrack target found at runtime. For SKY_LIGHT this is the first Light under
 * the scene's DORNEMEXSkyBox, or null when there is no skybox or no light.
 */
using UnityEngine;


namespace DORNEMEX
{
	public class TimelineGenericAnimatableProxy : BaseTimelineGenericProxy
	{
		private enum AnimatableType
		{
			SKY_LIGHT
		}
		#region Inspector Properties
		[SerializeField]
		private AnimatableType m_type;
		#endregion
		#region Private Class Methods
		private static GameObject find_skybox_light()
		{
			DORNEMEXSkyBox skybox = FindObjectOfType<DORNEMEXSkyBox>();
			if(skybox != null)
			{
				// GetComponentInChildren also checks the skybox object itself and returns the
				// first Light it finds.
				Light sky_light = skybox.GetComponentInChildren<Light>();
				if(sky_light != null)
				{
					return sky_light.gameObject;
				}
			}	
			return null;
		}
		#endregion
		#region Protected Methods
		protected override GameObject find_target()
		{
			switch(m_type)
			{
			case AnimatableType.SKY_LIGHT:
				return find_skybox_light();
			}
			return null;
		}
		#endregion
		#region Public Methods
		#region Track Methods
		public override TrackTypeFlags GetRequiredTracks()
		{
			return TrackTypeFlags.ANIMATION;
		}
		#endregion//TrackMethods
		#endregion
	}
}
