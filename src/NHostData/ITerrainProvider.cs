/*
 * Answers a single terrain height query and returns whether it succeeded.
 */
namespace NHostData
{
    public interface ITerrainProvider
    {
        bool PerformQuery(out TerrainHeightResult result, TerrainHeightQuery query);
    }
}
