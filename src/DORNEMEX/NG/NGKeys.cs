using System;
using DORNEMEX.Types;
using DORNEMEX.Debug;
using PhysType;

namespace DORNEMEX.NG
{
    //
	// Session info key names
	//
    public static class NGKeys
	{
		// From server:
		public const string hackLobbyIdleTime = "hack.lobby_idle_time"; // For developer diagnostics only, testers can reset lobby timer
		public const string masterUser = "s.master_user_id";
		public const string masterName = "s.master_name";
		public const string masterIsVerified = "s.master_is_verified";
		public const string sessionState = "s.state";
		public const string friendlyState = "s.friendly_state";
		public const string roundId = "s.round_id";
		public const string stateTimeout = "s.state_timeout";
		public const string platformSessionId = "s.platform_session_id";
		public const string platformCorrelationId = "s.platform_correlation_id";
		public const string drivingBackwardsRule = "s.driving_backwards_rule";

		public const string tournamentClass = "s.trnclass"; // Tournament class: A/B/C, not to be confused with Championship class, a concept from apocolypse
		public const string purpose = "s.purpose"; // Advertisement that the lobby client can use to locate particular game instances
		public const string liveDataInterval = "s.livedata_interval"; // The update interval (seconds) for live race tracker data feed
		public const string isProMode = "s.is_pro_mode"; // Indicates whether a lobby/game instance is Pro Mode or not

		// Race Length Configuration
		public const string raceLength = "race_length"; // Sticky, not a constant
		public const string numLaps = "num_laps";

		// Wear Factor Configuration
		public const string wearFactor = "wear_factor";

		// Flags Rule Configuration
		public const string flagSetting = "flags";

		// New for event-based sessions:
		public const string eventId = "event_id";
		public const string eventSetResourceId = "event_set_id";
		public const string sessionType = "session_type";

		// Configurable
		public const string randomizeUserList = "c.randomize_user_list"; // Sticky, not a constant
		public const string sessionIsPrivate = "c.is_private";
		public const string forceSimPhysics = "c.force_sim_physics";
		public const string allowCustomSetups = "c.allow_custom_setups";
		public const string league = "league";
		public const string stageConfiguration = "stage_cfg";
		public const string enableChat = "enable_chat";
		public const string enableAI = "enable_ai";

		public const string gameYear = "game_year";
		public const string friendlyTrackName = "friendly_track_name";
		public const string damageMode = "damage";

		// Per-user data. "s." is the only one provided by the server.
		public const string userName = "s.name";
		public const string userSortVal = "s.sort_val";
		public const string userIsVerified = "s.is_verified";
		public const string platformUserId = "s.platform_user_id";
		public const string badgePrefix = "s.badge_";

		// Note: on the client side, user state in our session info reflects whether or not the client's UI is idle.
		// It has nothing to do with APIs like WWWRequestStatusMessage.  On the other hand, server-side user state is
		// optimized for what makes server programmers happy.
		public const string userState = "c.state";
		public const string userDriver = "user_driver";
		public const string appearanceId = "appearance_id";
		public const string customPaintjob = "custom_paintjob";
		public const string jingle = "jingle";
		public const string rollingPoints = "rolling_points";

		// Kiosk mode hack
		public const string kioskAffirmRound = "kiosk_affirm_round";

		// To make the race opinion work:
		public const string Opinion_numLaps = "c.num_laps";
		public const string Opinion_ghostcarTime = "c.ghostcar_time";

		// Validation:
		private static bool validate_int(string s, System.Type t)
		{
			// Accepts any Int32 with an optional sign and surrounding whitespace; out-of-range
			// text such as "3000000000" fails.
			int i;
			return Int32.TryParse(s, out i);
		}

		private static bool validate_float(string s, System.Type t)
		{
			float f;
			// Uses the same style and culture as the sortVal parse in
			// UserSessionInfo2NetGameUserInfo, so a value that validates also converts.
			return Single.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f);
		}

		private static bool validate_enum(string s, System.Type t)
		{
			// Only exact, case-sensitive member names pass. Numeric strings fail here even though
			// StringToEnum would accept them.
			var values = Enum.GetNames(t);
			if (values == null) {
				return false;
			}

			return Array.Find(values, x => x == s) != null;
		}

		private static bool validate_string(string s, System.Type t)
		{
			return true;
		}

