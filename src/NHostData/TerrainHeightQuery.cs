/*
 * Builds a terrain height query at an x, z position, with flag bits choosing what the result
 * should contain.
 */
using System;
using CalmeNo;

namespace NHostData
{
    [Flags]
    public enum TerrainHeightQueryFlags
    {
        THQ_COOKIE			= 1 << 0,
        THQ_HEIGHT			= 1 << 1,
        THQ_SURFACE_TYPE	= 1 << 2,
        THQ_NORMAL			= 1 << 3
    }

    public struct TerrainHeightQuery
    {
        /// <summary>
        /// flags is an int, so the enum is cast in; for example, THQ_HEIGHT combined with
        /// THQ_NORMAL gives 2 | 8 = 10.
        /// </summary>
        public int flags;
        public int cur_cookie;
        public float x;
        public float z;
    }
}
