/*
 * TerrainHeightResult returns a cookie, height, surface type and normal for a query.
 */
using CalmeNo;

namespace NHostData
{
    public struct TerrainHeightResult
    {
        public int new_cookie;
        public float height;
        public PhysType.SurfaceType surface_type;
        public Point3D normal;
    }
}