		private static bool validate_bool(string s, System.Type t)
		{
			// Case-sensitive, and exactly the two strings StringToBool maps.
			return s == "true" || s == "false";
		}

		private static bool validate_stage_cfg(string s, System.Type t)
		{
			StageConfiguration cfg = Newtonsoft.Json.JsonConvert.DeserializeObject<StageConfiguration>(s);
			// stage_cnt must be in 0..9 inclusive.
			return (cfg.stage_cnt >= 0 && cfg.stage_cnt <= 9);
		}

		private static bool validate_session_state(string s, System.Type t)
		{
			var ss = NGUtil.StringToSessionState(s);
			return ss != NetGameSessionState.INVALID;
		}

		private static bool validate_event_id(string s, System.Type t)
		{
			// The id must resolve to an event in some league known to the local LeagueManager, so
			// an event the client lacks fails validation.
			var id = EventId.FabricateEventId(s);
			var result = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetEventInfoFromAnyLeagueByEventId(id);

			return  result != null;
		}

		private static bool validate_league_id(string s, System.Type t)
		{
			var id = LeagueId.FabricateLeagueId(s);
			var result = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(id);

			return result != null;
		}

		private static bool validate_event_set_id(string s, System.Type t)
		{
			return InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.DoesMultiplayerEventSetExistInAnyLeague(s);
		}

		private static bool validate_appearance_id(string s, System.Type t)
		{
			return true;
		}

		private static bool validate_persona_id(string s, System.Type t)
		{
			var id = PersonaId.FabricatePersonaId(s);

			// Custom persona ids skip the league lookup. All others must exist in some league.
			if (PersonaId.IsCustomPersonaId(id)) {
				return true;
			}

			var result = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetPersonaFromAnyLeagueByPersonaId(id);
			return result != null;
		}

		/// <summary>
		/// Pairs a check with the type handed to it and with whether an empty value is allowed. The
		/// type is passed so every check shares one signature; most checks ignore it.
		/// </summary>
		public class Validator
		{
			public delegate bool validate_fn(string s, System.Type t);

			private System.Type m_t;
			private validate_fn m_validate;
			private bool m_optional;

			public Validator(System.Type t, validate_fn v, bool optional)
			{
				m_t = t;
				m_validate = v;
				m_optional = optional;
			}

			public bool Validate(string s)
			{
				return m_validate(s, m_t);
			}

			public bool IsOptional()
			{
				return m_optional;
			}
		}

		public static bool ValidateItem(string key, string entry)
		{
			// Badge keys end in a per-call subgroup (see GetUserSessionInfoKeys), so they cannot
			// have an entry in m_validators and are matched by prefix.
			if (key.StartsWith(badgePrefix.ToString())) {
				return true; // badge items are user-defined, and don't need validation as far as we're concerned.
			}

			if (m_validators.ContainsKey(key)) {
				// Null or empty passes only for optional keys. For required keys it fails even
				// with validate_string, which accepts everything else.
				if (!NGUtil.StringIsValid(entry) && m_validators[key].IsOptional()) {
					return true;
				}

				return NGUtil.StringIsValid(entry) && m_validators[key].Validate(entry);
			}

			// Unknown keys fail instead of passing, so adding a key to a key list without a
			// validator makes every record with it invalid.
			Log.LogWarningFormat("NetBridge: no validator for key {0}", key);
			return false;
		}

