/*
 * Option ids that must match the labels of the create-lobby screen's rows, with player-count
 * limits; the handler passes these ids to screen actions to read, hide, disable or show each row.
 */
namespace DORNEMEX.UI.Screens.Multiplayer_CreateLobby
{
	// magic strings for use in the json... should only be tweaking them here
	internal class Multiplayer_CreateLobbyConstants
	{
		public const string LOBBY_CATEGORY = "LOBBY SETTINGS";
		public const string PRIVACY_ID = "Privacy Setting";
		public const string COMPETITION_ID = "Regular/Tournament";
		public const string LEAGUE_ID = "Series";
		public const string LOBBY_TYPE_ID = "Lobby Type";
		public const string TRACK_CATEGORY_ID = "Track Category";
		/// <summary>
		/// The leading spaces are part of the id, so any lookup must use this exact string.
		/// </summary>
		public const string TRACK_CATEGORY_SUB_ID = "    Includes:";
		public const string TRACK_SELECTION_ID = "    Select:";
		public const string TIRE_WEAR_ID = "Tire Wear / Fuel Consumption";
		public const string RACE_SETTINGS_CATEGORY = "RACE SETTINGS";
		public const string RACE_LENGTH_ID = "Race Length";
		public const string MAX_PLAYER_COUNT_ID = "Max. Players";
		public const string VOICE_OPTION_ID = "Voice (Max. 8 Players)";
		public const string AI_OPPONENTS_ID = "AI Cars";
		public const string FLAG_OPTION_ID = "Flags";
		public const string STAGE_OPTION_ID = "Stages";
		public const string PHYSICS_ID = "Allow Driving Aids";
		public const string CUSTOM_SETUP_ID = "Allow Custom Setups";
		public const string DAMAGE_ID = "Damage";

		/// <summary>
		/// The handler caps max players at this value whenever voice chat is switched on.
		/// </summary>
		public const int MAXIMUM_CHAT_PLAYERS = 8;
		public const int MINIMUM_NUM_PLAYERS = 2;
		public const int MAXIMUM_NUM_PLAYERS = 40;
	}
}
