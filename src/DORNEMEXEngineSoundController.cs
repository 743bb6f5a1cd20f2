/*
 * Drives a car's engine, exhaust and chase sounds from physics packets. UpdateState turns each
 * packet into named values held in Params, and Events pushes them to its audio events, filtered by
 * whether the car counts as AI; the player car also gets a cockpit filter and a wall reverb
 * snapshot. Init must set the car index before the relayer's late-start callback, which decides
 * whether sound is enabled, classifies the car and creates the events. The relayer's update only
 * plays, stops or pauses them, so parameter values change only when UpdateState runs.
 */
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.TrackSupport;
using DORNEMEX.Types;
using Overlay;
using System;
using UnityEngine;

public class DORNEMEXEngineSoundController : MonoBehaviour, IPauseListener {
	/// <summary>
	/// Indexes the Params slots; MAX is the slot count and loop bound, not a parameter.
	/// </summary>
	private enum EventParam {
		RPM = 0,
		ENGINE_LOAD = 1,
		VEHICLE_SPEED = 2,
		DISTANCE_WALL_LEFT = 3,
		DISTANCE_WALL_RIGHT = 4,
		FAILURE = 5,
		MAX = 6,
	}
	
	/// <summary>
	/// Indexes the Events array; MAX is the array length and loop bound.
	/// </summary>
	private enum EventType {
		ENGINE = 0,
		EXHAUST = 1,
		CHASE_TONE = 2,
		CHASE_CRACKLE = 3,
		MAX = 4,
	}
	
	/// <summary>
	/// Pre-green RPM wobble: a fixed 100-entry Perlin table in the range plus or minus 500, plus a
	/// per-instance constant offset in the same range, read back as time advances.
	/// </summary>
	private class RPMNoise {
		
		private const int POINTS = 100;
		private const float TIME_SCALE = 0.25f;
		private const float RPM_RANGE = 500f;
		
		private float[] m_noise;
		private float m_offset;
		
		public RPMNoise() {
			
			m_noise = new float[ POINTS ];
			
			// A random start point in Perlin space gives cars built together different tables; the
			// 100 samples then span one unit of Perlin input after it.
			float r = UnityEngine.Random.value * 1234f;
			
			for ( int i = 0 ; i < POINTS ; ++i ) {
				float p = r + DORNEMEXMath.Map( 0 , POINTS , 0f , 1f , i );
				m_noise[i] = DORNEMEXMath.Map( 0f , 1f , - RPM_RANGE , RPM_RANGE , Mathf.PerlinNoise( p , 0 ) );
			}
			
			// The offset is fixed for the instance's lifetime, so each car's wobble is biased in
			// one direction.
			m_offset = Mathf.Lerp( - RPM_RANGE , RPM_RANGE , UnityEngine.Random.value );
			
		}
		
		public float GetNoise( float multiplier = 1f ) {
			
			// The table advances one entry every 4 seconds and wraps after 400; e.g. at Time.time
			// 10, p is 2.5, so the result lies smoothly halfway between entries 2 and 3.
			float p = ( ( Time.time * TIME_SCALE ) % POINTS );
			float fp = Mathf.Floor( p );
			
			int ip = (int)p;
			
			float a = m_noise[ ip ];
			// The modulo wraps from the last entry back to entry 0.
			float b = m_noise[ ( ip + 1 ) % POINTS ];
			
			// The offset is scaled along with the sample, so a multiplier of 0 gives exactly 0.
			return multiplier * ( ( Mathf.SmoothStep( a , b , (p - fp) ) ) + m_offset );
			
		}
		
	}
	
	/// <summary>
	/// Holds the current value of each EventParam together with the name under which it is sent to
	/// the audio events; every slot starts at 0.
	/// </summary>
	private class Params {
		
		public class EventData {
			
			public readonly string name;
			public float value;
			
			public EventData( string name , float value ) {
				
				this.name = name;
				this.value = value;
				
			}
			
		}
		
		public Params() {
			
			m_data = new EventData[ (int)EventParam.MAX ];
			
			for ( EventParam t = EventParam.RPM ; t < EventParam.MAX ; ++t ) {
				
				string s = null;
				
				switch ( t ) {
					case EventParam.RPM: s = "RPM"; break;
					case EventParam.ENGINE_LOAD: s = "engine_load"; break;
					case EventParam.VEHICLE_SPEED: s = "vehicle_speed"; break;
					case EventParam.DISTANCE_WALL_LEFT: s = "distance_wall_left"; break;
					case EventParam.DISTANCE_WALL_RIGHT: s = "distance_wall_right"; break;
					case EventParam.FAILURE: s = "failure_engine"; break;
				}
				
				m_data[(int)t] = new EventData( s , 0f );
				
			}
			
		}
		
