/*
 * Provides pit and rolling-start timing: pit speed and side, restart spacing, flag offset, and
 * start times and positions for a short or long intro. CalcRollingStartLon0 takes the same intro
 * flag plus a time t.
 */
namespace NHostData
{
    public interface IPitInfoProvider
    {
        float CalcRollingStartTime(bool is_long_intro);
        float GetRestartIntercar();
        float GetPitSpeed();
        float GetPitSide(int pit_number);
        float CalcRollingStartLon0(bool is_long_intro, float t);
        float GetFlagOffset();
        bool DoesPacecarStartOnTrack(bool is_long_intro);
    }
}
