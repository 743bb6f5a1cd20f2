using DORNEMEX.Game;
using DORNEMEX.NG;
using System;
using System.Collections;
using System.Collections.Generic;
using WebAPI.Responses;

namespace DORNEMEX.GameState
{

	/// <summary>
	/// Invisible is an error kind that can be raised and consumed without being shown to the user.
	/// </summary>
	public enum NetErrorType
	{
		SomeKindOfError,
		UserGotBootedFromGameSession,
		Invisible
	}

	/// <summary>
	/// Equatable so the same error can be recognised when it is raised again.
	/// </summary>
	public interface INetError : IEquatable<INetError>
	{
		NetErrorType Type();
		string Message();
		/// <summary>
		/// Tells the UI whether to leave the online flow entirely after this error.
		/// </summary>
		bool UserShouldGetBouncedToMainMenu();
		bool UserShouldTryLoggingInAgain();
	}

	/// <summary>
	/// Everything needed to create a lobby; initial_cfg sets the first event settings, the same way
	/// ConfigureSession does.
	/// </summary>
	public struct NGMSessionCreateParams
	{
		public NetGameSessionType	session_type;
		public int					maxPlayers;
		public string				eventSetResourceId;
		public bool					isPrivate;
		public bool					forceSimPhysics;
		public bool					allowCustomSetups;
		public LeagueId				league;
		public bool					enableChat;
		public bool					enableAI;

		/// <summary>
		/// Kiosk sessions also need AffirmKioskParticipation before a race.
		/// </summary>
		public bool					isKioskMode;
		public bool					is_tournament_session;

		public NGMSessionConfigureParams	initial_cfg;
	}

	// Used by ConfigureSession(), which is basically an init or reset.
	public struct NGMSessionConfigureParams
	{
		public EventId						eventId;
		public TrackSettingsConfig.RaceLengthType		raceLength;
		public TrackSettingsConfig.WearFactorType		wearFactor;
		public TrackSettingsConfig.FlagSettingsType		flagSetting;
		public TrackSettingsConfig.DamageSettings		damageMode;
		public PhysType.StageConfiguration				stageCfg;
	}

	/// <summary>
	/// Tells the local user which lobby timer action is allowed right now; None means neither pause
	/// nor unpause.
	/// </summary>
	public enum LobbyTimerPermission
	{
		CanPause, CanUnpause, None
	}

	/// <summary>
	/// Entry point for online play. Methods that return IEnumerator are coroutines and only finish
	/// when a caller runs them to the end.
	/// </summary>
	public interface INetGameModel
	{
		/// <summary>
		/// Must finish before Browser, Connection or any lobby call is used.
		/// </summary>
		IEnumerator			Init();
		void				Dispose();

		IEnumerator			TestAuthentication();

		INetGameBrowser		Browser();
		INetGameConnection	Connection();

		/// <summary>
		/// Coroutine that yields the lobby info for any id, whether or not this client is in that
		/// lobby.
		/// </summary>
		IEnumerator<INetLobby>	GetAnyLobbyInfo(NetGameId id);

		IEnumerator	JoinLobby(NetGameId id, bool enable_chat);

		IEnumerator	CreateAndJoinLobby(NGMSessionCreateParams p);

		/// <summary>
		/// Takes a snapshot of the current lobby so GetCachedGameInfo keeps working after the
		/// connection changes.
		/// </summary>
		bool CacheRaceInfo();	// false on failure.
		void ClearRaceInfoCache();
		INetLobby GetCachedGameInfo();

		List<CarEntry>	GetCarList();
		IPersonaList	GetPersonaList();

		// Instead of just removing yourself, you should try to log it out.
		void		Disconnect(DisconnectReason r);

		/// <summary>
		/// Coroutine form of Disconnect that waits for the logout to finish before ending.
		/// </summary>
		IEnumerator GracefullyDisconnect(DisconnectReason r);

		/// <summary>
		/// Errors wait in a queue until consumed, so check HasError every frame while online.
		/// </summary>
		bool		HasError();
		INetError	PeekError();	// Don't use this.  Use HasError(), then ConsumeError().
		void		ConsumeError();
		/// <summary>
		/// Tells the model the user has already seen the error so it is not shown twice.
		/// </summary>
		void		NotifyErrorDialogHasBeenShown();

		IEnumerator ConsumeInvitation(string invitation_id);

