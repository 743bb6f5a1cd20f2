/*
 * Holds the option ids shared by the settings screen and its handler, and the struct that carries
 * one set of lobby race settings between them.
 */
namespace DORNEMEX.UI.Screens.Popups.Multiplayer_AdjustSettings
{
    /// <summary>
    /// Each value must equal the literal id used for that option in Multiplayer_AdjustSettings,
    /// since the screen messages find options by these strings.
    /// </summary>
    internal class Multiplayer_AdjustSettingsConstants
    {
        public const string TIRE_WEAR_ID = "Tire Wear / Fuel Consumption";
        public const string RACE_LENGTH_ID = "Race Length";
        public const string FLAGS_ID = "Flags Enabled";
        public const string STAGES_ID = "Stages Enabled";
        public const string DAMAGE_ID = "Damage";
    }

    public struct PartialTrackSettings
    {
        public TrackSettingsConfig.WearFactorType wear;
        public TrackSettingsConfig.RaceLengthType length;
        public TrackSettingsConfig.FlagSettingsType flag;
        public TrackSettingsConfig.DamageSettings damage;
        public bool stage;
        /// <summary>
        /// The constructor is private, so other code fills the fields of a default instance
        /// directly, as the handler does.
        /// </summary>
        PartialTrackSettings(TrackSettingsConfig.RaceLengthType _length, TrackSettingsConfig.WearFactorType _wear, TrackSettingsConfig.FlagSettingsType _flag, bool _stage, TrackSettingsConfig.DamageSettings _damage)
        {
            this.wear = _wear;
            this.length = _length;
            this.flag = _flag;
            this.stage = _stage;
            this.damage = _damage;
        }
    }
}
