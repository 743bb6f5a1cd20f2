/*
 * Records lap and race results per car, stores a damage report per player, and reports a player's
 * record lap time.
 */
namespace NHostData
{
    public interface IRecordProvider
    {
        void Reset();
        void NewLap(int car, int lap, float time, int pos);
        void RaceOver(int car, int laps_down, int laps_led, float racetime, int current_place);
        /// <summary>
        /// ref passes the caller's DamageReport variable itself rather than a copy.
        /// </summary>
        void SetDamageReport(ref DamageReport src_DamageReport, int player_id);
        float GetRecordLapTime(int player_id);
    }
}
