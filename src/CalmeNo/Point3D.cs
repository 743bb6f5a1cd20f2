/*
 * Carries a 3D point to the physics library in sequential x, y, z layout and converts to and from
 * a Unity Vector3 component by component, with no axis swap.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace CalmeNo
{
    /// <summary>
    /// Position or direction in the physics' world space.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point3D
    {
        public float x;
        public float y;
        public float z;

        public Point3D(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Point3D(Vector3 v) : this(v.x, v.y, v.z)
        {
        }

        public Vector3 Convert()
        {
            return new Vector3(x, y, z);
        }
    }
}
