namespace NHostData
{
    /// <summary>
    /// A sphere the physics tests against the terrain, and what the test found.
    /// </summary>
    public struct TerrainSphereQuery
    {
    }

    public struct TerrainSphereResult
    {
    }
}
