/*
 * A persistent singleton that sets up and tears down FMOD Studio audio through FMODUnity's
 * RuntimeManager. Awake loads the main banks and the strings bank, builds the mixer manager and
 * race-day audio, and, in game-project mode, creates the music, jingle and spotter players that
 * the static properties expose. Each bank is handled as three files (.assets, .streams and the
 * base name) by load_banks and unload_banks. Race-day banks are loaded by a coroutine and recorded
 * in m_loaded_raceday_banks so the unload methods and the quit/destroy paths release the same set.
 * Update drives RampRunner every frame and mutes reverb mixers while the game is paused.
 */
using FMOD;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DORNEMEX.AudioSystem.SerializableTypes;
using DORNEMEX.Types;
using DORNEMEX.Globals;
using FMODUnity;
using Application = UnityEngine.Application;
using Event = FMOD.Studio.EventDescription;
using Bank = FMOD.Studio.Bank;

namespace DORNEMEX.AudioSystem
{
    /// <summary>
    /// Handles audio for simple UI sounds (ie. SFX), jingles, and normal spectating music.
    /// 
    /// NOTE: This is a Singleton which will start on the very first boot screen.Prefabs belonging to assets loaded
    /// later will have to find this instance via DORNEMEXAudio.Instance.
    /// </summary>
    public sealed class DORNEMEXAudio : MonoPersistentSingleton<DORNEMEXAudio>
    {
        /// <summary>
        /// One entry per Mixer value. OnValidate keeps the array at Mixer.MAX entries so the
        /// inspector shows one named slot per mixer.
        /// </summary>
        [Header("Mixers")]
        [SerializeField]
        [NamedArray(typeof(Mixer))]
        private MixerInfo[] Mixers = new MixerInfo[ (int)Mixer.MAX ];
        /// <summary>
        /// Indexed by (int)UILoop. m_ui_loop_events is allocated in Awake with the same length and
        /// holds the live event for each slot.
        /// </summary>
        [SerializeField]
        [NamedArray(typeof(UILoop))]
        private FMOD_EventWrapper[] UILoops = new FMOD_EventWrapper[ (int)UILoop.MAX ];

        [Header("Music")]
        [SerializeField]
        [FMODUnity.BankRef]
        private string MusicBank;
        [SerializeField]
        [FMODUnity.EventRef]
        private string MusicSnapshot;
        [SerializeField]
        private JingleSoundSet Jingles;

        [Header("Raceday")]
        [SerializeField] private SurfaceSoundSet SurfaceSounds = new SurfaceSoundSet();
        /// <summary>
        /// LoadRacedayBanks picks the entry whose chassis id matches the current league. Entry 0's
        /// bank is the fallback when the matching entry has no bank name.
        /// </summary>
        [SerializeField] private List<ChassisEngineSounds> EngineSounds;
        [SerializeField] private List<ChassisTransmissionSounds> TransmissionSounds;
        [SerializeField] private MiscSoundSet MiscSounds;

        [Header("Movies")]
        [SerializeField] private FMOD_EventWrapper MovieSound;

        [Header("Banks")]
        [SerializeField]
        [FMODUnity.BankRef]
        private List<string> MainBanks;
        /// <summary>
        /// Loaded only by LoadRacedayBanks, together with the chosen engine bank and the current
        /// spotter bank.
        /// </summary>
        [SerializeField]
        [FMODUnity.BankRef]
        private List<string> RacedayBanks;

        [SerializeField]
        private List<SpotterBankInfo> SpotterBanks;
        /// <summary>
        /// Index of the spotter bank treated as the existing default. validate_spotter_banks uses
        /// it to decide which bank keeps IsDefault when a second one is ticked.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private int m_spotter_bank_default_index = 0;

        //
        // Public constants and objects
        #region Public
        public const int FMOD_COMMAND_QUEUE_SIZE = 1024 * 1024 * 3 / 2;

        public const float FMOD_VIRTUAL_VOL	= 0.001f;


