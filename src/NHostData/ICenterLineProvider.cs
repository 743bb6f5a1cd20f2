/*
 * Supplies track geometry: center-line nodes per pit index, the start-finish line, pace car
 * placement and the pit walls.
 */
namespace NHostData
{
    public interface ICenterLineProvider
    {
        CenterLineNode[] GetNodeArray(int pit_idx);
        void GetSFLine(out CalmeNo.Segment2D line);
        /// <summary>
        /// GetPacecarInfo outputs a pit_idx of the same int kind that GetNodeArray and GetPitWall
        /// take.
        /// </summary>
        void GetPacecarInfo(out CalmeNo.Point2D loc, out CalmeNo.Point2D orientation, out int pit_idx);
        void GetPitWall(out CalmeNo.Segment2D wall, int pit_idx, EPitWallType wall_type);
    }
}
