/*
 * Static tables of race option entries: AI difficulty, race length, tyre wear, flag rules and
 * stage settings. Each entry pairs an enum value with display text, and AI entries also carry an
 * integer value. The lists are wrapped in ReadOnlyCollection, so writes through the returned IList
 * throw. The lookups scan linearly. A missing race length, wear, flag or stage value falls back to
 * the table's first entry, while a missing AI factor yields null. Race length enum values are
 * percentages, and RaceLengthInfo scales an event's lap counts by them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DORNEMEX.GameState;

namespace DORNEMEX
{
	// Just a place to store static information about settings for races. We
	// could do this in various other places (as did with AIDifficultyLevel for
	// example). Doesn't really matter.
	public static class TrackSettingsConfig 
	{
		static readonly IList<AIFactorInfo> 		m_ai_factors = new ReadOnlyCollection<AIFactorInfo>(new[] {
			new AIFactorInfo( 	AIFactorType.EASY, 	"Easy", 	85  ), 
			new AIFactorInfo( 	AIFactorType.NORMAL, 	"Normal", 90  ), 
			new AIFactorInfo( 	AIFactorType.HARD, 		"Hard", 	95  ), 
			new AIFactorInfo( 	AIFactorType.EXPERT, 	"Expert", 	100 ), 
			new AIFactorInfo( 	AIFactorType.LEGEND, 	"Legend", 	105 ),   

			new AIFactorInfo( 	AIFactorType.CUSTOM, 	"Custom", 	150 )});

		/// <summary>
		/// Preset levels are returned unchanged. CUSTOM, and INVALID because it sorts after CUSTOM,
		/// are mapped by keeping the last table entry whose value is at or below the custom value,
		/// starting from NORMAL. For example, 97 passes 85, 90 and 95 and gives HARD; 80 passes
		/// none and stays NORMAL; 150 or more matches the CUSTOM entry itself.
		/// </summary>
		public static AIFactorType GetTrophyDifficultyLevel( AIFactorType ai_fac, int custom_ai_val )
		{
			if( ai_fac < AIFactorType.CUSTOM )
			{
				return ai_fac;
			}
			else
			{
				var res = AIFactorType.NORMAL;
				for( int i = 0;
						i < m_ai_factors.Count;
						i++ )
				{
					if( custom_ai_val >= m_ai_factors[i].value )
					{
						res = m_ai_factors[i].t; 
					}	
				}
				return res;
			}
		}

		static readonly IList<RaceLengthInfo> 		m_race_lengths
		                                        = new ReadOnlyCollection<RaceLengthInfo>(new[] {
            new RaceLengthInfo( RaceLengthType.LENGTH_0 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_1 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_2 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_3 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_4 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_5 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_6 ),
			new RaceLengthInfo( RaceLengthType.LENGTH_FULL )});
		static readonly IList<WearFactorInfo> 		m_wear_factors = new ReadOnlyCollection<WearFactorInfo>(new[] {
			new WearFactorInfo( WearFactorType.WEAR_1X,  "Normal"       ),
			new WearFactorInfo( WearFactorType.WEAR_2X,  "2x Normal"    ),
			new WearFactorInfo( WearFactorType.WEAR_3X,  "3x Normal"    ),
			new WearFactorInfo( WearFactorType.WEAR_4X,  "4x Normal"    )});

		/// <summary>
		/// BLACK_FLAGS and ALL_FLAGS_MANUAL have no entry here, so GetFlagSettingsInfo returns the
		/// NO_FLAGS entry for them.
		/// </summary>
		static readonly IList<FlagSettingsInfo> 	m_flag_settings	= new ReadOnlyCollection<FlagSettingsInfo>(new [] {
			new FlagSettingsInfo(   FlagSettingsType.NO_FLAGS,    "No Flags"                  ),
			new FlagSettingsInfo(   FlagSettingsType.ALL_FLAGS,   "All (Relaxed Yellow)"   ),
			new FlagSettingsInfo( FlagSettingsType.ALL_FLAGS_STRICT_YELLOWS, "All (Strict Yellow)" ) });

		static readonly IList<EnableStagesInfo>		m_enable_stages = new ReadOnlyCollection<EnableStagesInfo>(new [] {
			new EnableStagesInfo( EnableStagesType.DISABLED, "Single Race Stage" ),
			new EnableStagesInfo( EnableStagesType.ENABLED,  "Multiple Race Stages" )});


		public static IList<AIFactorInfo>		GetAvailableAIFactors()								{ return m_ai_factors; }
		public static IList<RaceLengthInfo> 	GetAvailableRaceLengths()							{ return m_race_lengths; }
		public static IList<WearFactorInfo> 	GetAvailableWearFactors()							{ return m_wear_factors; }
		public static IList<FlagSettingsInfo> 	GetAvailableFlagSettings()							{ return m_flag_settings; }
		public static IList<EnableStagesInfo>	GetAvailableEnableStages()							{ return m_enable_stages; }

		public static AIFactorInfo				GetAIFactorInfo( AIFactorType ai ) 					{ return find_EIS_x(m_ai_factors, ai); }
		public static RaceLengthInfo			GetRaceLengthInfo( RaceLengthType t ) 				{ return find_x(m_race_lengths, t); }
		public static WearFactorInfo			GetWearFactorInfo( WearFactorType w ) 				{ return find_x(m_wear_factors, w); }
		public static FlagSettingsInfo 			GetFlagSettingsInfo( FlagSettingsType flag ) 		{ return find_x(m_flag_settings, flag); }
		public static EnableStagesInfo			GetEnableStagesInfo( EnableStagesType t )			{ return find_x(m_enable_stages, t); }

		public static RaceLengthType GetMinimumRaceLengthThatAllowsFlags()
		{
			return RaceLengthType.LENGTH_4;
		}

		/// <summary>
		/// The enum values are the percentages themselves, so LENGTH_4 gives 25.
		/// </summary>
		public static int GetRaceLengthPercentage( RaceLengthType t )
		{
			return (int)t;
		}

		public class EnumStringPair<EnumT>
		{
			public readonly EnumT 	t;
			public readonly string displayText;

			public EnumStringPair( EnumT t, string displayText )
			{
				this.t = t;
				this.displayText = displayText;
			}

			public string GetId()
			{
				return t.ToString();
			}
		}

		public class EnumStringIntSet<EnumT>
		{
			public readonly EnumT 	t;
			public readonly string displayText;
			public readonly int 	value;
			public EnumStringIntSet( EnumT t, string displayText, int value )
			{
				this.t = t;
				this.displayText = displayText;
				this.value = value;
			}
			public string GetId()
			{
				return t.ToString();
			}
		}

		/// <summary>
		/// Returns the first entry whose enum equals e, or the list's first entry when none does.
		/// </summary>
		static T find_x<T, EnumT>( IList<T> l, EnumT e ) where T: EnumStringPair<EnumT>
		where EnumT: System.IComparable
		{
			for( int i = 0;
					i < l.Count;
					i++ )
			{
				if( l[i].t.Equals( e ) )
				{
					return l[ i ];
				}
			}

			// Default value
			return l[0];
		}

		/// <summary>
		/// Unlike find_x, a missing enum gives default(T), which is null for these classes.
		/// </summary>
		static T find_EIS_x<T, EnumT>( IList<T> l, EnumT e ) where T: EnumStringIntSet<EnumT>
		where EnumT: System.IComparable
		{
			for( int i = 0;
					i < l.Count;
					i++ )
			{
				
				if( l[i].t.Equals( e ) )
				{
					return l[ i ];
				}
			}

			return default(T);
		}

		public enum RaceLengthType
		{
			LENGTH_0 	= 5,
			LENGTH_1 	= 10,
			LENGTH_2	= 15,
			LENGTH_3	= 20,
			LENGTH_4 	= 25,
			LENGTH_5	= 50,
			LENGTH_6	= 75,
			LENGTH_FULL	= 100,
		}

		// Lap counts for a type of race length in our units (which in this case we just call lap).
		public class RaceLengthInfo : EnumStringPair<RaceLengthType>
		{
			/// <summary>
			/// The display text is the percentage, such as "25%".
			/// </summary>
			public RaceLengthInfo( RaceLengthType t ) 
				: base( t, $"{(int)t:0}%" )
			{
			}

			public LapCounts GetLapCountForEvent( EventId e ) 
			{
				var event_info = EventListUtil.GetEventInfo( e );
				return get_lap_count_for_event( t, event_info );
			}

			public LapCounts GetLapCountForEvent( IEventInfo event_info ) 
			{
				return get_lap_count_for_event( t, event_info );
			}

			// Scales the full lap count by the given percentage, never going
			// below the minimum number of laps.
			static int calc_laps( int total_cnt, float pct, int min_laps )
			{
				return global::DORNEMEXMath.iMax( 
					(int)UnityEngine.Mathf.Round( total_cnt * pct ),
					min_laps );
			}

			/// <summary>
			/// The minimum is 3 laps at 20% and above, and 2 below that. Each count is the full
			/// count times the percentage, rounded with Mathf.Round, which rounds halves to even.
			/// For example, a 30-lap heat at 25% gives 7.5, rounded to 8, and at 5% gives 1.5,
			/// rounded to 2, which also meets the minimum of 2.
			/// </summary>
			static LapCounts get_lap_count_for_event( RaceLengthType t, IEventInfo event_info )
			{
				int min_laps = (t >= RaceLengthType.LENGTH_3) ? 3 : 2;                
                float percent = GetRaceLengthPercentage(t) / 100.0f;

				return new LapCounts()
				{
					heat 	    = calc_laps( event_info.eventLaps.heat, percent, min_laps ),
					bMain 	    = calc_laps( event_info.eventLaps.bMain, percent, min_laps ),
					mainEvent	= calc_laps( event_info.eventLaps.mainEvent, percent, min_laps ),
				};
			}
		}

		//--------

		public enum AIFactorType
		{
			EASY = 0,
			NORMAL,
			HARD,
			EXPERT,
			LEGEND,
			CUSTOM,
			INVALID,
			/// <summary>
			/// Aliases LEGEND, the highest preset that GetTrophyDifficultyLevel can return for a
			/// preset input.
			/// </summary>
			MAX_TROPHY_CATEGORY = LEGEND
		}

		public class AIFactorInfo : EnumStringIntSet<AIFactorType>
		{
			public AIFactorInfo( AIFactorType t, string displayText, int value ) 
				: base( t, displayText, value )
			{
			}
		}

		//--------

		public enum WearFactorType
		{
			/// <summary>
			/// The order matches the wear factor table, from 1x to 4x.
			/// </summary>
			WEAR_1X = 0,
			WEAR_2X,
			WEAR_3X,
			WEAR_4X
		}

		//--------
		public class WearFactorInfo : EnumStringPair<WearFactorType>
		{
			public WearFactorInfo( WearFactorType t, string displayText ) 
				: base( t, displayText )
			{
			}
		}

		//--------
		public class FlagSettingsInfo : EnumStringPair<FlagSettingsType>
		{
			public FlagSettingsInfo( FlagSettingsType t, string displayText ) 
				: base( t, displayText )
			{
			}
		}

		//-------
		public class EnableStagesInfo : EnumStringPair<EnableStagesType>
		{
			public EnableStagesInfo( EnableStagesType t, string displayText )
				: base( t, displayText )
			{
			}
		}

		//--------
		public enum DamageSettings
		{
			NO_DAMAGE = 0,
			LIGHT_DAMAGE,
			FULL_DAMAGE,

		}

		public enum FlagSettingsType
		{
			NO_FLAGS = 0,
			BLACK_FLAGS = 1,
			ALL_FLAGS,
			ALL_FLAGS_STRICT_YELLOWS,
			ALL_FLAGS_MANUAL,
		}

        public enum EnableStagesType
        {
        	DISABLED = 0,
        	ENABLED  = 1
        }
	}
}