        /// <summary>
        /// Assigned in Awake. The music, jingle and spotter players stay null when the app is not
        /// running as the game project, because Awake returns before creating them.
        /// </summary>
        public static DORNEMEXMusicPlayer musicPlayer	{ get { return m_music_player; } }
        static DORNEMEXMusicPlayer m_music_player;

	    public static DORNEMEXMixerManager mixerManager	{ get { return m_mixers; } }
	    static DORNEMEXMixerManager m_mixers;

        public static DORNEMEXRaceDayAudio raceDayAudio { get { return m_raceday_audio; } }
        static DORNEMEXRaceDayAudio m_raceday_audio;

        public static DORNEMEXJinglePlayer jinglePlayer { get { return m_jingle_player; } }
        static DORNEMEXJinglePlayer m_jingle_player;

        public static DORNEMEXSpotterPlayer spotterPlayer	{ get { return m_spotter_player; } }
	    static DORNEMEXSpotterPlayer m_spotter_player;
	    #endregion

	    //
	    // Public static methods
	    #region Publics
	    // Common ramp durations.
	    public const float IMMEDIATE	= 0.000f;
	    /// <summary>
	    /// Durations are in seconds, since RampRunner advances by Time.deltaTime / duration.
	    /// IMMEDIATE takes RampRunner's zero-duration path, which applies the final value 1 on the
	    /// first update.
	    /// </summary>
	    public const float SLOW_RAMP	= 4.500f;
	    public const float FAST_RAMP	= 2.000f;

	    public static void PlayUISound( UISound s )
	    {
		    // The enum name is appended to "event:/UI/", so a value named Back plays
		    // "event:/UI/Back".
		    PlayOneshot( UI_EVENT_PATH + s.ToString() );
	    }

	    public static void PlayOneshot( string fmod_path )
	    {
		    // Plays at the world origin, which suits sounds that have no position.
		    RuntimeManager.PlayOneShot( fmod_path, Vector3.zero );
	    }

	    public static void PlayOneshotAttached( string fmod_path, GameObject go )
	    {
		    RuntimeManager.PlayOneShotAttached( fmod_path, go );
	    }

	    public static void PlayOneshotAtLocation( string fmod_path, Vector3 location )
	    {
		    RuntimeManager.PlayOneShot( fmod_path, location );
	    }


	    /// <summary>
	    /// Calling this again for a loop that is already playing stops and destroys the old
	    /// instance and starts a fresh one, so the loop restarts instead of layering. The wrapper
	    /// object is created once per slot and reused afterwards. This relies on Awake having
	    /// allocated m_ui_loop_events.
	    /// </summary>
	    public static void PlayUILoop( UILoop l )
	    {
            var index = (int)l;
            var path = Instance.UILoops[ index ].FMOD_Event;
            var uil = m_ui_loop_events[ index ];

		    // If we've already allocated an event, just manage it
		    if ( uil != null && uil.HasInstance )
		    {
			    // If we already created the event, just need to stop
			    uil.Stop( false );
			    uil.DestroyInstance();
		    }
		    else
		    {
			    // Allocated new event
			    uil = new DORNEMEXAudioEvent();
                m_ui_loop_events[ index ] = uil;
		    }

		    uil.CreateInstance( path, DORNEMEXAudioEvent.CallbackMode.DISABLED );
		
		    uil.Play();
	    }

	    /// <summary>
	    /// Does nothing for a loop that was never played or is already stopped. The wrapper stays
	    /// in its slot so PlayUILoop can reuse it.
	    /// </summary>
	    public static void StopUILoop( UILoop l )
	    {
            var index = (int)l;
            var uil = m_ui_loop_events[ index ];
            if ( uil == null )
                return;

		    // Check for null event and bail out
		    if ( uil.HasInstance )
		    {
			    uil.Stop( false );
			    uil.DestroyInstance();
		    }
	    }
	    #endregion

	    //
	    // Public Raceday-specific methods
	    #region Racedays
	    public static string GetMovieEventPath()
	    {
		    // Returns only the path; the caller creates and plays the event.
		    return Instance.MovieSound.FMOD_Event;
	    }
        #endregion

