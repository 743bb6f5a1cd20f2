/*
 * Changes the render pipeline's shadow range while the timeline keeps this proxy active. Its own
 * GameObject is bound to the ActivationTrack; OnEnable saves the current settings and installs a
 * copy with rescaled cascades, and OnDisable restores the saved ones. The lifecycle calls only
 * bind, unbind and deactivate, so the change lasts as long as the activation clip.
 */
using UnityEngine;
using UnityEngine.Timeline;


namespace DORNEMEX
{
	public class TimelineShadowDistanceProxy : BaseTimelineTargetProxy
	{
		private enum ShadowDistType
		{
			FAR,
			NEAR,
			CLOSEUP
		}
		#region Constants
		private const float FAR_DIST = 1000.0f;
		private const float NEAR_DIST = 100.0f;
        private const float CLOSEUP_DIST = 50.0f;
		#endregion
		#region Inspector Properties
		[SerializeField]
		private ShadowDistType m_shadowDistance = ShadowDistType.FAR;
		#endregion
		#region Data Members
		/// <summary>
		/// Settings to restore on disable; null outside an active span.
		/// </summary>
		ShadowSettings m_old_settings = null;
		#endregion
		#region Class Methods
		private static float get_reqd_dist(ShadowDistType t)
		{
			switch(t)
			{
			case ShadowDistType.NEAR:
				return NEAR_DIST;
			case ShadowDistType.FAR:
				return FAR_DIST;
			case ShadowDistType.CLOSEUP:
				return CLOSEUP_DIST;
			}
			// Values not listed above fall back to the far range.
			return FAR_DIST;
		}
		#endregion
		#region Private Methods
		private void set_active(bool b)
		{
			gameObject.SetActive(b);
		}

		private void bind_tracks()
		{
			bind_object_to_timeline<ActivationTrack>(gameObject);
			set_active(false); // Thanks, Anim!
		}

		private void unbind_tracks()
		{
			unbind_tracks_in_timeline<ActivationTrack>();
			set_active(false);
		}
		#endregion
		#region Unity Methods
		private void OnEnable()
		{
			DORNEMEXRenderPipeline rp = DORNEMEXRenderPipeline.TryGlobal();
			if(rp != null)
			{
				m_old_settings = rp.GetShadowSettings();
			}

			ShadowSettings settings = new ShadowSettings(m_old_settings);

			// Modify shadow distance, don't touch the depth bias
			float scalar = settings.GetShadowDistance();
			float using_dist = get_reqd_dist(m_shadowDistance);
			float desired_scalar = using_dist / scalar;
			for(int i = 0; i < settings.cascadeDistances.Length; i++)
			{
				settings.cascadeDistances[i] = settings.cascadeDistances[i] * desired_scalar;
			}
			if(rp != null)
			{
				rp.SetShadowSettings(settings);
			}
		}

		private void OnDisable()
		{
			// There is nothing to restore if OnEnable found no pipeline. The saved settings are
			// cleared after restoring, so a second disable does nothing.
			if(m_old_settings != null)
			{
				DORNEMEXRenderPipeline rp = DORNEMEXRenderPipeline.TryGlobal();
				if(rp != null)
				{
					rp.SetShadowSettings(m_old_settings);
				}
			}
			m_old_settings = null;
		}
		#endregion
		#region Public Methods
		#region Track Methods
		public override TrackTypeFlags GetRequiredTracks()
		{
			return TrackTypeFlags.ACTIVATION;
		}
		#endregion//TrackMethods
		#region Control Flow Methods
		/// <summary>
		/// Left inactive, so shadows stay untouched until an activation clip starts.
		/// </summary>
		public override void Initialize()
		{
			bind_tracks();
			gameObject.SetActive(false);
		}

		public override void PrepForDestruction()
		{
			unbind_tracks();
			gameObject.SetActive(false);
		}

		public override void Refresh()
		{
			unbind_tracks();
			find_bound_tracks();
			bind_tracks();
		}

		public override void PreSave()
		{
			unbind_tracks();
		}

		public override void PostSave()
		{
			bind_tracks(); // Thanks, Anim!
		}
		#endregion//ControlFlow
		#endregion//PublicMethods
	}
}
