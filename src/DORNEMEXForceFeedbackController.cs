/*
 * Collects force feedback requests per player controller and sends one value to each controller
 * per frame. Start waits until the pause controller exists, registers with it, and only then
 * builds one slot per player, at least one; until then Update and SetForceFeedback do nothing.
 * Pausing clears every controller and drops new requests.
 */
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using System.Collections;
using UnityEngine;

public class DORNEMEXForceFeedbackController : MonoLazySingleton<DORNEMEXForceFeedbackController>, IPauseListener {
	
	private const float MIN_FFB_SPEED = 4.47f; // m/s
	private const float MAX_FFB_SPEED = 22.4f; // m/s
	
	private bool m_is_paused;
	
	private class controller_info {
		
		private bool force_is_current;
		private float force;
		
		public DORNEMEX.Input.IPlayerControls pc;
		
		/// <summary>
		/// Within one frame, repeated calls keep DORNEMEXMath.AbsMax of the requests. Flush starts a new
		/// frame.
		/// </summary>
		public void Set( float f ) {
			
			if ( force_is_current ) {
				
				force = DORNEMEXMath.AbsMax( f , force );
				
			} else {
				
				force = f;
				
			}
			
			force_is_current = true;
			
		}
		
		/// <summary>
		/// Leaves force_is_current unchanged, so a later Set in the same frame still compares
		/// against 0.
		/// </summary>
		public void Clear() {
			
			force = 0;
			
		}
		
		/// <summary>
		/// force is not reset here, so the last value is resent each frame until a new Set or
		/// Clear.
		/// </summary>
		public void Flush() {
			
			pc.SetForceFeedback( force );
			
			force_is_current = false;
			
		}
		
	}
	
	private controller_info[] m_controller;
	
	private void clear_ff( int controller_idx ) {
		
		if ( m_controller == null ) {
			return;
		}
		
		m_controller[controller_idx].Clear();
		m_controller[controller_idx].Flush();
		
	}
	
	private void clear_ff() {
		
		for ( int i = 0 ; i < m_controller.Length ; ++i ) {
			
			clear_ff( i );
			
		}
		
	}
	
	private IEnumerator Start() {
		
		DORNEMEXPauseController p = null;
		
		do {
			
			yield return null;
			
			p = DORNEMEXPauseController.TryGlobal();
			
		} while ( p == null );
		
		p.Register( this );
		
		// iMax keeps at least one slot even when no players are counted.
		m_controller = new controller_info[ DORNEMEXMath.iMax( 1 , CarList.GetGlobal().CountPlayers() ) ];
		
		for ( int i = 0 ; i < m_controller.Length ; ++i ) {
			
			m_controller[i] = new controller_info();
			m_controller[i].pc = InputSys.Global().GetPlayerControls( i );
			
		}
		
	}
	
	private void Update() {
		
		if ( m_controller == null ) {
			return;
		}
		
		for ( int i = 0 ; i < m_controller.Length ; ++i ) {
			m_controller[i].Flush();
		}
		
	}
	
	private void OnDisable() {
		
		clear_ff();
		
	}
	
	void IPauseListener.NotifyPauseStatus( bool is_paused ) {
		
		m_is_paused = is_paused;
		
		if ( is_paused ) {
			clear_ff();
		}
	}
	
	public void SetForceFeedback( int controller_idx , float force , float rumble , float car_speed ) {
		
		if ( m_is_paused ) {
			return;
		}
		
		if ( BaseMonoSingleton< GSProxy , GSProxy >.isInstantiated == false ) {
			
			return;
			
		}
		
		// Ramps from 0 at 4.47 m/s to 1 at 22.4 m/s; e.g. 13.435 m/s gives 0.5.
		float speed_factor = Mathf.Clamp01( ( car_speed - MIN_FFB_SPEED ) / ( MAX_FFB_SPEED - MIN_FFB_SPEED ) );
		
		Settings.PerPlayerSettings ps = GSProxy.playerState.GetPerPlayerSettingsData( controller_idx );
		
		if ( ! ps.wheelForceEffectsOn ) {
			
			// With wheel force effects off, only 5 percent of the rumble is kept.
			rumble *= 0.05f;
			
		}
		
		// E.g. force 0.8, speed factor 0.5, rumble 0.1 and strength 1 give 0.5, which is then
		// clamped to the range -1 to 1.
		force = ( ( ( force * 1.0f * speed_factor ) + rumble ) * ps.wheelForceFeedbackStrength );
		
		float fc = Mathf.Clamp( force , -1f , 1f );
		
		// controller_idx must be below the slot count; requests before Start finishes are dropped.
		if ( m_controller == null ) {
			return;
		}
		
		m_controller[controller_idx].Set( fc );
		
	}
	
	public void ClearForceFeedback( int controller_idx ) {
		
		clear_ff( controller_idx );
		
	}
	
}