	    //
	    // MonoBehaviour
	    #region MonoBehaviour
	    protected override void Awake()
	    {
		    // load_main_banks reaches MainBanks through Instance, so it runs after the base
		    // singleton setup.
		    base.Awake();

            //
            // Setup banks. This version of loading works in dev and release builds
		    load_main_banks();

            // Parallel to UILoops: PlayUILoop and StopUILoop use the same index in both arrays.
            m_ui_loop_events = new DORNEMEXAudioEvent[  UILoops.Length ];

            //
            // Setup mixers
            var bus_map = new LiteDictionary<Mixer, string>();
            var vol_list = new List<DORNEMEXMixerManager.VolumeInfo>();
		    // OnValidate keeps Mixers at Mixer.MAX entries, so index i is the mixer (Mixer)i.
		    for ( int i = 0; i < Mixers.Length; ++i )
		    {
			    bus_map.Add( (Mixer)i, Mixers[ i ].FMOD_Bus );
			    vol_list.Add( new DORNEMEXMixerManager.VolumeInfo( (Mixer)i, Mixers[ i ].default_volume ) );
		    }

            m_mixers    = new DORNEMEXMixerManager( bus_map, vol_list );

            // Race-day audio is built in every run mode. The run-mode check that follows returns
            // early, skipping the music, jingle and spotter players.
            m_raceday_audio     = new DORNEMEXRaceDayAudio( EngineSounds, MiscSounds, SurfaceSounds, TransmissionSounds );

		    //
		    // Now setup Metadata-driven audio types like music and jingles.
		    if ( !AppManager.AppRunModeIsGameProject() )
			    return;

		    // MUSIC
		    m_music_player		= new DORNEMEXMusicPlayer( get_event_paths_from_bank( MusicBank ), MusicSnapshot );


            // JINGLES
            var jingles = new List<JingleInfo>();
            // Walks every category below MAX. None receives a made-up entry whose id and display
            // name are the enum name and whose event is null. Every other category takes its
            // serialized infos.
            for ( int i = 0; i < (int)JingleCategory.MAX; ++i )
            {
                var jc  = (JingleCategory)i;

                if ( jc == JingleCategory.None )
                {
                    var txt = JingleCategory.None.ToString();
                    var jin = new JingleInfo()
                    {
                        category = JingleCategory.None,
                        displayName = txt,
                        FMOD_Event = null,
                        id = txt,
                    };

                    jingles.Add( jin );
                }
                else
                {
                    // JingleCategories is indexed by category value and needs an entry for each
                    // category up to MAX. The serialized JingleInfo objects are modified in
                    // place.
                    foreach ( var j in Jingles.JingleCategories[ i ].JingleInfos )
                    {
                        j.category = jc;
                        // The id is the text after the last '/'. For example, "event:/Jingles/Win"
                        // gives "Win". A path with no '/' yields LastIndexOf -1, so the whole
                        // string becomes the id.
                        j.id = j.FMOD_Event.Substring( j.FMOD_Event.LastIndexOf( '/' ) + 1 );

                        // The display name falls back to the id when none is authored.
                        if ( string.IsNullOrEmpty( j.displayName ) )
                        {
                            j.displayName = j.id;
                        }

                        jingles.Add( j );
                    }
                }
            }

		    m_jingle_player		= new DORNEMEXJinglePlayer( jingles, Jingles.JingleSnapshot );

		    m_spotter_player	= new DORNEMEXSpotterPlayer(SpotterBanks);

		    // Phrase verification runs only inside the editor.
		    if ( Application.isEditor )
		        m_spotter_player.VerifySpotterPhrases();
        }

	    /// <summary>
	    /// Ramps are stepped every frame before the pause check. When TryGlobal returns null, the
	    /// reverb mute state is left as it was.
	    /// </summary>
	    void Update()
	    {
		    //
            // Go through all active Ramps and run their updates
		    RampRunner.UpdateRamps();

            var pause = DORNEMEXPauseController.TryGlobal();
            if ( pause != null )
                mixerManager.MuteMixersWithReverb( pause.IsPaused() );
	    }

