/*
 * Fetches TV camera origin data and camera data by index, returning whether each lookup succeeded.
 */
using UnityEngine;

namespace NHostData
{
    public interface ITVCamProvider
    {
        bool GetOrigin(out TVCamOriginData dst, int idx);
        bool GetData(out TVCamData dst, int idx);
    }
}