		// String keys and value types.  Each entry here should have an entry in both
		// both NGKeys (above) and NGKeys.m_validators, if it is a meaningful piece of
		// information to pass via net_session_info.
		//
		// Make sure the set of keys converges with the keys that are listed below in
		// GetSessionInfoKeys.
		private static System.Collections.Generic.Dictionary<string, Validator> m_validators
			= new System.Collections.Generic.Dictionary<string, Validator> {
			{ masterUser, new Validator(typeof(string), validate_string, false) },
			{ masterName, new Validator(typeof(string), validate_string, false) },
			{ masterIsVerified, new Validator(typeof(bool), validate_bool, true) },
			{ sessionState, new Validator(typeof(string), validate_string, false) }, // Intentionally left as string, as we use negative numbers
			{ friendlyState, new Validator(typeof(string), validate_string, false) },
			{ roundId, new Validator(typeof(string), validate_string, false) },
			{ platformSessionId, new Validator(typeof(string), validate_string, true) },
			{ platformCorrelationId, new Validator(typeof(string), validate_string, true) },
			{ stateTimeout, new Validator(typeof(int), validate_int, false) },
			{ randomizeUserList, new Validator(typeof(bool), validate_bool, false) },
			{ sessionIsPrivate, new Validator(typeof(bool), validate_bool, false) },
			{ sessionType, new Validator(typeof(NetGameSessionType), validate_enum, false) },
			{ league, new Validator(typeof(LeagueId), validate_league_id, false) },
			{ stageConfiguration, new Validator(typeof(StageConfiguration), validate_stage_cfg, false) },
			{ forceSimPhysics, new Validator(typeof(bool), validate_bool, false) },
			{ allowCustomSetups, new Validator(typeof(bool), validate_bool, false) },
			{ enableAI, new Validator(typeof(bool), validate_bool, false) },
			{ enableChat, new Validator(typeof(bool), validate_bool, false) },
			{ tournamentClass, new Validator(typeof(string), validate_string, true) },
			{ gameYear, new Validator(typeof(GameYearManager.GameYear), validate_enum, false) },
			{ friendlyTrackName, new Validator(typeof(string), validate_string, false) },
			{ purpose, new Validator(typeof(string), validate_string, true) },
			{ liveDataInterval, new Validator(typeof(int), validate_int, true) },
			{ NGKeys.isProMode, new Validator(typeof(bool), validate_bool, true) },

			{ damageMode, new Validator(typeof(TrackSettingsConfig.DamageSettings), validate_enum, false) },

			{raceLength, new Validator(typeof(TrackSettingsConfig.RaceLengthType), validate_enum, false)},
			{numLaps, new Validator(typeof(int), validate_int, false)},
			{wearFactor, new Validator(typeof(TrackSettingsConfig.WearFactorType), validate_enum, false)},
			{flagSetting, new Validator(typeof(TrackSettingsConfig.FlagSettingsType), validate_enum, false)},

			{ eventId, new Validator(typeof(EventId), validate_event_id, false) },
			{ eventSetResourceId, new Validator(typeof(string), validate_event_set_id, false) },

			{ userName, new Validator(typeof(string), validate_string, false) },
			{ userSortVal, new Validator(typeof(float), validate_float, false) },
			{ userIsVerified, new Validator(typeof(bool), validate_bool, true) },
			{ platformUserId, new Validator(typeof(string), validate_string, true) },
			{ userDriver, new Validator(typeof(PersonaId), validate_persona_id, false) },
			{ appearanceId, new Validator(typeof(CarAppearanceId), validate_appearance_id, false) },
			{ NGKeys.drivingBackwardsRule, new Validator(typeof(string), validate_string, true) },
			{ jingle, new Validator(typeof(string), validate_string, true) },
			{ rollingPoints, new Validator(typeof(int), validate_int, false) },
		};

		/// <summary>
		/// Fields are matched to keys by position, so the field array read against this list must
		/// follow the same order. Every key here needs an entry in m_validators, or ValidateItem
		/// fails the whole record.
		/// </summary>
		public static string[] GetGameSessionBrowseKeys()
		{
			return new [] {
					masterUser,
					masterName,
					masterIsVerified,
					sessionState,
					friendlyState,
					roundId,
					stateTimeout,
					raceLength,
					numLaps,
					wearFactor,
					flagSetting,
					eventId,
					eventSetResourceId,
					sessionType,
					platformSessionId,
					platformCorrelationId,
					drivingBackwardsRule,
					sessionIsPrivate,
					forceSimPhysics,
					allowCustomSetups,
					damageMode,
					league,
					stageConfiguration,
					enableChat,
					enableAI,

					tournamentClass,
					friendlyTrackName,
					gameYear,
					purpose,
					liveDataInterval,
					isProMode,
			};
		}

		/// <summary>
		/// The last key depends on the subgroup, e.g. "abc" gives "s.badge_abc"; a null subgroup
		/// gives just "s.badge_".
		/// </summary>
		public static string[] GetUserSessionInfoKeys(string trn_user_subgroup)
		{
			return new [] {
					userName,
					platformUserId,
					userSortVal,
					userIsVerified,
					userDriver,
					appearanceId,
					jingle,
					rollingPoints,
					badgePrefix + trn_user_subgroup
			};
		}
	}
}
