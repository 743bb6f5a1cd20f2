/*
 * Supplies the ghost info, its recorded line frames and the ghost line's time.
 */
using CalmeNo;

namespace NHostData
{
    public interface IGhostDataProvider
    {
        GhostInfo GetGhostInfo();
        GhostLineFrame[] GetGhostLineFrames();
        float GetGhostLineTime();
    }
}
