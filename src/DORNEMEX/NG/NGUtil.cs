using System;
using System.Globalization;
using Object = System.Object;
using WebAPI;
using WebAPI.Responses;
using DORNEMEX.Debug;
using DORNEMEX.GameState;
using DORNEMEX.Input;
using Newtonsoft.Json;
using PhysType;

namespace DORNEMEX.NG
{
	//
	// NGUtil
	//
	// Various utilities that are broadly useful across the server-browser bridge
	//
	public static class NGUtil
	{
		/// <summary>
		/// Only null and "" are rejected; a whitespace-only string such as " " still counts as
		/// valid.
		/// </summary>
		public static bool StringIsValid(string s)
		{
			return s != null && s != ""; // string.Empty is not explicitly allowed in constant-expr, or else I'd use that.
		}

		/// <summary>
		/// Null, empty or unknown input gives default(T), the enum's zero member, so a bad value
		/// looks the same as a real zero member. This overload of Enum.TryParse is case-sensitive
		/// and also accepts numeric strings such as "3".
		/// </summary>
		public static T StringToEnum<T>(string s) where T: struct
		{
			T rv;
			if (Enum.TryParse<T>(s, out rv)) {
				return rv;
			}
			return default(T);
		}

		public static string BoolToString(bool b)
		{
			return b ? "true" : "false";
		}

		/// <summary>
		/// Only the exact lowercase "true" gives true; "True", "1", null and "" all give false.
		/// These are the same two strings validate_bool accepts.
		/// </summary>
		public static bool StringToBool(string s)
		{
			if (s == "true") {
				return true;
			}
			else if (s == "false") {
				return false;
			}

			return false;
		}

		/// <summary>
		/// States without a case here return null, so callers must handle a null string.
		/// </summary>
		public static string UserStateToString(NetGameUserState s)
		{
			switch (s) {
			case NetGameUserState.LOBBY: return "lobby";
			case NetGameUserState.LOADED_AND_SYNCED: return "loaded_and_synced";
			case NetGameUserState.FINISHED: return "finished";

			default:
				return null;
			}
		}

		/// <summary>
		/// Null and any unlisted string map to INVALID, never to a real state.
		/// </summary>
		public static NetGameSessionState StringToSessionState(string s)
		{
			switch (s) {
			case "lobby": return NetGameSessionState.LOBBY;
			case "load_and_sync": return NetGameSessionState.LOAD_AND_SYNC;
			case "racing": return NetGameSessionState.RACING;
			case "postrace": return NetGameSessionState.POSTRACE;

			default:
				return NetGameSessionState.INVALID;
			}
		}

		private static bool should_report_empty_strings_as_invalid()
		{
			return false;
		}

		//
		// FieldsAreValid
		//
		// Returns true if and only if each field passes validator in NGKeys.m_validators.  Performs
		// logging in the case that any of the fields fail.
		//
		// Requires fields and keys to describe the same number of array elements.  It is suggested that
		// this function only be called when this condition is known to hold, as the logging that takes
		// place here when it doesn't hold is not very exciting.
		//
		public static bool FieldsAreValid(string[] fields, string[] keys)
		{
			// r stays false once any field fails, but the loop keeps going so every failing field
			// gets logged, not just the first.
			bool r = true;

			// Returning on a length mismatch keeps fields[i] below from running past the end of
			// either array.
			if (fields.Length != keys.Length) {
				Log.LogReportFormat("NetBridge: Fields are invalid (requested {0} keys, got {1} fields)", keys.Length, fields.Length);
				return false;
			}

			for (int i = 0; i < keys.Length; ++i) {
				if (!NGKeys.ValidateItem(keys[i], fields[i])) {
					if (fields[i] == null) {
						Log.LogReportFormat("NetBridge: Field is invalid (key {0}, field is null)", keys[i]);
					}
					else if (should_report_empty_strings_as_invalid() || fields[i] != "") {
						Log.LogReportFormat("NetBridge: Field is invalid (key {0}, field {1})", keys[i], fields[i]);
					}

					// Empty fields still make the result false even though their log line is
					// skipped above.
					r = false;
				}
			}

			return r;
		}

		public static bool GameSessionInfoIsValid(GameSessionInfo gs, string[] keys)
		{
			return FieldsAreValid(gs.fields, keys);
		}

		public static bool UserSessionInfoIsValid(UserSessionInfo us, string[] keys)
		{
			return FieldsAreValid(us.fields, keys);
		}

		/// <summary>
		/// Null, empty or unparseable input gives 0 instead of an error.
		/// </summary>
		private static void parse_int32(out int i, string s)
		{
			if (!Int32.TryParse(s, out i)) {
				i = 0;
			}
		}

