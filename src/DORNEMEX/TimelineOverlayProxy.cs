/*
 * Shows a named cut-scene overlay while the timeline keeps this proxy active. Its own GameObject
 * is bound to the ActivationTrack, so Timeline enabling it calls OnEnable, which focuses and shows
 * the overlay, and disabling it hides the overlay. The proxy is deactivated after binding so the
 * overlay starts hidden.
 */
using Overlay;
using UnityEngine;
using UnityEngine.Timeline;


namespace DORNEMEX
{
	public class TimelineOverlayProxy : BaseTimelineTargetProxy
	{
		#region Constants
		public static readonly string NONE = "None";
        #endregion
        #region Inspector Properties
        [SerializeField]
		private string m_overlay_name = NONE;

		[SerializeField]
		private VSSelectDriver.FocusType m_focus = VSSelectDriver.FocusType.PLAYER_0;

		[HideInInspector][SerializeField]
		private string m_base_name = "";
		#endregion
		#region Data Members
		private CutSceneOverlay m_cs = null;
		#endregion
		#region Private Methods
		private void bind_track()
		{
			// Renames the proxy "base [overlay]" and hides the overlay explicitly after binding.
			name = string.Format("{0} [{1}]", m_base_name, m_overlay_name);
			bind_object_to_timeline<ActivationTrack>(gameObject);
			set_active(false);
		}

		private void unbind_tracks()
		{
			unbind_tracks_in_timeline<ActivationTrack>();
		}

		private void set_active(bool active)
		{
			// Does nothing when Initialize found no CutSceneOverlay or the name is None. Focus is
			// set only when showing, before the overlay becomes visible.
			if(m_cs != null && m_overlay_name != NONE)
			{
				if(active)
				{
					m_cs.MaybeSetFocusedCar(m_overlay_name, m_focus);
				}
				m_cs.SetVisibility(m_overlay_name, active);
			}
		}
		#endregion
		#region Unity Methods
		private void OnEnable()
		{
			set_active(true);
		}

		private void OnDisable()
		{
			set_active(false);
		}
		#endregion
		#region Public Methods
		public VSSelectDriver.FocusType GetFocusType()
		{
			return m_focus;
		}
		#region Track Methods
		public override TrackTypeFlags GetRequiredTracks()
		{
			return TrackTypeFlags.ACTIVATION;
		}
		#endregion//TrackMethods
		#region Control Flow Methods
		public override void SetName(string n)
		{
			m_base_name = n;
			base.SetName(n);
		}

		public override void Initialize()
		{
			// Looked up only here; Refresh and PostSave reuse the result, so a missing overlay
			// stays missing until Initialize runs again.
			m_cs = CutSceneOverlay.TryGlobal();
			bind_track();
			gameObject.SetActive(false);
		}

		public override void PrepForDestruction()
		{
			unbind_tracks();
			// If the object was active, deactivating it triggers OnDisable, which hides the
			// overlay.
			gameObject.SetActive(false);
		}

		public override void Refresh()
		{
			unbind_tracks();
			find_bound_tracks();
			bind_track();
		}

		public override void PreSave()
		{
			unbind_tracks();
		}

		public override void PostSave()
		{
			bind_track();
		}
		#endregion//ControlFlove
		#endregion
	}
}