		/// <summary>
		/// Returns the stored EventData object itself, so callers write values in place, including
		/// through out arguments.
		/// </summary>
		public EventData this[ EventParam p ] {
			get {
				
				int ip = (int)p;
				
				return m_data[ip];
				
			}
		}
		
		private readonly EventData[] m_data;
		
	}
	
	/// <summary>
	/// Owns one audio event per EventType; a slot stays null when creation returns null, and every
	/// loop here skips null slots.
	/// </summary>
	private class Events {
		
		public Events() {
			
			m_events = new DORNEMEXAudioEvent[ (int)EventType.MAX ];
			
		}
		
		/// <summary>
		/// For each created event, sets only the parameters allowed for that event and kind of car,
		/// then flushes once so they apply together.
		/// </summary>
		public void ApplyParams( Params p , bool is_ai ) {
			
			for ( EventType et = EventType.ENGINE ; et < EventType.MAX ; ++et ) {
				
				int iet = (int)et;
				
				if ( m_events[iet] != null ) {
					
					for ( EventParam ep = EventParam.RPM ; ep < EventParam.MAX ; ++ep ) {
						
						if ( should_apply_param( ep , et , is_ai ) ) {
							
							m_events[iet].SetParameter( p[ep].name , p[ep].value );
							
						}
						
					}
					
					m_events[iet].FlushParameters();
					
				}
				
			}
			
		}
		
		public string GetEventInfo( EventType e ) {
			
			DORNEMEXAudioEvent evt = m_events[ (int)e ];
			if ( evt == null ) {
				return null;
			}
			
			return evt.ToStringNoPath();
			
		}
		
		public void SetPitch( float p ) {
			
			for_each_event( (evt) => {
				
				evt.pitch = p;
				
			});
			
		}
		
		public void PlayEvents() {
			
			for_each_event( (evt) => {
				
				evt.Play();
				
			});
			
		}
		
		public void StopEvents() {
			
			for_each_event( (evt) => {
				
				evt.Stop( false );
				
			});
			
		}
		
		public void PauseEvents() {
			
			for_each_event( (evt) => {
				
				evt.Pause( true );
				
			});
			
		}
		
		/// <summary>
		/// Called from the late-start callback; each event is attached to the locator transform
		/// chosen by its type.
		/// </summary>
		public void CreateEvents( DORNEMEXCarAudioLocator locator , Rigidbody rb , bool is_ai ) {
			
			for ( int i = 0 ; i < (int)EventType.MAX ; ++i ) {
				
				EventType et = (EventType)i;
				
				var evt = create_audio_event( locator , rb , et , is_ai );
				
				m_events[i] = evt;
				
			}
			
		}
		
		public void DestroyEvents() {
			
			for_each_event( (evt) => {
				
				// Each instance is stopped before it is destroyed.
				evt.Stop( false );
				evt.DestroyInstance();
				evt = null;
				
			});
			
		}
		
