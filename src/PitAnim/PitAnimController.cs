using UnityEngine;

namespace PitAnim
{
	/// <summary>
	/// Runs the pit crew animation of one player's pit stop: puts the animation at the player's
	/// pit box, keeps it in step with the stop, and is finished when the animation is over or
	/// the stop has ended.
	/// </summary>
	public class PitAnimController
	{
		private const string PREFAB_PATH = "PitAnim/PitAnimInstance";

		private IPitAnimInstance m_instance;
		private int m_car_idx;
		private float m_start_time;
		private bool m_finished;
		private bool m_paused;

		public void Init( int player_idx, GameObject attach, Vector3 stall_pos )
		{
			m_car_idx = DORNEMEXGameMaster.GetGlobal().GetPlayerCar( player_idx );
			m_start_time = Time.time;
			var prefab = Resources.Load<GameObject>( PREFAB_PATH );
			if ( prefab == null )
			{
				m_finished = true;
				return;
			}
			var go = Object.Instantiate( prefab, attach.transform );
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			m_instance = go.GetComponent<PitAnimInstance>();
			if ( m_instance == null )
			{
				Object.Destroy( go );
				m_finished = true;
				return;
			}
			m_instance.Init( player_idx );
			m_instance.RegisterAnimOverCallback( Terminate );
			DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += update;
		}

		private void update()
		{
			if ( m_finished || m_instance == null )
			{
				return;
			}
			bool paused = Time.timeScale == 0.0f;
			if ( paused != m_paused )
			{
				m_paused = paused;
				m_instance.NotifyPause( paused );
			}
			PhysType.LCarPitStopStatus ps;
			PhysDLL.LMPhysicsGetPitStopStatus( out ps, m_car_idx );
			if ( ps.status == PhysType.PitStopStatus.Inactive )
			{
				Terminate();
				return;
			}
			m_instance.AdjustSpeed( ps, m_start_time );
		}

		/// <summary>
		/// True while the crew is working on the car.
		/// </summary>
		public bool IsPlayingTasksAnimation()
		{
			return !m_finished && m_instance != null;
		}

		public bool IsFinished()
		{
			return m_finished;
		}

		public void Terminate()
		{
			if ( m_instance != null )
			{
				DORNEMEX.TrackSupport.DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate -= update;
				m_instance.Terminate();
				m_instance = null;
			}
			m_finished = true;
		}
	}
}
