/*
 * Binds a Unity Rigidbody to a body in an external physics client, identified by the opaque m_user
 * pointer. The client drives the rigidbody through the IPhysXObject setters: pose, velocities,
 * mass, forces and collision layer. Unity collision and trigger callbacks become contact and
 * trigger notifications queued on the provider given to SetPX. UpdatePXObject reports the body's
 * resulting state back to a client. SetGFX, SetCollisionObjects, SetUser and SetPX have to be
 * called before Start and before any callback, because those use the stored references directly.
 */
using UnityEngine;

public class PxObject : MonoBehaviour, NHostData.IPhysXObject
{
	private Rigidbody m_rb;
	private GameObject m_collision_mesh;
	private GameObject m_collision_assembly;
	private GameObject m_gfx;
	private DORNEMEXPhysXProvider m_px;
	private System.IntPtr m_user;

	private DORNEMEX.CarManager.CarInstance m_car_instance;

	void Awake()
	{
		m_rb = gameObject.GetComponent<Rigidbody>();
		// Caps the speed at which Unity pushes overlapping bodies apart at 2 units per second.
		m_rb.maxDepenetrationVelocity = 2f;
		DORNEMEXDebug.Assert(m_rb != null);	

	}

	void Start()
	{
		// Reads m_gfx, so SetGFX must already have run.
		m_car_instance = m_gfx.GetComponent<DORNEMEX.CarManager.CarInstance>();
	}

    [System.Flags]
    enum CollisionMask
    {
        SCM_WALL = 1,
        SCM_TERRAIN = 2,
        SCM_CAR = 4,
    }

    /// <summary>
    /// Another object counts as a client body only if it carries a PxObject; anything else yields
    /// IntPtr.Zero, which makes queue_collision look up a terrain surface type for the collider.
    /// </summary>
    static System.IntPtr get_user_from_object(GameObject g)
    {
        var p = g.GetComponent<PxObject>();
        if (p != null)
            return p.GetUser();
        return System.IntPtr.Zero;
    }

    void queue_collision(Collision c)
    {
        if (c.contacts.Length == 0)
            return;
        var other_user = get_user_from_object(c.gameObject);
        var st = (other_user == System.IntPtr.Zero) 
            ? DORNEMEXTerrainProvider.GetSurfaceTypeForCollider(c.collider) 
            : PhysType.SurfaceType.ST_OBJECT;
        // The total impulse is split evenly over the contacts: three contacts with an impulse of
        // (0, 9, 0) each report (0, 3, 0) at their own point.
        float f = 1f / (float)c.contacts.Length;
        var impulse = c.impulse * f;
        for (int i = 0; i < c.contacts.Length; i++)
        {
            var ct = c.contacts[i];
            // Turns the shared impulse so it does not point against this contact's normal; the
            // flipped value is kept, so the next contact starts from the previous contact's sign.
            if (Vector3.Dot(ct.normal, impulse) < 0f)
                impulse = -impulse;
            var entry = new DORNEMEXPhysXProvider.CachedContactNotification();
            entry.user = m_user;
            entry.impulse = new CalmeNo.Point3D(impulse);
            entry.position   = new CalmeNo.Point3D(ct.point);
            entry.surface_type = st;
            entry.other = other_user;
            m_px.QueueCollision(entry);
        }
    }

    /// <summary>
    /// Enter and Stay both queue, so a lasting contact yields a fresh set of entries on each
    /// physics step it persists.
    /// </summary>
    void OnCollisionEnter(Collision c)
    {
        queue_collision(c);
    }

    void OnCollisionStay(Collision c)
    {
        queue_collision(c);
    }

    void OnTriggerEnter(Collider c)
    {
        var st = DORNEMEXTerrainProvider.GetSurfaceTypeForCollider(c);
        // Triggers whose collider maps to no surface type are ignored.
        if (st == PhysType.SurfaceType.ST_INVALID)
            return;
        var note = new DORNEMEXPhysXProvider.CachedTriggerNotification();
        note.user = m_user;
        note.surface_type = st;
        m_px.QueueTrigger(note);
    }

    void NHostData.IPhysXObject.SetFrame(PhysType.LFrame f)
    {
        m_rb.rotation = DORNEMEXUnityUtils.Convert(f.q);
        m_rb.position = DORNEMEXUnityUtils.Convert(f.pos);
		// After a teleport the body's pending notifications are dropped, so contacts gathered at
		// the old pose are not reported against the new one.
		m_px.RemovePendingNotificationsForRigidbody(m_user);
    }