		IEnumerator<StatsResponse>						GetStats();
		/// <summary>
		/// start_at and count page through the board; the response covers at most count rows.
		/// </summary>
		IEnumerator<LeaderboardQueryResponse>			LeaderboardQuery(string lb_name, LeaderboardHelper.Kind kind, int start_at, int count);

		void SubmitLeaderboardData(TrackId track_id, LeagueId league, LeaderboardHelper.DrivingAidsMode driving_aids, float best_laptime, bool is_win);

		IEnumerator LoadCustomCarAppearances(LeagueId league);
		/// <summary>
		/// Only meaningful after LoadCustomCarAppearances has finished for the league in use.
		/// </summary>
		ICarAppearance GetCarAppearance(CarAppearanceId id);
		void UnloadCustomCarAppearances();


		// Tournament
		string GetTournamentIdForLeague(LeagueId league);
		/// <summary>
		/// The id comes from GetTournamentIdForLeague.
		/// </summary>
		IEnumerator<TRNEventInfoResponse> GetTournamentEventInfo(string tournament_id);
		IEnumerator<TRNHistory> GetTournamentHistory(string tournament_id);

		bool IsWebServiceRunning();

		bool DoesPlatformSupportChat();
	}

	/// <summary>
	/// Lobby browsing. Results are paged; GetList returns the current page.
	/// </summary>
	public interface INetGameBrowser
	{
		// Call this once to populate lobbies that are regular games.
		IEnumerator RefreshList(bool is_kiosk_mode);

		IList<INetLobby>	GetList();

		// Call this once, after you populate the list.
		IEnumerator RefreshFilteredList(Predicate<INetLobby> l, bool is_kiosk_mode);
		/// <summary>
		/// The pro lobby is listed apart from the regular ones.
		/// </summary>
		INetLobby GetProLobby();

		/// <summary>
		/// Only step forward when HasMorePages is true.
		/// </summary>
		void			IncrementPage();
		void			DecrementPage();
		int				GetPage();
		bool			HasMorePages();
	}

	/// <summary>
	/// The session this client is in. The Notify/IsTimeTo methods below follow the race flow in the
	/// order they are listed here.
	/// </summary>
	public interface INetGameConnection
	{
		IList<INetUser> GetUsers();
		INetLobby GetInfo();

		// Show a dialog to invite a friend to the game
		IEnumerator ProduceFriendInviteDialog();

		// Generate invites for a bunch of users ASAP
		IEnumerator InviteABunchOfPeople(string[] platformUserIds);

		// Given a car idx, what's the multiplayer index of the person who submitted it?
		int GetMPIdxForCar(int car_idx);

		/// <summary>
		/// Two-way latency to the session.
		/// </summary>
		int GetLat2Way();

		/// <summary>
		/// Resets the session's event settings; the host uses this between races.
		/// </summary>
		void ConfigureSession(NGMSessionConfigureParams eid);

		// This will do a user search then kick him asynchronously.
		void KickUser(INetUser u);

		/// <summary>
		/// Ask before showing pause or unpause controls, because only some users may change the
		/// timer.
		/// </summary>
		LobbyTimerPermission GetLobbyTimerPermission();

		void PauseLobbyTimer();
		void UnpauseLobbyTimer();

		#region Platform-specific online time trial
		void SubmitLapTime(float laptime, int clean_driver_rating);
		#endregion
		#region Platform-specific online race
		void SubmitRaceTime(float race_time, int laps_down, int finish_place);
		#endregion

		/// <summary>
		/// Coroutine that stores the local user's rolling points for this session.
		/// </summary>
		IEnumerator SetRollingPoints(int points);

		// There are certain platform requirements to make sure a user is presented to begin a kiosk race.
		IEnumerator AffirmKioskParticipation(string round_id);

		// This step is a little different from others in that it lets you know that you're actually
		// in the session (not whether everyone has finished loading.)

		// Normal lobby - move from Pick character to lobby
		// Practice lobby - move from the animation, to practice lobby
		void NotifyEnteredLobby();

		/// <summary>
		/// Check this before NotifyIntentToSpectate.
		/// </summary>
		bool CanSpectate();
		void NotifyIntentToSpectate();

		// Local to network: LOADING_INTO_TRACK->LOADING_INTO_RACE
		// Network to local: false
		bool IsTimeToGoToTrack();

		// Local to network: LOADING_INTO_RACE->RACE_LOADED
		// Network to local: RACE_LOADED->RACE_SYF 
		// ghostcar_time is ignored if we don't have a ghost car
		void NotifyLoadingIsComplete(float ghostcar_time);