		/// <summary>
		/// Non-negative values count down in COUNTING state. Negative values are cast straight to
		/// the enum, so "-2" gives time -2 and state (NetGameTimeoutState)-2. Unparseable input
		/// leaves INVALID with time 0.
		/// </summary>
		private static void parse_timeout(out int time, out NetGameTimeoutState state, string val)
		{
			state = NetGameTimeoutState.INVALID;
			time = 0;

			if (Int32.TryParse(val, out time)) {
				if (time >= 0) {
					state = NetGameTimeoutState.COUNTING;
				}
				else {
					state = (NetGameTimeoutState)time; // The time values are equal to their enum, with the real time being >= 0
				}
			}
		}

		/// <summary>
		/// Null or empty values give null without calling f, so the factory never sees an empty id.
		/// </summary>
		private static IdT safe_fabricate<IdT>(string val, System.Func<string, IdT> f) where IdT: class
		{
			if (!NGUtil.StringIsValid(val)) {
				return null;
			}

			return f(val);
		}

		//
		// GameSessionInfo2NetGameSessionInfo
		//
		// Converts web API's view of a game session's key/value pairs, to in-game NetGameSessionInfo objects
		//
		// Before using this function, make sure to call GameSessionInfoIsValid and check that it returns true
		// It may still be partially true if false, but this function wasn't engineered to handle invalid cases.
		//
		public static NetGameSessionInfo GameSessionInfo2NetGameSessionInfo(GameSessionInfo gs, string[] keys)
		{
			NetGameSessionInfo r = new NetGameSessionInfo();
			// valid is only recorded; conversion below goes ahead even when it is false.
			r.valid = GameSessionInfoIsValid(gs, keys);

			r.id = new NetGameId(gs.id);
			r.curPlayers = gs.srv.users;
			r.maxPlayers = gs.srv.cap;

			// gs.fields must be at least as long as keys, because fields[i] is read for every key
			// whether or not the record is valid.
			for (int i = 0; i < keys.Length; ++i) {
				string k = keys[i];
				string v = gs.fields[i];

				// Keys without a case are ignored. A key listed twice overwrites the earlier
				// value.
				switch (k) {
				case NGKeys.masterUser: {
					r.masterUserId = v;
					break;
				}

				case NGKeys.masterName: {
					r.masterName = v;
					break;
				}

				case NGKeys.masterIsVerified: {
					r.masterIsVerified = StringToBool(v);
					break;
				}

				case NGKeys.sessionState: {
					r.state = StringToSessionState(v);
					break;
				}

				case NGKeys.friendlyState: {
					r.friendlyState = v;
					break;
				}

				case NGKeys.roundId: {
					r.roundId = v;
					break;
				}

				case NGKeys.stateTimeout: {
					parse_timeout(out r.timeoutValue, out r.timeoutState, v);
					break;
				}

				case NGKeys.raceLength: {
					r.raceLength = NGUtil.StringToEnum<TrackSettingsConfig.RaceLengthType>(v);
					break;
				}

				case NGKeys.numLaps: {
					parse_int32(out r.numLaps, v);
					break;
				}

				case NGKeys.wearFactor: {
					r.wearFactor = NGUtil.StringToEnum<TrackSettingsConfig.WearFactorType>(v);
					break;
				}

				case NGKeys.flagSetting: {
					r.flagSetting = NGUtil.StringToEnum<TrackSettingsConfig.FlagSettingsType>(v);
					break;
				}

				case NGKeys.eventId: {
					r.eventId = safe_fabricate<EventId>(v, EventId.FabricateEventId);
					break;
				}

				case NGKeys.eventSetResourceId: {
					r.eventSetResourceId = v;
					break;
				}

				case NGKeys.sessionType: {
					r.sessionType = NGUtil.StringToEnum<NetGameSessionType>(v);
					break;
				}

				case NGKeys.platformSessionId: {
					r.platformSessionId = v;
					break;
				}

				case NGKeys.platformCorrelationId: {
					r.platformCorrelationId = v;
					break;
				}

				case NGKeys.drivingBackwardsRule: {
					r.drivingBackwardsRule = v;
					break;
				}

				case NGKeys.sessionIsPrivate: {
					r.sessionIsPrivate = StringToBool(v);
					break;
				}

				case NGKeys.forceSimPhysics: {
					r.forceSimPhysics = StringToBool(v);
					break;
				}

				case NGKeys.allowCustomSetups: {
					r.allowCustomSetups = StringToBool(v);
					break;
				}

				case NGKeys.league: {
					r.league = safe_fabricate<LeagueId>(v, LeagueId.FabricateLeagueId);
					break;
				}

				case NGKeys.stageConfiguration: {
					// Null or empty gives an empty configuration rather than null. Malformed JSON
					// makes JsonConvert throw.
					if (v != null && v != string.Empty) {
						r.stageCfg = JsonConvert.DeserializeObject<StageConfiguration>(v);
					} else {
						r.stageCfg = StageConfiguration.CreateEmpty();
					}
					break;
				}

				case NGKeys.enableChat: {
					r.enableChat = StringToBool(v);
					break;
				}

				case NGKeys.enableAI: {
					r.enableAI = StringToBool(v);
					break;
				}

				case NGKeys.tournamentClass: {
					// tournamentClass is optional in m_validators, so "" is a legal value and maps
					// to Invalid explicitly instead of going through StringToEnum.
					if (v == "") {
						r.tournamentClass = TournamentClass.Invalid;
					}
					else {
						r.tournamentClass = NGUtil.StringToEnum<TournamentClass>(v);
					}
					break;
				}

				case NGKeys.gameYear: {
					r.gameYear = NGUtil.StringToEnum<GameYearManager.GameYear>(v);
					break;
				}

				case NGKeys.friendlyTrackName: {
					r.friendlyTrackName = v;
					break;
				}

				case NGKeys.damageMode: {
					r.damageMode = NGUtil.StringToEnum<TrackSettingsConfig.DamageSettings>(v);
					break;
				}

				case NGKeys.purpose: {
					r.purpose = v;
					break;
				}

				case NGKeys.liveDataInterval: {
					parse_int32(out r.liveDataInterval, v);
					break;
				}

				case NGKeys.isProMode: {
					r.isProMode = StringToBool(v);
					break;
				}
				}
			}

			return r;
		}