        /// <summary>
        /// A length mismatch replaces the array with an empty one of Mixer.MAX entries, which
        /// discards existing entries. An invalid surface set is likewise reset to a new one.
        /// </summary>
        void OnValidate()
        {
            if ( Mixers.Length != (int)Mixer.MAX )
                Mixers = new MixerInfo[ (int)Mixer.MAX ];

            if ( !SurfaceSounds.is_valid() )
                SurfaceSounds = new SurfaceSoundSet();
        }

        /// <summary>
        /// Only sample data is released here. The banks themselves are unloaded later, in
        /// OnDestroy.
        /// </summary>
        void OnApplicationQuit()
	    {
		    // We must release all resources allocated by banks before returning to the boot scene.
		    // (This will destroy all FMOD objects of any sort)
		    unload_all( AssetType.SAMPLES );
	    }

        protected override void OnDestroy()
	    {
		    unload_all( AssetType.BANKS );
		
		    base.OnDestroy();
	    }


        /// <summary>
        /// A coroutine. It builds the list from RacedayBanks plus one engine bank for the current
        /// league's chassis, and stores it before loading so UnloadRacedaySamples,
        /// UnloadRacedayBanks and unload_all work on the same list. The spotter bank is not stored:
        /// the unload methods ask spotterPlayer for it again, so the current spotter must not
        /// change between load and unload. The coroutine finishes only when no bank is still
        /// loading.
        /// </summary>
        public static IEnumerator LoadRacedayBanks() 
        {
            {
			    var banks = new List<string>();

			    // Raceday banks are potentially made up of all banks in the soundbank data dict
			    banks.AddRange( Instance.RacedayBanks );

                // load chassis entry
                ChassisId chassisId =  LeagueManager.Instance.GetCurrentLeagueInfo().chassisInfo.id;
                var sound = Instance.EngineSounds.Find( x => x.ChassisID.id == chassisId );
                var engine_bank = sound.Bank;
                // Falls back to the first engine entry's bank when the matching one is empty. If
                // that is also empty, no engine bank is added.
                if ( string.IsNullOrEmpty( engine_bank ) )
                    engine_bank = Instance.EngineSounds[ 0 ].Bank;

                if ( !string.IsNullOrEmpty( engine_bank ) )
                    banks.Add( engine_bank );

                m_loaded_raceday_banks	= banks.ToArray();
            }

            // Each name loads its .assets, .streams and base files.
            Array.ForEach( m_loaded_raceday_banks, load_banks );
            load_banks( spotterPlayer.GetBankForCurrentSpotter() );

            yield return wait_for_banks();
	    }

	    /// <summary>
	    /// Keeps the banks loaded but frees their sample data. It must follow LoadRacedayBanks,
	    /// because Array.ForEach throws on a null array.
	    /// </summary>
	    public static void UnloadRacedaySamples()
	    {
            Array.ForEach( m_loaded_raceday_banks, unload_samples );
            unload_samples( spotterPlayer.GetBankForCurrentSpotter() );
	    }

	    public static void UnloadRacedayBanks()
	    {
            Array.ForEach( m_loaded_raceday_banks, unload_banks );
            unload_banks( spotterPlayer.GetBankForCurrentSpotter() );

		    // Setting this to null tells unload_all there is no race-day set left to release.
		    m_loaded_raceday_banks = null;
        }


	    static string[] m_loaded_raceday_banks = null;
	    #endregion

	    //
	    // Public static methods
	    #region Publics
	    public static bool EventExists( string event_path )
	    {
		    Guid temp;
            var ret = RuntimeManager.StudioSystem.lookupID( event_path, out temp );

		    // Only ERR_EVENT_NOTFOUND counts as missing. Any other result, including other errors,
		    // is reported as existing.
		    return (int)RESULT.ERR_EVENT_NOTFOUND != (int)ret;
	    }

        public static void SetListenerCount( int cnt )
        {
            RuntimeManager.StudioSystem.setNumListeners( cnt );
        }

