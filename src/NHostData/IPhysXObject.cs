/*
 * Controls one physics body: its frame, velocities, mass, collision mask and model offset, plus
 * applied forces, impulses and torque. ApplyForce and ApplyImpulse take a point in world
 * coordinates, unlike ApplyTorque.
 */
using CalmeNo;

namespace NHostData
{
    public interface IPhysXObject
    {
        void SetFrame(PhysType.LFrame f);
        void SetVelocity(Point3D v);
        void SetAV(Point3D av);
        void SetMass(float mass);
        void SetCollisionEnabled(uint mask);
        void ApplyForce(Point3D force, Point3D world_pos);
        void ApplyImpulse(Point3D impulse, Point3D world_pos);
        void ApplyTorque(Point3D torque);
        void SetModelOffset(Point3D model_offset);
    }
}
