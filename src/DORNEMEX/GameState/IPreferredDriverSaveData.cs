/*
 * Reads and writes a preferred driver keyed by league and player index, with Get and Set using the
 * same key pair.
 */
namespace DORNEMEX.GameState
{
	public interface IPreferredDriverSaveData
	{
		PreferredDriverInfo Get(LeagueId lt, int player_idx);
		void Set(LeagueId lt, int player_idx, PreferredDriverInfo di);
	}
}