        public static void LoadBank( string bank_name )
        {
            load_banks( bank_name );
        }

        public static void UnloadBank( string bank_name )
        {
            unload_banks( bank_name );
        }

        /// <summary>
        /// Public entry to wait_for_banks, for callers that loaded banks through LoadBank.
        /// </summary>
        public static IEnumerator WaitForLoadsToComplete()
        {
            return wait_for_banks();
        }
	    #endregion

        //
        // Static private classes, methods and fields
        enum AssetType
        {
            SAMPLES,
            BANKS,
        }

        /// <summary>
        /// Accepts names with or without the "bank:/" prefix, so "Music" is looked up as
        /// "bank:/Music". Returns an empty list when the bank or its event list cannot be fetched.
        /// Events whose path lookup fails are skipped.
        /// </summary>
        static List<string> get_event_paths_from_bank( string bank_name )
		{
			if ( !bank_name.StartsWith( "bank:/" ) )
				bank_name = "bank:/" + bank_name;
			
			var event_paths = new List<string>();
			
			if ( RESULT.OK == RuntimeManager.StudioSystem.getBank( bank_name, out Bank b ) )
			{
				Event[] events;
				
				if ( RESULT.OK == b.getEventList( out events ) )
				{
					for ( int i = 0; i < events.Length; ++i )
					{
						string path;
						
						if ( RESULT.OK == events[ i ].getPath( out path ) )
						{
							event_paths.Add( path );
						}
					}
				}
			}
			
			return event_paths;
		}
		
		// Loads all the associated files for a given bank.
        static void load_banks( string bank_name )
        {
            if ( !AppManager.AppRunModeIsGameProject() )
                return;

            RuntimeManager.LoadBank( bank_name + ASSETS_EXT, true );
            RuntimeManager.LoadBank( bank_name + STREAM_EXT, false );
            RuntimeManager.LoadBank( bank_name, true );

            RuntimeManager.StudioSystem.flushCommands();
        }

        // Waits for all banks to not be in the loading state
        static IEnumerator wait_for_banks()
        {
            while ( RuntimeManager.AnyBankLoading() )
            {
                yield return null;
            }
        }
		
		// Unloads all the associated files fora  given bank.
        static void unload_banks( string bank_name )
        {
            if ( !AppManager.AppRunModeIsGameProject() )
                return;

            RuntimeManager.UnloadBank( bank_name + ASSETS_EXT );
            RuntimeManager.UnloadBank( bank_name + STREAM_EXT );
            RuntimeManager.UnloadBank( bank_name );

            RuntimeManager.StudioSystem.flushCommands();
        }

        // Only unloads associated sample data for a bank
        static void unload_samples( string bank_name )
        {
            if ( !AppManager.AppRunModeIsGameProject() )
                return;

            Bank b;
            RuntimeManager.StudioSystem.getBank( bank_name, out b );
            b.unloadSampleData();

            RuntimeManager.StudioSystem.flushCommands();
        }

        /// <summary>
        /// Returns early when the FMOD runtime is not initialized. The race-day banks and the
        /// current spotter bank are included only while a race-day set is recorded.
        /// </summary>
        void unload_all( AssetType t )
        {
            if ( !RuntimeManager.IsInitialized )
                return;

            if ( !AppManager.AppRunModeIsGameProject() )
                return;

            var func = ( t == AssetType.BANKS ? (Action<string>)unload_banks : (Action<string>)unload_samples );

            MainBanks.ForEach( func );

            if ( m_loaded_raceday_banks != null )
            {
                Array.ForEach( m_loaded_raceday_banks, func );
                func( m_spotter_player.GetBankForCurrentSpotter() );
            }
        }

        /// <summary>
        /// The strings bank is loaded directly, outside the three-file scheme and regardless of run
        /// mode. flushSampleLoading blocks until pending sample loads finish, so sounds are ready
        /// when Awake ends.
        /// </summary>
        void load_main_banks()
        {
            Instance.MainBanks.ForEach( load_banks );

			// We manually force strings bank to be loaded
			RuntimeManager.LoadBank( "Master Bank.strings", true );
			
			// Forcing sample load
			RuntimeManager.StudioSystem.flushSampleLoading();
	    }