		public static NetGameUserInfo UserSessionInfo2NetGameUserInfo(UserSessionInfo us, string my_user_id, string[] keys)
		{
			var r = new NetGameUserInfo();
			r.valid = UserSessionInfoIsValid(us, keys);

			// Unconditionally regardless of valid==true, we might try to indentify which is local, and which is not, locally
			r.isLocalUser = (us.user.user == my_user_id);
			r.userId = us.user.user;
			r.mpIdx = us.user.idx;

			for (int i = 0; i < keys.Length; ++i) {
				string k = keys[i];
				string v = us.fields[i];

				// Badge keys carry a subgroup suffix, so they are matched by prefix before the
				// switch. ValidateItem passes them unchecked.
				if (k.StartsWith(NGKeys.badgePrefix)) {
					if (NGUtil.StringIsValid(v)) {
						r.badge = JsonConvert.DeserializeObject<TournamentBadge>(v);
					}
				} else {
					switch (k) {
					case NGKeys.userName: {
						r.name = v;
						break;
					}

					case NGKeys.platformUserId: {
						r.platformUserId = v;
						break;
					}

					case NGKeys.userSortVal: {
						// Parsing with the invariant culture keeps "1.5" meaning the same under
						// every system locale, and matches validate_float. A failed parse falls
						// back to 9999999.
						if (!Single.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r.sortVal)) {
							r.sortVal = 9999999f;
						}
						break;
					}

					case NGKeys.userIsVerified: {
						r.isVerified = StringToBool(v);
						break;
					}

					case NGKeys.userDriver: {
						r.base_persona_id = safe_fabricate<PersonaId>(v, PersonaId.FabricatePersonaId);
						break;
					}

					case NGKeys.appearanceId: {
						r.appearance_id = safe_fabricate<CarAppearanceId>(v, CarAppearanceId.FabricateCarAppearanceId);
						break;
					}

					case NGKeys.jingle: {
						r.jingle = v;
						break;
					}

					case NGKeys.rollingPoints: {
						parse_int32(out r.rollingPoints, v);
						break;
					}
					}
				}
			}

			return r;
		}

		/// <summary>
		/// The DORNEMEX_WEB_SERVICE_URL setting, where set, points the game at another service (it
		/// must end with '/').
		/// </summary>
		public static string GetBaseURL()
		{
			string url = Environment.GetEnvironmentVariable("DORNEMEX_WEB_SERVICE_URL");
			if (StringIsValid(url)) {
				return url;
			}
			if (InputSys.Global().Debug_GetKeyDown(DORNEMEXKeyCode.LEFT_SHIFT)) {
				return "http://192.168.2.106:8000/";
			}
			else {
				return "https://racing-service.example/";
			}
		}
	}
}
