/*
 * Receives physics callbacks for contacts, triggers and object updates, each tagged with an IntPtr
 * user value. Contacts also carry the other object's user value, the impulse, the position and the
 * surface type.
 */
using System;
using CalmeNo;

namespace NHostData
{
    public interface IPhysXClient
    {
        void NotifyContact(IntPtr user, Point3D impulse, Point3D position, PhysType.SurfaceType surftype, IntPtr other_user);
        void NotifyTrigger(IntPtr user, PhysType.SurfaceType surftype);
        void UpdatePXObject(IntPtr user, PhysType.LFrame f, Point3D v, Point3D av);
    }
}
