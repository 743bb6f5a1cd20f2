using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.CarManager;
using RaceCameras;


namespace PitAnim
{
	/// <summary>
	/// Plays the pit crew animation for one player's viewport. It hides and mutes that player's car
	/// until Terminate, and paces every child Animator to the pit stop's length.
	/// </summary>
	public class PitAnimInstance : MonoBehaviour, IPitAnimInstance
	{
		#region Arranged Scene Objects
		PitAnimFinishedNotifier		m_fn;
		#endregion

		#region Internals
		int							m_viewport_idx = -1;
		Camera						m_anim_cam = null;
		int							m_player_car_idx;
		GameObject					m_real_car;
		float						m_time_at_pause = -1.0f;
		float                       m_time_spent_paused;
		System.Action				m_external_anim_over_delegate;
		bool						m_is_alive = true;
		#endregion


		void IPitAnimInstance.Init( int player_idx )
		{
			m_viewport_idx = Overlay.OverlayHelper.GetDefaultViewportForPlayer( player_idx );
			var gm = DORNEMEXGameMaster.GetGlobal();

			// Activate hierarchy so that found components actually get put onto deactivated gameobjects
			for(int child_idx = 0; child_idx < transform.childCount; child_idx++)
			{
				transform.GetChild( child_idx ).gameObject.SetActive( true );
			}

			m_anim_cam = GetComponentInChildren<Camera>();

			// The animation camera is part of the pit_buddy gameobject, so whenever we're playing this, we're basically destroying (in terms of hierarchy) our camera.
			RaceCameras.RaceCameraPackage.Instance.BeginOverrideParentTransform( m_viewport_idx, m_anim_cam.transform );
			// Only this camera's transform is used, as the viewport's parent override, so the
			// camera itself is kept from rendering.
			m_anim_cam.enabled = false;

			m_fn = GetComponentInChildren<PitAnimFinishedNotifier>();
			m_fn.e_AnimationOver += cb_animation_over;

			// Set the car to invisible while we do the animation
			m_player_car_idx = gm.GetPlayerCar( player_idx );
			m_real_car = DORNEMEXPhysXProvider.GetGlobal().GetCarGameObject( m_player_car_idx );
			// This hides the car and also mutes its engine and transmission;
			// set_real_car_visible(true) undoes all three.
			set_real_car_visible(false);
		}

		/// <summary>
		/// A value of -1 in m_time_at_pause means not paused. An unpause with no matching pause
		/// adds no paused time.
		/// </summary>
		void IPitAnimInstance.NotifyPause( bool pause )
		{
			if ( pause )
			{
				m_time_at_pause = Time.time;
			}
			else
			{
				if ( m_time_at_pause > 0 )
				{
					m_time_spent_paused += (Time.time - m_time_at_pause);
				}
				m_time_at_pause = -1;
			}

			// Handle animator pause
			var animators = GetComponentsInChildren<Animator>();
			foreach ( var animator in animators )
			{
				animator.enabled = !pause;
			}
		}

		/// <summary>
		/// Worked example: the longest clip is 10 s and we are 4 s into the stop. With
		/// total_pit_time 12, the divisor is capped at 10, giving speed (10-4)/10 = 0.6. With
		/// total_pit_time 6, speed is (10-4)/6 = 1.0.
		/// </summary>
		void IPitAnimInstance.AdjustSpeed( PhysType.LCarPitStopStatus ps_status, float start_time )
		{
			// Play our pit anims at the right speed. 
			// If we're this far into the pit, we may need to play at a faster speed to make up for lost time.
			float pit_time_uninterrupted = Time.time - m_time_spent_paused - start_time;

			Animator[] animators = GetComponentsInChildren<Animator>();
			// The clip lengths come only from the notifier's Animator controller, but the speed is
			// applied to every child Animator.
			RuntimeAnimatorController ac = m_fn.GetComponent<Animator>().runtimeAnimatorController;
			float max_animator_time = 0;

			for ( int i = 0; i < ac.animationClips.Length; ++i )
			{
				float l = ac.animationClips[i].length;
				max_animator_time = max_animator_time < l ? l : max_animator_time;
			}

			// this is the maximum anim clock time allowed. we want to reach the end at this.
			float anims_total_time = max_animator_time;
			//      and this is the maximum time we're allowed to have for this entire thing anyway. 
			float runtime_total_time = ps_status.total_pit_time >= anims_total_time ? max_animator_time : ps_status.total_pit_time;

			float anim_progress = ( max_animator_time - pit_time_uninterrupted ) / runtime_total_time;
			foreach ( var animator in animators )
			{
				animator.speed = anim_progress;
			}
		}

		void IPitAnimInstance.RegisterAnimOverCallback( System.Action anim_over )
		{
			m_external_anim_over_delegate += anim_over;
		}

		/// <summary>
		/// The camera override and car visibility are restored on every call. Destroy is skipped
		/// once OnDestroy has already run.
		/// </summary>
		void IPitAnimInstance.Terminate()
		{
			deactivate_camera_override();
			if ( m_is_alive )
			{
				Destroy(this.gameObject);
			}
		}

		void OnDestroy()
		{
			m_is_alive = false;
		}

		void cb_animation_over()
		{
			if ( m_external_anim_over_delegate != null )
			{
				// The delegate is cleared after it fires, so each registration is called at most
				// once.
				m_external_anim_over_delegate();
				m_external_anim_over_delegate = null;
			}
		}


		void deactivate_camera_override()
		{
			set_real_car_visible( true );
			// m_anim_cam is nulled after the override ends, so repeated calls end it only once.
			// The package may already be gone during teardown.
			if ( m_anim_cam != null && RaceCameraPackage.isInstantiated )
			{
				RaceCameraPackage.Instance.EndOverrideParentTransform( m_viewport_idx );
				m_anim_cam = null;
			}
		}

		void set_real_car_visible( bool vis )
		{
			// This is null when Init has not reached the car lookup.
			if ( m_real_car == null )
			{
				return;
			}

			var cip = m_real_car.GetComponentInChildren<CarInstancePlayer>();
			cip.SetVisibility( CarInstancePlayer.VIS_REQUESTOR.PIT_ANIM, vis );
			cip.MuteEngine( !vis );
			cip.MuteTransmission( !vis ); 
		}

	}
}
