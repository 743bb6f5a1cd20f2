// Stand-in for the FMOD integration's conversions between engine and FMOD vectors.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static FMOD.VECTOR ToFMODVector(Vector3 vec)
        {
            FMOD.VECTOR v;
            v.x = vec.x;
            v.y = vec.y;
            v.z = vec.z;
            return v;
        }

        internal static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            FMOD.ATTRIBUTES_3D a = new FMOD.ATTRIBUTES_3D();
            a.forward = ToFMODVector(Vector3.forward);
            a.up = ToFMODVector(Vector3.up);
            a.position = ToFMODVector(position);
            return a;
        }

        /// <summary>
        /// There is no Rigidbody parameter here, so the velocity is always zero; the integration's
        /// overload fills the velocity from a given Rigidbody.
        /// </summary>
        internal static FMOD.ATTRIBUTES_3D To3DAttributes(Transform transform)
        {
            FMOD.ATTRIBUTES_3D a = new FMOD.ATTRIBUTES_3D();
            a.forward = ToFMODVector(transform.forward);
            a.up = ToFMODVector(transform.up);
            a.position = ToFMODVector(transform.position);
            return a;
        }
    }
}