		// Don't call this until you've told us that your loading is complete!
		uint GetMillisecondsUntilRaceStart();

		// Local to network: RACE_SYF->[IN RACE]
		// Network to local: RACE_SYF->RACE_PRE_RACE_COUNT
		void NotifyRaceStart();

		// Local: After has_received_countdown_start, call this to tell the server to start sending you live data
		void StartFeedingLiveData();

		// Local to network: RACE_OK->[IN_RACE]
		// Network to local: RACE_SYF->RACE_PRE_RACE_POSITION

		/////////////////////////    PRE RACE POSITION SCREEN    ////////////////////////
		void NotifySYFStart();
		// Don't call this until you've told us about loading being complate.
		uint GetMillisecondsUntilSYF();

		// Called to transition between game states
		// Notify states that a transition is complete
		void NotifySYFComplete();
		/////////////////////////////////////////////////////////////////////////////////

		void NotifyLocalUsersStartedRace();

		// Local to network: [IN_RACE]->RACE_RESULTS
		// Network to local: RACE_RESULTS->RACE_OK

		/////////////////////////    POST RACE POSITION SCREEN    ///////////////////////
		void NotifyLocalUsersFinishedRace();
		/// <summary>
		/// Poll this after NotifyLocalUsersFinishedRace, then call NotifyReturningToLobby once it
		/// is true.
		/// </summary>
		bool IsTimeToReturnToLobbyAfterRace();
		void NotifyReturningToLobby();
		/////////////////////////////////////////////////////////////////////////////////

		IPersona GetAIPersona(int i);	
	}

	/// <summary>
	/// Read-only view of one lobby's settings, as the browser or the connection reports them.
	/// </summary>
	public interface INetLobby
	{
		// This is important.  You need to pass the whole NetGameId around because the platform 
		// might have a string that represents it and we can only marshall it back with the complete ID.
		NetGameId						id { get; }

		/// <summary>
		/// For logs only; not for display.
		/// </summary>
		string							debug_name { get; }

		string							masterName			{ get; }
		bool							masterIsVerified	{ get; }
		LeagueId						league				{ get; }
		string							drivingBackwardsRule{ get; }

		TrackSettingsConfig.RaceLengthType	raceLength		{ get; }
		TrackSettingsConfig.WearFactorType	wearFactor		{ get; }
		TrackSettingsConfig.FlagSettingsType flagSetting	{ get; }

		int								numLaps				{ get; }
		PhysType.StageConfiguration			stageCfg			{ get; }
		EventId							eventId				{ get; }
		string							eventSetResourceId	{ get; }
		/// <summary>
		/// Already formatted for display.
		/// </summary>
		string							lobbyTimeoutString	{ get; }

		string							friendlyStatus		{ get; }
		NetGameSessionState				status				{ get; }
		NetGameSessionType				sessionType			{ get; }

		int								curPlayers			{ get; }
		int								maxPlayers			{ get; }

		bool							sessionIsPrivate	{ get; }
		bool							forceSimPhysics		{ get; }
		bool							allowCustomSetups	{ get; }
		TrackSettingsConfig.DamageSettings			damageMode		{ get; }

		string							platformSessionId	{ get; }
		string							platformCorrelationId	{ get; }

		bool							enableChat			{ get; }
		bool							enableAI			{ get; }

		string							roundId				{ get; }
		TournamentClass					tournamentClass		{ get; }

		string							friendlyTrackName	{ get; }

		GameYearManager.GameYear		gameYear			{ get; }
		string							purpose				{ get; }

		/// <summary>
		/// How often live race data is sent once StartFeedingLiveData has been called.
		/// </summary>
		int								liveDataInterval	{ get; }

		bool							isProMode			{ get; }
	}

	/// <summary>
	/// One user in the session. Check valid before reading the other fields.
	/// </summary>
	public interface INetUser
	{
		bool					valid { get; }

		bool					isLocalUser { get; }
		bool					isMasterUser { get; }

		bool					isVerifiedUser { get; }

		PersonaId				basePersonaId		{ get; }
		ParticipantId			participantId		{ get; }
		string				    name				{ get; }
		string					bestLapTimeString	{ get; }

		string					platformUserId		{ get; }

		/// <summary>
		/// Multiplayer index; GetMPIdxForCar maps a car to this value.
		/// </summary>
		int						mpIdx				{ get; }

		string					jingleId			{ get; }

		int						rollingPoints		{ get; }

		TournamentBadge				badge				{ get; }
	}
}