        /// <summary>
        /// Normalizes the default flag. A default bank is never DLC. With one bank, or with no
        /// default ticked, bank 0 becomes the non-DLC default. With two defaults that match on all
        /// four fields, the one at the stored index stays. With two that differ, the old default is
        /// cleared and the other becomes the default: for example, stored index 0 and bank 2 ticked
        /// gives index 2. With more than two, every default except the stored index is cleared.
        /// </summary>
        void validate_spotter_banks ()
        {
            if ( SpotterBanks.Count == 0 )
                return;

            // Two entries count as duplicates when IsDefault, FriendlyName, Bank and id all match.
            Func< SpotterBankInfo, SpotterBankInfo, bool > comparator   = ( a, b ) => { return  a.IsDefault == b.IsDefault && 
                                                                                                a.FriendlyName == b.FriendlyName && 
                                                                                                a.Bank == b.Bank && 
                                                                                                a.id == b.id; };

            SpotterBanks.ForEach
            ( 
                x =>
                {
                    if ( x.IsDLC && x.IsDefault )
                        x.IsDLC = false;
                }
            );

            // True when the list has a single entry or no entry is marked default.
            bool there_can_only_be_one = ( SpotterBanks.Count == 1 || SpotterBanks.TrueForAll( x => { return !x.IsDefault; } ) );
            if ( there_can_only_be_one )
            {
                // This should happen 99.99999 percent of the time
                SpotterBanks[ 0 ].IsDefault = true;
                SpotterBanks[ 0 ].IsDLC = false;

                m_spotter_bank_default_index = 0;
                return;
            }

            /*
             * If we get here there are more than 1 default set. We preserve the original one marked
             * as default and choose which of the new defaults to keep. If the defaults are duplicates
             * we keep the first one
            */ 

            var new_defaults    = SpotterBanks.FindAll( x => { return x.IsDefault; } );
            if ( new_defaults.Count == 2 )
            {
                if ( comparator( new_defaults[ 0 ], new_defaults[ 1 ] ) )
                {
                    // Duplicate default, we must remove one
                    new_defaults.ForEach
                    (
                        x =>
                        {
                            if ( SpotterBanks.IndexOf( x ) != m_spotter_bank_default_index )
                                x.IsDefault = false;
                        }
                    );
                }
                else
                {
                    // New default. Original ousted
                    SpotterBanks[m_spotter_bank_default_index].IsDefault = false;

                    // After the old default is cleared, only the newly ticked bank still has
                    // IsDefault, so its index becomes the stored default.
                    m_spotter_bank_default_index = SpotterBanks.FindIndex( x => { return x.IsDefault; } );
                }
            }
            else if ( new_defaults.Count > 2 )
            {
                // This can only happen if we have duplicates of the new default 
                new_defaults.ForEach
                (
                    x =>
                    {
                        if ( SpotterBanks.IndexOf( x ) != m_spotter_bank_default_index )
                            x.IsDefault = false;
                    }
                );
            }
        }

        /// <summary>
        /// Maps each wrapper to its FMOD event path.
        /// </summary>
        static string[] to_string_array( FMOD_EventWrapper[] a )
        {
            return Array.ConvertAll( a, x => { return x.FMOD_Event; } );
        }


        /// <summary>
        /// Suffixes that load_banks and unload_banks append to a bank name to reach its companion
        /// files.
        /// </summary>
        const string ASSETS_EXT                 = ".assets";
        const string STREAM_EXT                 = ".streams";


        //
        // Private instance methods, class
        static DORNEMEXAudioEvent[]                  m_ui_loop_events = null;

        /// <summary>
        /// Prefix that PlayUISound puts before each UISound name.
        /// </summary>
        const string																						    UI_EVENT_PATH = "event:/UI/";

