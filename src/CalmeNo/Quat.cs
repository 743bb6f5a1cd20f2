/*
 * Carries a rotation to the physics library in sequential x, y, z, w layout, copying each
 * component to and from a Unity Quaternion unchanged and without normalising.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace CalmeNo
{
    /// <summary>
    /// Rotation quaternion in the physics' world space.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Quat
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quat(Quaternion q)
        {
            x = q.x;
            y = q.y;
            z = q.z;
            w = q.w;
        }

        public Quaternion Convert()
        {
            return new Quaternion(x, y, z, w);
        }
    }
}