    void NHostData.IPhysXObject.SetVelocity(CalmeNo.Point3D v)
    {
        m_rb.velocity = DORNEMEXUnityUtils.Convert(v);
    }

    void NHostData.IPhysXObject.SetAV(CalmeNo.Point3D av)
    {
        m_rb.angularVelocity = DORNEMEXUnityUtils.Convert(av);
    }

    void NHostData.IPhysXObject.SetMass(float mass)
    {
        m_rb.mass = mass;
    }

    void NHostData.IPhysXObject.SetCollisionEnabled(uint mask)
    {
        string lstr;
        // Only the car bit is read: set, the mesh moves to the "Car-OnlyCars" layer, otherwise to
        // "Car-Nothing"; the wall and terrain bits have no effect here.
        if ((mask & (uint)CollisionMask.SCM_CAR) == 0)
            lstr = "Car-Nothing";
        else
            lstr = "Car-OnlyCars";

        m_collision_mesh.layer = LayerMask.NameToLayer(lstr);
    }

    void NHostData.IPhysXObject.ApplyForce(CalmeNo.Point3D force, CalmeNo.Point3D world_pos)
    {
        m_rb.AddForceAtPosition(DORNEMEXUnityUtils.Convert(force), DORNEMEXUnityUtils.Convert(world_pos));
    }

    void NHostData.IPhysXObject.ApplyImpulse(CalmeNo.Point3D impulse, CalmeNo.Point3D world_pos)
    {
        // Same call as ApplyForce but with ForceMode.Impulse, so the value is applied as an
        // instant change of momentum rather than spread over the step.
        m_rb.AddForceAtPosition(DORNEMEXUnityUtils.Convert(impulse), DORNEMEXUnityUtils.Convert(world_pos), ForceMode.Impulse);
    }

    void NHostData.IPhysXObject.ApplyTorque(CalmeNo.Point3D torque)
    {
        m_rb.AddTorque(DORNEMEXUnityUtils.Convert(torque));
    }

    public void SetModelOffset(CalmeNo.Point3D raw_model_offset)
    {
        var u = DORNEMEXUnityUtils.Convert(raw_model_offset);
        // Places the collision assembly relative to this object and resets its local rotation, so
        // the offset is a pure translation.
        m_collision_assembly.transform.localPosition = u;
        m_collision_assembly.transform.localRotation = Quaternion.identity;
    }

    public void SetGFX(GameObject g)
    {
        m_gfx = g;

    }

    public void SetCollisionObjects(GameObject collision_assembly, MeshCollider collision_mesh)
    {
        m_collision_mesh = collision_mesh.gameObject;
        m_collision_assembly = collision_assembly;
    }

    public void SetUser(System.IntPtr u)
    {
        m_user = u;
    }

    System.IntPtr GetUser()
    {
        return m_user;
    }

    public void SetPX(DORNEMEXPhysXProvider p)
    {
        m_px = p;
    }
    
    public void UpdatePXObject(NHostData.IPhysXClient c)
    {
        var frame = new PhysType.LFrame();
        // Position, rotation and both velocities go to the client in one call, keyed by m_user.
        frame.pos = new CalmeNo.Point3D(m_rb.position);
        frame.q = new CalmeNo.Quat(m_rb.rotation);
        c.UpdatePXObject(m_user, frame, new CalmeNo.Point3D(m_rb.velocity), new CalmeNo.Point3D(m_rb.angularVelocity));
		// These asserts require the center of mass at the body origin and zero linear and angular
		// drag, so the reported position is the mass center and Unity adds no damping of its own.
		DORNEMEXDebug.Assert(m_rb.centerOfMass.sqrMagnitude < 1e-8f);
		DORNEMEXDebug.Assert(m_rb.angularDrag < 1e-6f);
		DORNEMEXDebug.Assert(m_rb.drag < 1e-6f);
    }

    public Rigidbody GetRigidBody()
    {
        return m_rb;
    }

   	public void SetEnabled(bool e)
	{
		// Toggles only the graphics and collision objects; this component's own GameObject and
		// Rigidbody stay active.
		m_gfx.SetActive(e);
		m_collision_mesh.SetActive(e);
        m_collision_assembly.SetActive(e);
    }
};