        /// <summary>
        /// A handle whose object identity is the key in RampRunner's table. Starting the same Ramp
        /// again replaces its earlier run.
        /// </summary>
        public class Ramp
        {
            public Ramp( string name )
            {
                m_name = name;
            }

            /// <summary>
            /// func receives progress from 0 to 1. The first call happens on the next UpdateRamps,
            /// not here.
            /// </summary>
            public void Start( float duration, Action<float> func )
            {
                RampRunner.Start( this, m_name, duration, func );
            }

            public void Pause( bool pause )
            {
                RampRunner.Pause( this, pause );
            }

            public void Stop()
            {
                RampRunner.Stop( this );
            }

            private string m_name;
        }
            
        static class RampRunner
        {
            /// <summary>
            /// Worked example: duration 2 at 60 fps gives steps of about 0.0083. func gets the
            /// current t, then t advances, so it sees 0 first and t reaches 1 after about 120
            /// frames. The next update calls func(1) and queues the ramp as finished. The ramp is
            /// removed at the following UpdateRamps or Start.
            /// </summary>
            public static void Start( Ramp ramp, string name, float duration, Action<float> func )
            {
                // Clearing finished ramps first means a ramp that has just finished and is
                // restarted here is not removed afterwards as finished.
                stop_and_clear_finished_ramps();

                // Approximately treats near-zero durations as zero, which avoids dividing by them.
                bool duration_is_zero = Mathf.Approximately( 0f, duration );

                float one_over_dur = 0f;
                if ( !duration_is_zero )
                {
                    one_over_dur = ( 1f / duration );
                }

		        // t starts at 0.0 and will lerp to 1.0
		        // Expected values are between [0,1]
		        float t = 0;
		
		        // These lambdas are less verbose and easier to follow
		        Action update_func = () =>
		        {
			        if ( duration_is_zero || t >= 1.0f )
                    {
				        func( 1f );
                        m_finished_ramps.Add( ramp );
			        }
                    else
			        {
				        func( t );

                        // Clamp01 stops t from overshooting, so the last value passed on is
                        // exactly 1.
                        t = Mathf.Clamp01( t + ( Time.deltaTime * one_over_dur ) );
			        }
		        };
		
                var data	    = new RampData();
                data.paused     = false;
                data.updateFunc = update_func;

                // Stopping first replaces any running entry for this ramp, so the Add does not
                // meet an existing key.
                Stop( ramp );
                m_running_ramps.Add( ramp, data );

            }
			
		    // Called just once to pause ramp.
            public static void Pause( Ramp ramp, bool pause )
            {
			    if ( !m_running_ramps.ContainsKey( ramp ) )
				    return;
				
			    m_running_ramps[ ramp ].paused = pause;
            }

            public static void Stop( Ramp ramp )
            {
			    if ( !m_running_ramps.ContainsKey( ramp ) )
				    return;

                m_running_ramps.Remove( ramp );
            }


            static readonly LiteDictionary<Ramp, RampData> m_running_ramps	            = new LiteDictionary<Ramp, RampData>();
            static readonly List<Ramp>                      m_finished_ramps            = new List<Ramp>();


            /// <summary>
            /// Finished ramps are only queued during the loop and removed on the next pass, so the
            /// key collection stays unchanged while it is enumerated.
            /// </summary>
            public static void UpdateRamps()
            {
			    stop_and_clear_finished_ramps();

			    if ( m_running_ramps.Count == 0 )
				    return;

			    // Run the lambda of all valid ramps
			    foreach ( var match in m_running_ramps.Keys )
			    {
				    var rd = m_running_ramps[ match ];
				    if ( !rd.paused )
				    {
					    rd.updateFunc();
				    }
			    }
		    }

            static void stop_and_clear_finished_ramps()
            {
                if ( m_finished_ramps.Count > 0 )
		        {
			        m_finished_ramps.ForEach( Stop );
                    m_finished_ramps.Clear();
                }
            }
            
            /// <summary>
            /// The per-ramp run state. updateFunc closes over that run's t and duration.
            /// </summary>
            class RampData
            {
                public bool     paused;
                public Action   updateFunc;
            }
        }
    }
}
