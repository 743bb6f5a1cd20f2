/*
 * Exposes the last selected driver persona and car appearance per player, readable by index or by
 * league.
 */
namespace DORNEMEX.GameState
{
    public interface ISelectedDriverInfo
    {
        PersonaId base_persona_id { get; }
        CarAppearanceId appearance_id { get; }
    }

    ///Store last drivers selected per league
    public interface ISelectedDrivers
    {
        ISelectedDriverInfo this[int i] { get; }
        ISelectedDriverInfo GetForLeague(LeagueId lt, int player_idx);
        /// <summary>
        /// Set has no league argument, while GetForLeague needs one.
        /// </summary>
        void Set(int player_idx, PersonaId p, CarAppearanceId c);
    }
}
