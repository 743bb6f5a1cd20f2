/*
 * Selects the pit-lane entry wall or exit wall in GetPitWall.
 */
namespace NHostData
{
    public enum EPitWallType
    {
        ENTRY,
        EXIT
    }
}