		private void for_each_event( System.Action<DORNEMEXAudioEvent> f ) {
			
			for ( int i = 0 ; i < (int)EventType.MAX ; ++i ) {
				
				DORNEMEXAudioEvent evt = m_events[i];
				
				if ( evt != null ) {
					
					f( evt );
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Returns null without touching the locator when the race-day audio gives no event for
		/// this type, so CreateEvents stores null in that slot.
		/// </summary>
		private static DORNEMEXAudioEvent create_audio_event( DORNEMEXCarAudioLocator locator , Rigidbody rb , EventType et , bool is_ai ) {
			
			DORNEMEXAudioEvent evt = null;
			
			switch ( et ) {
				
				case EventType.ENGINE: evt = DORNEMEXAudio.raceDayAudio.CreateEngineSound( is_ai ); break;
				case EventType.EXHAUST: evt = DORNEMEXAudio.raceDayAudio.CreateExhaustSound( is_ai ); break;
				case EventType.CHASE_TONE: evt = DORNEMEXAudio.raceDayAudio.CreateChaseTone( is_ai ); break;
				case EventType.CHASE_CRACKLE: evt = DORNEMEXAudio.raceDayAudio.CreateChaseCrackle( is_ai ); break;
				
			}
			
			if ( evt == null ) {
				
				return null;
				
			}
			
			var ct = get_locator_component_type( et );
			
			var go = locator.GetLocator( ct );
			
			evt.AttachToGameObject( go.transform , rb );
			
			return evt;
		}
		
		/// <summary>
		/// The crackle shares the chase-tone locator; the final return covers only values outside
		/// the four types.
		/// </summary>
		private static DORNEMEXCarAudioLocator.ComponentType get_locator_component_type( EventType et ) {
			
			switch ( et ) {
				
				case EventType.ENGINE: return DORNEMEXCarAudioLocator.ComponentType.ENGINE;
				case EventType.EXHAUST: return DORNEMEXCarAudioLocator.ComponentType.EXHAUST;
				case EventType.CHASE_TONE: return DORNEMEXCarAudioLocator.ComponentType.CHASE_TONE;
				case EventType.CHASE_CRACKLE: return DORNEMEXCarAudioLocator.ComponentType.CHASE_TONE;
				
			}
			
			return DORNEMEXCarAudioLocator.ComponentType.ENGINE;
			
		}
		
		/// <summary>
		/// AI cars get only RPM and engine load on every event; the player gets RPM, load and speed
		/// on all four, plus failure on the engine event only. Wall distances go to none of these
		/// events; they reach only the wall reverb snapshot.
		/// </summary>
		private static bool should_apply_param( EventParam p , EventType e , bool is_ai ) {
			
			if ( is_ai ) {
				
				return is_ai_param( p );
				
			}
			
			// player
			
			return should_apply_param_to_player_event( e , p );
			
		}
		
		private static bool is_ai_param( EventParam p ) {
			
			return ( p == EventParam.RPM || p == EventParam.ENGINE_LOAD );
			
		}
		
		private static bool should_apply_param_to_player_event( EventType e , EventParam p ) {
			
			switch (e) {
				
				case EventType.CHASE_TONE: return( p == EventParam.RPM || p == EventParam.ENGINE_LOAD || p == EventParam.VEHICLE_SPEED );
				case EventType.CHASE_CRACKLE: return( p == EventParam.RPM || p == EventParam.ENGINE_LOAD || p == EventParam.VEHICLE_SPEED );
				case EventType.ENGINE: return( p == EventParam.RPM || p == EventParam.ENGINE_LOAD || p == EventParam.VEHICLE_SPEED || p == EventParam.FAILURE );
				case EventType.EXHAUST: return( p == EventParam.RPM || p == EventParam.ENGINE_LOAD || p == EventParam.VEHICLE_SPEED );
				
			}
			
			return false;
			
		}
		
		private readonly DORNEMEXAudioEvent[] m_events;
		
	}
	
	/// <summary>
	/// Both the ray length for wall checks and the distance reported when nothing is hit.
	/// </summary>
	private const float MAX_WALL_DISTANCE = 15f; // meters.
	private const float MAX_RPM = 9000f;
	
	private System.Func<float,float> map_rpm_func;
	
	private MiscChassisData m_chassis_data;
	
	/// <summary>
	/// Flipped at the top of each UpdateState and seeded from the car index parity in Init.
	/// </summary>
	private bool m_interlace_skip; // used to interlace cars on and off every frame to save performance
	/// <summary>
	/// Static, so MuteAllEngines affects every instance at once; muting pauses playback rather than
	/// stopping it.
	/// </summary>
	private static bool m_mute_all_engines;
	
	private int m_car_idx;
	
	private bool m_is_paused;
	private bool m_is_enabled;
	private bool m_is_active;
	private bool m_is_muted; // ai muted when in curated reply
	
	private bool m_is_in_cockpit = true;
	private bool m_is_ai;
	private bool m_is_stalled;
	
	private Rigidbody m_rbody;
	
	private Params m_params = new Params();
	
	private DORNEMEXAudioEvent m_cockpit_filter; // only on player car
	private DORNEMEXAudioEvent m_wall_reverb_snapshot; // also only on player car
	private RPMNoise m_noise;
	
	private Events m_events = new Events();
	
	private const string WALL_LAYER = "Wall";
	private int m_wall_layer_mask;
	
	public static void MuteAllEngines( bool mute ) {
		m_mute_all_engines = mute;
	}
	
	public void Mute( bool mute ) {
		
		m_is_muted = mute;
		
	}
	
	/// <summary>
	/// Must run before the late-start callback, which reads m_car_idx. With the flip in
	/// UpdateState, even-indexed cars run on odd-numbered calls and odd-indexed ones on even calls,
	/// so AI updates alternate between the two halves of the field.
	/// </summary>
	public void Init( int car_idx ) {
		
		m_car_idx = car_idx;
		
		m_interlace_skip = car_idx % 2 == 0;
		
	}
	
	/// <summary>
	/// Does nothing until late start enables sound. AI cars process every other call, while the
	/// player car processes every call.
	/// </summary>
	public void UpdateState( bool is_focus , bool is_in_car , bool is_stalled , bool in_cockpit , PhysType.LCarPacket cp ) {
		
		if ( ! m_is_enabled ) {
			
			return;
			
		}
		
		m_interlace_skip = ! m_interlace_skip;
		
		if ( m_interlace_skip && m_is_ai ) { return; }
		
		m_is_stalled = is_stalled;
		
		// calculate various parameters
		
		float rpm = map_rpm_func( cp.ui_damage_redline_adjusted_rpm );
		
		// Pitch comes from the scaled RPM before the pre-green noise is added, so the noise moves
		// the RPM parameter but not the pitch.
		var cad = m_chassis_data.GetEngineAudioSettings();
		float pitch = DORNEMEXMath.Map( cad.pitchFactorRpmMin , cad.pitchFactorRpmMax , cad.pitchFactorMin , cad.pitchFactorMax , rpm );
		m_events.SetPitch( pitch );
		
		// Before the green flag the noise scales with time to green: at 3 s it is multiplied by 1,
		// at 0.5 s by 0.5, and it stops below 0.01 s.
		if ( DORNEMEXGameMaster.GetGlobal().GetRaceFlag() == PhysType.RaceFlag.RF_NONE ) { 
			
			float ttg = DORNEMEXGameMaster.GetGlobal().GetApproxTimeToGreen(); 
			
			if ( ttg > 0.01f ) {
				
				float noise = m_noise.GetNoise( DORNEMEXMath.Min( ttg , 1 ) );
				rpm += noise;
				
			}
			
		}
		
		m_params[ EventParam.RPM ].value = rpm;
		
		// In neutral the load follows the throttle for every car; in gear AI cars still use the
		// throttle and only the player uses the physics engine load.
		if ( cp.gear == 0 ) {
			m_params[ EventParam.ENGINE_LOAD ].value = cp.throttle * 1f;
		} else {
			m_params[ EventParam.ENGINE_LOAD ].value = ( m_is_ai ? cp.throttle : cp.engine_load );
		}
		
		m_params[ EventParam.VEHICLE_SPEED ].value = DORNEMEXRaceDayAudio.KPH( cp.speed );
		
		m_params[ EventParam.FAILURE ].value = ( get_engine_failure_value() );
		
		// Writes straight into the Params slots; both stay 15 m unless this is the focused car on
		// a track that uses wall reverb.
		get_wall_distance( is_focus , out m_params[ EventParam.DISTANCE_WALL_LEFT ].value , out m_params[ EventParam.DISTANCE_WALL_RIGHT ].value );
		
		// Only the player car has this snapshot; it is played and given both wall distances on
		// each processed packet.
		if ( m_wall_reverb_snapshot != null ) {
			
			m_wall_reverb_snapshot.Play();
			
			var wl = m_params[ EventParam.DISTANCE_WALL_LEFT ];
			var wr = m_params[ EventParam.DISTANCE_WALL_RIGHT ];
			
			m_wall_reverb_snapshot.SetParameter( wl.name , wl.value );
			m_wall_reverb_snapshot.SetParameter( wr.name , wr.value );
			m_wall_reverb_snapshot.FlushParameters();
			
		}
		
		// Also player-only: a pit stall overrides the caller's cockpit flag and stops the filter,
		// and because m_is_in_cockpit is set false here too, the comparison below sees no change
		// and the filter stays stopped.
		if ( m_cockpit_filter != null ) {
			
			var rm = PhysDLL.GetRaceMode();
			
			PhysType.LCarStats cs = new PhysType.LCarStats();
			PhysDLL.LMPhysicsGetCarStats( cs , m_car_idx );
			
			var ps = OverlayFactory.GetPittingState( rm , cs , m_car_idx );
			
			if ( ps == OverlayFactory.PittingState.InPitStall || ps == OverlayFactory.PittingState.EnteringPitStall ) {
				
				m_is_in_cockpit = false;
				m_cockpit_filter.Stop( false );
				in_cockpit = false;
				
			}
			
			// Plays or stops the filter only when the cockpit state changes.
			if ( in_cockpit != m_is_in_cockpit ) {
				
				if ( in_cockpit ) {
					
					m_cockpit_filter.Play();
					
				} else {
					
					m_cockpit_filter.Stop( false );
					
				}
				
				m_is_in_cockpit = in_cockpit;
				
			}
			
		}
		
		// Parameters are sent last, after every value above has been filled in.
		update_sounds();
		
	}
	
	private void Awake() {
		
		DORNEMEXRaceMessageRelayer.Instance.e_OnLateStart += cb_late_start;
		
		DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate += cb_update;
		
		m_noise = new RPMNoise();
		
		var this_league_info = InterfaceSingleton<LeagueManager,ILeagueManager>.Instance.GetCurrentLeagueInfo();
		var nc = this_league_info.chassisInfo.chassis;
		
		var ea = nc.GetCarPhysicsAsset().engine;
		
		// E.g. a 7500 redline gives a factor of 1.2, so redline RPM maps to 9000 in UpdateState.
		float factor = ( MAX_RPM / ea.ui_damage_redline );
		
		map_rpm_func = (x) => {
		
			return ( x * factor );
			
		};
		
		m_chassis_data = this_league_info.chassisInfo.miscData;
		
	}
	
	/// <summary>
	/// Unsubscribes whenever the relayer still exists; the rest is skipped when sound was never
	/// enabled, since late start created nothing in that case.
	/// </summary>
	private void OnDestroy() {
		
		if ( DORNEMEXRaceMessageRelayer.IsInstantiated ) {
			DORNEMEXRaceMessageRelayer.Instance.e_OnLateStart -= cb_late_start;
			DORNEMEXRaceMessageRelayer.Instance.e_OnUpdate -= cb_update;
		}
		
		if ( ! m_is_enabled ) {
			
			return;
			
		}
		
		if ( DORNEMEXPauseController.TryGlobal() != null ) {
			DORNEMEXPauseController.TryGlobal().Unregister( this );
		}
		
		m_events.DestroyEvents();
		
		safe_destroy_inst( m_cockpit_filter );
		m_cockpit_filter = null;
		
		safe_destroy_inst( m_wall_reverb_snapshot );
		m_wall_reverb_snapshot = null;
		
		m_noise = null;
		
	}
	
	private void OnEnable() {
		
		m_is_active = true;
		
	}
	
	private void OnDisable() {
		
		m_is_active = false;
		
	}
	
	/// <summary>
	/// Ignored until late start enables sound, which is also when this listener registers.
	/// </summary>
	void IPauseListener.NotifyPauseStatus( bool paused ) {
		
		if ( ! m_is_enabled ) {
			
			return;
			
		}
		
		m_is_paused = paused;
		
	}
	
	[System.Diagnostics.Conditional("DORNEMEX_ENABLE_ASSERT")]
	private static void AssertWithEventParam( bool condition , string fmt , EventParam p ) {
		
	}
	
	private static bool league_uses_open_cockpit_filter( LeagueId lg ) {
		
		return LeagueManager.GetChassisForLeague( lg ).GetMiscData().GetAudioUsesOpenCockpitFilter();
		
	}
	
	/// <summary>
	/// Runs once from the relayer. In splitscreen every car counts as AI, so no car gets the
	/// cockpit filter or wall reverb snapshot and all get the reduced parameter set.
	/// </summary>
	private void cb_late_start() {
		
		m_is_enabled = DORNEMEXProviderManager.GetGlobal().IsSoundEnabled();
		
		if ( ! m_is_enabled ) {
			
			return;
			
		}
		
		// A mask with only the wall layer's bit set, used by the raycasts.
		m_wall_layer_mask = ( 1 << LayerMask.NameToLayer( WALL_LAYER ) );
		
		if ( OverlayHelper.IsSplitscreen() ) {
			
			m_is_ai = true;
			
		} else {
			
			m_is_ai = ! DORNEMEXGameMaster.GetGlobal().IsPlayerCar( m_car_idx );
			
		}
		
		m_rbody = GetComponent<Rigidbody>();
		
		var this_league_info = InterfaceSingleton<LeagueManager,ILeagueManager>.Instance.GetCurrentLeagueInfo();
		LeagueId lg = this_league_info.id;
		
		if ( ! m_is_ai ) {
			
			var ofc = league_uses_open_cockpit_filter( lg );
			
			m_cockpit_filter = DORNEMEXAudio.raceDayAudio.CreateCockpitSnapshot( ofc );
			
			m_wall_reverb_snapshot = DORNEMEXAudio.raceDayAudio.CreateWallReverbSnapshot();
			
		}
		
		m_events.CreateEvents( GetComponentInChildren<DORNEMEXCarAudioLocator>() , m_rbody , m_is_ai );
		
		DORNEMEXPauseController.GetGlobal().Register( this );
		
	}
	
	/// <summary>
	/// Only playback changes here: a pause condition wins over everything, otherwise a stalled
	/// engine is stopped and a running one played.
	/// </summary>
	private void cb_update() {
		
		if ( ! m_is_enabled ) {
			
			return;
			
		}
		
		if ( should_pause_playback() ) {
			
			m_events.PauseEvents();
			
			return;
			
		}
		
		if ( ! m_is_stalled ) {
			
			m_events.PlayEvents();
			
		} else {
			
			m_events.StopEvents();
			
		}
		
	}
	
	private static void safe_destroy_inst( DORNEMEXAudioEvent e ) {
		
		if ( e != null ) {
			
			e.Stop( false );
			e.DestroyInstance();
			
		}
		
	}
	
	/// <summary>
	/// PC and enhanced platforms always use wall reverb; other platforms skip it on dirt tracks.
	/// </summary>
	private static bool track_uses_wall_reverb( ITrackInfo t ) {
		
		PlatformType pt = PlatformProxy.platformFeatures.GetPlatformType();
		
		if ( pt.isPC || pt.isEnhanced ) {
			
			return true;
			
		}
		
		return ( ! TrackDataUtil.IsTrackTypeDirt( t.trackType ) );
		
	}
	
	/// <summary>
	/// Returns true for every platform, so the left ray is cast whenever the right one is.
	/// </summary>
	private static bool platform_uses_left_wall_reverb( PlatformType p ) {
		
		var pt = p.platform;
		
		return true;
		
	}
	
	/// <summary>
	/// Casts along the car's local right and left axes against the wall layer only; each side
	/// reports the hit distance or 15 m.
	/// </summary>
	private void get_wall_distance( bool is_focus , out float left , out float right ) {
		
		left = right = MAX_WALL_DISTANCE;
		
		bool uses_wall_reverb = track_uses_wall_reverb( DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track );
		
		if ( is_focus && uses_wall_reverb ) {
			
			RaycastHit h;
			
			if ( Physics.Raycast( transform.position , transform.right , out h , MAX_WALL_DISTANCE , m_wall_layer_mask ) ) {
				
				right = h.distance;
				
			}
		
			if ( platform_uses_left_wall_reverb( PlatformProxy.platformFeatures.GetPlatformType() ) ) {
				
				if ( Physics.Raycast( transform.position , -transform.right , out h , MAX_WALL_DISTANCE , m_wall_layer_mask ) ) {
					
					left = h.distance;
					
				}
				
			}
			
		}
		
	}
	
	/// <summary>
	/// AI cars report no failure; the player gets the engine entry of the physics damage array.
	/// </summary>
	private float get_engine_failure_value() {
		
		if ( m_is_ai ) {
			
			return 0f;
			
		}
		
		PhysType.LCarComponentStatus cs;
		PhysDLL.LMPhysicsGetCarComponentStatus( out cs , m_car_idx );
		
		float f = cs.damage_amount[ (int)PhysType.TDamageIndex.DAMAGE_ENGINE ];
		
		return f;
	}
	
	/// <summary>
	/// Any one of pause, a disabled component, a per-car mute or the global mute pauses playback.
	/// </summary>
	private bool should_pause_playback() {
		
		return ( m_is_paused || ! m_is_active || m_is_muted || m_mute_all_engines );
		
	}
	
	private void update_sounds() {
		
		m_events.ApplyParams( m_params , m_is_ai );
		
	}
	
}
