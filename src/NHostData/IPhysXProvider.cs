/*
 * Creates car bodies, which come back as IPhysXObject, creates ghost cars, which return nothing,
 * and accepts the callback client.
 */
using System;
using CalmeNo;

namespace NHostData
{
    public interface IPhysXProvider
    {
        IPhysXObject CreateCar(PhysType.LFrame f, float mass, Point3D inertia_tensor, Point3D model_offset, IntPtr user);
        void CreateGhostCar(PhysType.LFrame f, Point3D model_offset);
        void SetClient(IPhysXClient c);
    }
}
