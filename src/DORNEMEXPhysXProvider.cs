using System;
using System.Collections.Generic;
using Log = DORNEMEXDebugBroker;

using PhysType;
using CalmeNo;


// This class must enforce serial consistency.
// All callbacks and meshes updated in the gamecore
// must have one-frame-lag fidelity with the physics information.
public class DORNEMEXPhysXProvider : NHostData.IPhysXProvider
{
    // Most hot potential code paths that are important to optimize can be iterated over linearly with these lists.
    private List<CachedContactNotification> m_contact_q;
    private List<CachedTriggerNotification> m_trigger_q;
    private List<RuntimeCarObjects> m_rco;


    // Current number of vehicle physics objects being shown in GameCore.
    private int m_created_car_count;

    // Reference to main game core.
    private NHostData.IPhysXClient m_pxclient;

    // Set if Enable() was called.
    private bool m_enabled;

    // Parent object of all runtime-generated objects.
    // This represents both physical objects and collision meshes.
    private UnityEngine.GameObject m_root_runtime_tree;

    private DORNEMEXGameMaster m_gm;
    private ICarGraphicalObjectCreator m_cargoc;
    private DORNEMEXTireSmokeController m_tiresmoke;
    private DORNEMEXGrassThrowerController m_grassthrower;
    private DORNEMEXTireSkidOverride m_skid_override;
    private DORNEMEX.ISkidMaster m_skid_master;
    private CarCollisionSetupData m_colldata;
    private DORNEMEXPauseController m_pause;
    private DORNEMEXReplayController m_replay;
    private static DORNEMEXPhysXProvider g_global;


    public static bool ShouldEnableContinuousCollisionDetection() { return false; }


    // from NHostData.IPhysXProvider which comes from gamecore
    void NHostData.IPhysXProvider.SetClient(NHostData.IPhysXClient c) { m_pxclient = c; }


    // Create a runtime game object model (hierarchy) that will have a one-to-one correspondence to 
    // that expected by physics.  
    private UnityEngine.GameObject create_car_folder(int car_idx)
    {
        CarEntry car_entry = CarList.GetGlobal()[car_idx]; // Passing -1 to the subscript crashes. Passing large numbers crashes. That's fine.

        string car_number = (car_entry.persona == null ? "X" : car_entry.persona.carNumberString);
        var folder = new UnityEngine.GameObject(String.Format("Car{0:00} {1} #{2}", car_idx, car_entry.car_type, car_number));
        folder.transform.parent = m_root_runtime_tree.transform;

        return folder;
    }




    /// <summary>
    /// Ghost cars get no PxObject, so HasPX() and HasSoundControllers() are false for them. Their
    /// transform and velocity always come from the packet, and they stay enabled, since
    /// RuntimeCarObjects starts enabled.
    /// </summary>
    void NHostData.IPhysXProvider.CreateGhostCar(LFrame f, Point3D model_offset)
    {
        // get the car index and increment.
        int car_idx = m_created_car_count++;

        UnityEngine.GameObject folder = create_car_folder(car_idx);

        var gc_obj = new UnityEngine.GameObject("car");
        gc_obj.transform.parent = folder.transform;

        var rt_objs = new RuntimeCarObjects();


        rt_objs.root_gameobject = gc_obj;
        rt_objs.xf = gc_obj.transform;

        rt_objs.wa = new WheelArray(folder.transform, car_idx, m_cargoc);


        // A kinematic body with collision detection off is not moved by Simulate and raises no
        // contacts.
        var rb = gc_obj.AddComponent<UnityEngine.Rigidbody>();
        rb.isKinematic = true;
        rb.detectCollisions = false;
        rt_objs.rb = rb;


        var car_gobj = m_cargoc.MakeCarShell(car_idx);
        car_gobj.transform.parent = gc_obj.transform;
        car_gobj.transform.localPosition = UnityEngine.Vector3.zero;
        car_gobj.transform.localRotation = UnityEngine.Quaternion.identity;
        rt_objs.gfx_xf = car_gobj.transform;
        rt_objs.blender = car_gobj.GetComponentInChildren<DORNEMEX.CarManager.CarBlender>();


        // Add to array for future update propagation.  After this point m_created_car_count must be incremented at all exit points.
        DORNEMEXDebug.Assert(m_rco.Count == car_idx);
        // grab_car_packets passes the list position as the native car index, so appending here
        // must follow creation order exactly.
        m_rco.Add(rt_objs);

        // PreEnable must have run first, or m_skid_master is null here.
        m_skid_master.AddCar(car_idx);
    }




    //
    // CreateCar is called from physics to create the local instance of the gameobject that it does the physics manipulations on.
    //
    NHostData.IPhysXObject NHostData.IPhysXProvider.CreateCar(LFrame f, float mass, Point3D inertia_tensor, Point3D model_offset, IntPtr user)
    {
        // get the car index and increment.
        int car_idx = m_created_car_count++;

        UnityEngine.GameObject folder = create_car_folder(car_idx);


        UnityEngine.GameObject go = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateCarRigidBody();
        go.name = "phys";

        go.transform.parent = folder.transform;


        var rt_objs = new RuntimeCarObjects();
        rt_objs.root_gameobject = go;

        // esc, tmsc and msc are used with no null check here and in update_sounds, so the prefab
        // must carry them. tsc and wsc may be absent.
        rt_objs.esc = go.gameObject.GetComponent<DORNEMEXEngineSoundController>();
        rt_objs.tsc = go.gameObject.GetComponent<DORNEMEXTireSoundController>();
        rt_objs.tmsc = go.gameObject.GetComponent<DORNEMEXTransmissionSoundController>();
        rt_objs.msc = go.gameObject.GetComponent<DORNEMEXMiscSoundController>();
        // update_single_whatever also uses smoke_controller unchecked for every car that has a
        // PxObject.
        rt_objs.smoke_controller = go.gameObject.GetComponent<DORNEMEXEngineSmokeController>();
        rt_objs.wsc = go.gameObject.GetComponent<DORNEMEXWallScrapeClient>();
        if (rt_objs.wsc != null) { rt_objs.wsc.SetCarIdx(car_idx); }

        rt_objs.wa = new WheelArray(folder.transform, car_idx, m_cargoc);


        rt_objs.esc.Init(car_idx);
        if (rt_objs.tsc != null) { rt_objs.tsc.Init(car_idx); }
        rt_objs.tmsc.Init(car_idx);
        rt_objs.msc.Init(car_idx);



        var rb = go.GetComponent<UnityEngine.Rigidbody>();
        rb.mass = mass;
        // Setting centerOfMass and inertiaTensor explicitly stops Unity from recomputing them from
        // the colliders added below.
        rb.centerOfMass = UnityEngine.Vector3.zero;
        rb.inertiaTensor = inertia_tensor.Convert();
        rb.position = f.pos.Convert();
        rb.rotation = f.q.Convert();

        // rb.position only takes effect at the next physics step, so the transform is also set to
        // place the object right away.
        go.transform.position = f.pos.Convert();
        go.transform.rotation = f.q.Convert();
        



        rt_objs.rb = rb;
        rt_objs.xf = go.transform;


        // The PxObject carries the native user pointer that later contact and trigger
        // notifications are matched on.
        PxObject px = go.AddComponent<PxObject>();
        px.SetUser(user);
        px.SetPX(this);
        rt_objs.px = px;



        go.AddComponent<DORNEMEX.CarManager.CarCollisionNotifier>().Init(car_idx, rb);


        if (DORNEMEX.Policy.IsEditor()) { go.AddComponent<MGIAIDiagnostic>().Initialize(car_idx); }


        // InitCollisionData must have been called before any CreateCar.
        DORNEMEXDebug.Assert(m_colldata != null);
        m_colldata.AddCollisionVolumes(go, px);




        var car_gobj = m_cargoc.MakeCarShell(car_idx);

        car_gobj.transform.parent = go.transform;
        car_gobj.transform.localRotation = UnityEngine.Quaternion.identity;
        px.SetGFX(car_gobj);
        rt_objs.gfx_xf = car_gobj.transform;
        rt_objs.blender = car_gobj.GetComponentInChildren<DORNEMEX.CarManager.CarBlender>();



        px.SetModelOffset(model_offset);

        // Add to array for future update propagation.  After this point m_created_car_count must be incremented at all exit points.
        DORNEMEXDebug.Assert(m_rco.Count == car_idx);
        m_rco.Add(rt_objs);

        m_skid_master.AddCar(car_idx);


        // Cars are disabled as soon as they are constructed.
        rt_objs.SetEnabled(false);

        return px;
    }



    /// <summary>
    /// Wheel slots 0 to 3 are left front, right front, left rear and right rear. Particles and
    /// engine smoke are skipped while paused and for cars without a PxObject.
    /// </summary>
    private void update_single_whatever(WheelArray wa, PhysType.LCarPacket cp, int i)
    {
        wa.UpdateWheelPacket(0, ref cp.wheel_lf, cp.alpha, cp.filth);
        wa.UpdateWheelPacket(1, ref cp.wheel_rf, cp.alpha, cp.filth);
        wa.UpdateWheelPacket(2, ref cp.wheel_lr, cp.alpha, cp.filth);
        wa.UpdateWheelPacket(3, ref cp.wheel_rr, cp.alpha, cp.filth);

        UnityEngine.Transform xf = m_rco[i].xf;
        if (!m_pause.IsPaused() && m_rco[i].HasPX())
        {
            UnityEngine.Rigidbody rb = m_rco[i].px.GetRigidBody();
            wa.GenerateParticles(m_tiresmoke, m_grassthrower, rb, xf, cp, i);



            // Either engine flag on its own is enough to show engine smoke.
            bool has_bad_engine = (cp.status_flags & (PhysType.CarStatusFlags.ENGINE_FC_0 | PhysType.CarStatusFlags.ENGINE_FC_1)) != 0;
            m_rco[i].smoke_controller.NotifyUpdate(has_bad_engine);
        }
    }




    private void update_wheel_positions_and_efx()
    {
        for (int i = 0; i < m_rco.Count; ++i)
        {
            if (m_rco[i].wa != null)
            {
                update_single_whatever(m_rco[i].wa, m_rco[i].cp, i);
            }
        }
    }


    private void update_cars_participation()
    {
        for (int i = 0; i < m_rco.Count; ++i)
        {
            RuntimeCarObjects rtco = m_rco[i];
            bool enabled = (rtco.cp.status_flags & CarStatusFlags.PARTICIPATING) == CarStatusFlags.PARTICIPATING;
            rtco.SetEnabled(enabled);
        }
    }



    /// <summary>
    /// Queued notifications from the previous mode are dropped. Packets, effects and participation
    /// are refreshed at once instead of waiting for the next Update.
    /// </summary>
    private void notify_restart_new_race_mode(RaceMode rm)
    {
        m_contact_q.Clear();
        m_trigger_q.Clear();

        grab_car_packets();
        update_wheel_positions_and_efx();
        update_cars_participation();
    }


    // Do the actual calls through client that we deferred until the fixup phase.
    private void do_phys_collision_callbacks()
    {
        // Count is re-read on every pass, so a callback that queues another contact has it
        // delivered in the same pass.
        for (int i = 0; i < m_contact_q.Count; ++i)
        {
            m_pxclient.NotifyContact(m_contact_q[i].user, m_contact_q[i].impulse, m_contact_q[i].position, m_contact_q[i].surface_type, m_contact_q[i].other);
        }

        m_contact_q.Clear();



        for (int i = 0; i < m_trigger_q.Count; ++i)
        {
            m_pxclient.NotifyTrigger(m_trigger_q[i].user, m_trigger_q[i].surface_type);
        }

        m_trigger_q.Clear();


        // Notify that collision callbacks are done.
        PhysDLL.PhysTaskNotifyCollisionCallbacksAreComplete();
    }


    private void update_px_object_state()
    {
        // Update the PxObject adapters
        for (int i = 0; i < m_rco.Count; ++i)
        {
            if (m_rco[i].HasPX())
            {
                m_rco[i].px.UpdatePXObject(m_pxclient);
            }
        }



        // Notify that we're done with pre-callback stuff.
        if (!m_pause.IsPaused())
        {
            PhysDLL.PhysTaskNotifyPhysicsUpdateIsComplete();
        }
    }



    /// <summary>
    /// Listeners for a car fire right after that car's packet is fetched, before later cars are
    /// fetched.
    /// </summary>
    private void grab_car_packets()
    {
        for (int i = 0; i < m_rco.Count; ++i)
        {
            PhysDLL.LMPhysicsGetCarPacket(m_rco[i].cp, i);
            if (m_rco[i].new_packet_notify_event != null) { m_rco[i].new_packet_notify_event(m_rco[i].cp); }
        }
    }

    private void update_car_damage()
    {
        for (int i = 0; i < m_rco.Count; ++i)
        {
            if (m_rco[i].blender != null) { m_rco[i].blender.DamageFixedUpdate(); }
        }
    }

    private void update_car_blends()
    {
        for (int i = 0; i < m_rco.Count; ++i)
        {
            if (m_rco[i].blender != null) { m_rco[i].blender.BlendsUpdate(m_rco[i].cp); }
        }
    }



    private void update_sounds()
    {
        int focus_car_idx;
        bool in_car_allowed, is_focus_car_cockpit_visible;


        // With more than one viewport there is no focus car. An index of -1 matches no car, and
        // in-car sound is off.
        if (m_gm.GetCurrentViewportCount() <= 1)
        {
            CamTypeProperties ctp = m_gm.GetCameraProperties(0);
            focus_car_idx = m_gm.GetFocusCar(0);
            in_car_allowed = ctp.IsInCarCameraForSound();
            is_focus_car_cockpit_visible = ctp.IsFocusCarCockpitVisible();
        }
        else
        {
            focus_car_idx = -1;
            in_car_allowed = false;
            is_focus_car_cockpit_visible = false;
        }




        for (int i = 0; i < m_rco.Count; ++i)
        {
            // Keyed on PxObject, so ghost cars never play sound.
            if (m_rco[i].HasSoundControllers())
            {
                PhysType.LCarPacket cp = m_rco[i].cp;

                bool is_focus_car = (i == focus_car_idx);
                bool should_we_mute_cockpit_sounds = is_focus_car && is_focus_car_cockpit_visible;
                bool has_bad_engine = (cp.status_flags & PhysType.CarStatusFlags.ENGINE_BROKEN) != 0;
                bool has_bad_tranny = (cp.status_flags & PhysType.CarStatusFlags.TRANNY_BROKEN) != 0;


                m_rco[i].esc.UpdateState(is_focus_car, in_car_allowed, has_bad_engine, should_we_mute_cockpit_sounds, cp);
                if (m_rco[i].tsc != null) { m_rco[i].tsc.UpdateState(is_focus_car, in_car_allowed, cp); }
                m_rco[i].tmsc.UpdateState(is_focus_car, cp);
                m_rco[i].msc.UpdateState(is_focus_car, in_car_allowed, has_bad_tranny, i, cp);
            }
        }

    }





    private static void set_transform_with_lframe(UnityEngine.Transform xf, LFrame f)
    {
        xf.SetPositionAndRotation(f.pos.Convert(), f.q.Convert());
    }


    /// <summary>
    /// In playback every car is driven from its packet. Live cars with a PxObject are left to Unity
    /// physics, and only their body mesh follows model_f.
    /// </summary>
    private void update_car_transforms()
    {
        bool update_physics = m_replay.IsPlaybackMode();

        for (int i = 0; i < m_rco.Count; ++i)
        {
            if (update_physics || !m_rco[i].HasPX())
            {
                set_transform_with_lframe(m_rco[i].xf, m_rco[i].cp.rigidbody_f);
                m_rco[i].rb.velocity = m_rco[i].cp.velocity.Convert();
            }

            set_transform_with_lframe(m_rco[i].gfx_xf, m_rco[i].cp.model_f);
        }


        // Pushes the transforms just written into the colliders before anything queries or
        // simulates.
        UnityEngine.Physics.SyncTransforms();
    }





    /// <summary>
    /// Does nothing unless PreEnable found a DORNEMEXTireSkidOverride in the scene.
    /// </summary>
    private void override_particles()
    {
        if (m_skid_override != null)
        {
            if (m_tiresmoke != null) { m_tiresmoke.SetParticleOverrides(m_skid_override); }
            if (m_grassthrower != null) { m_grassthrower.SetParticleOverrides(m_skid_override); }
        }
    }



    // Public API
    // The calling object must manage serialization semantics currently.

    // Only to be instantiated from NotifyAwake
    public DORNEMEXPhysXProvider() { m_pause = new DORNEMEXPauseController(); m_replay = new DORNEMEXReplayController(); g_global = this; }


    // Cars can only be created after this call.
    public void InitCollisionData(CarCollisionSetupData c) { m_colldata = c; }
    public void SetCarGOC(ICarGraphicalObjectCreator goc) { m_cargoc = goc; }


    // Call this from your ::OnDestroy()
    public void Destroy()
    {
        m_skid_master.Destroy();
        m_pause.Destroy();
        m_replay.Destroy();

        if (m_colldata != null) { m_colldata.Destroy(); m_colldata = null; }

        g_global = null;
    }


    // Used to instantiate data in the gamecore.
    public void PreEnable()
    {
        var factory = DORNEMEXPhysicsPrefabWarehouse.GetGlobal();

        var tireskid_settings = factory.InstantiateDefaultTireSkidSettings();
        m_skid_override = UnityEngine.Object.FindObjectOfType<DORNEMEXTireSkidOverride>();
        if (m_skid_override != null) { m_skid_override.OverrideTireSkidSettings(tireskid_settings); }

        m_skid_master = DORNEMEX.SkidMaster.CreateSkidMaster();
        m_skid_master.Initialize(tireskid_settings);
    }


    /// <summary>
    /// NotifyAwake must come first, since it creates m_root_runtime_tree. m_enabled is set last,
    /// and until then NotifyFixedUpdate and NotifyUpdate return at once.
    /// </summary>
    public void Enable()
    {
        var factory = DORNEMEXPhysicsPrefabWarehouse.GetGlobal();
        m_tiresmoke = factory.InstantiateTireSmokeController(m_root_runtime_tree.transform);
        m_grassthrower = factory.InstantiateGrassThrowerController(m_root_runtime_tree.transform);

        override_particles();

        m_enabled = true;
    }


    public void OverrideParticles() { override_particles(); }



    public UnityEngine.GameObject GetCarGameObject(int car_idx) { return m_rco[car_idx].root_gameobject; }
    public UnityEngine.Transform GetCarTransform(int car_idx) { return m_rco[car_idx].xf; }


    public UnityEngine.Rigidbody GetRigidBody(int car_idx)
    {
        DORNEMEXDebug.Assert(m_rco[car_idx].rb != null);
        return m_rco[car_idx].rb;
    }


    public LCarPacket GetCarPacket(int car_idx) { return m_rco[car_idx].cp; }



    public int GetCarPlace(int car_idx) { return m_rco[car_idx].cp.place; }


    public float GetWheelAV(int car_idx, int wheel_idx) { return m_rco[car_idx].wa.GetWheelAV(wheel_idx); }


    public float GetCrowdPleasingFactor(int car_idx) { return m_rco[car_idx].wa.GetCrowdPleasingFactor(); }



    public bool IsCarOperatingControls(int car_idx)
    {
        var cp = m_rco[car_idx].cp;
        // Half throttle or more, or steering beyond 0.2 either way, counts as operating.
        return (cp.throttle >= 0.5f || DORNEMEXMath.Abs(cp.steering) > 0.2f);
    }



    public bool IsCarEnabled(int car_idx)
    {
        return m_rco[car_idx].IsEnabled();   
    }


    public bool AreSkidsAllowed() { return m_replay.SkidsAllowed(); }



    // Car is engaged in a significant behavior *for the workbench app*
    // This is used to evaluate whether we should show the camera.
    // This is not necessarily enough to disqualify mid-race, but is a subset of that.
    public bool IsCarEngaged(int car_idx)
    {
        var cp = m_rco[car_idx].cp;

        // Any one condition is enough. Outside RM_RACE a car is always engaged.
        if (cp.throttle >= 0.5f)                             { return true; }
        if (DORNEMEXMath.Abs(cp.speed) >= 2.2222223f)             { return true; }
        if (cp.cur_lap >= 2)                                 { return true; }
        if (PhysDLL.GetRaceMode() != RaceMode.RM_RACE)       { return true; }

        return false;
    }



    // This function is used to determine if a car should leave the race for driving backwards.
    public bool ShouldPlayerDisconnectForDrivingBackwards(int car_idx)
    {
        return ((m_rco[car_idx].cp.status_flags & CarStatusFlags.DRIVING_BACKWARD) != 0);
    }



    public UnityEngine.GameObject GetRootRuntimeTree()
    {
        DORNEMEXDebug.Assert(m_root_runtime_tree != null);
        return m_root_runtime_tree;
    }



    // Callbacks should call this function to eradicate the existence of a callback from that object.
    public void RemovePendingNotificationsForRigidbody(IntPtr user)
    {
        m_contact_q.RemoveAll(o => { return o.user == user; });
        m_trigger_q.RemoveAll(o => { return o.user == user; });
    }




    // The runtime collision callbacks are aggregated into this queue.
    // They are actually called from within the context of NotifyFixedUpdate.
    // This avoids an issue where a callback enables or disables itself, or another physics object,
    // for example
    public void QueueCollision(CachedContactNotification c)
    {
        // Entries are dropped rather than added once Capacity is reached. This way the list never
        // grows past the 128 set in NotifyAwake.
        if (m_contact_q.Count >= m_contact_q.Capacity)
        {
            return;
        }

        m_contact_q.Add(c);
    }


    // see comments on QueueCollision for general purpose.
    public void QueueTrigger(CachedTriggerNotification c)
    {
        if (m_trigger_q.Count >= m_trigger_q.Capacity)
        {
            return;
        }

        m_trigger_q.Add(c);
    }



    /// <summary>
    /// Must run before PreEnable, Enable and any queueing, since it creates the lists and the
    /// runtime root.
    /// </summary>
    public void NotifyAwake(DORNEMEXGameMaster gm)
    {
        m_gm = gm;
        m_created_car_count = 0;

        // These limits should never be reached; the queues drop entries beyond them.
        m_rco = new List<RuntimeCarObjects>(64);
        m_contact_q = new List<CachedContactNotification>(128);
        m_trigger_q = new List<CachedTriggerNotification>(128);


        m_root_runtime_tree = new UnityEngine.GameObject("PxRuntime");
        UnityEngine.GameObject ts_go = UnityEngine.GameObject.Find("TrackSupport");

        // Without a TrackSupport object, the runtime root stays at the scene root.
        if (ts_go) { m_root_runtime_tree.transform.SetParent(ts_go.transform); }


        m_gm.RestartNewRaceModeEvent += notify_restart_new_race_mode;
        m_replay.NotifyAwake();
    }




    private void finish_dornemex_physics_tick()
    {
        if (!m_replay.IsPlaybackMode())
        {
            update_px_object_state();
            update_car_damage();


            // Fire off replay events
            if (!m_pause.IsPaused())
            {
                // Pairs with BeginTick in do_fixed_update. Both run only when not in playback and
                // not paused, and the pause state is fixed earlier in the same tick.
                int live_packets_recorded = PhysDLL.PhysTaskPXSectionA_EndTick();
                m_replay.NotifyFixedUpdate(live_packets_recorded);
            }
        }
    }


    private void do_fixed_update()
    {
        // Basic job of this update is to harvest all the packets relevant for this frame,
        // and get them into the gameobjects.  We finally call PhysTaskNotifyPhysicsUpdateComplete()
        // for most cases, which causes async mesh data to be picked up over time.



        // This must be called once per tick in FixedUpdate to get the packets out.
        PhysDLL.LMPhysicsUpdate();







        // Must come after LMPhysicsUpdate and before every pause check in this tick.
        m_pause.UpdatePauseStatus();


        // To utilitize both Unity Physics and our own PX simulation properly, we need to perform pre-update tasks
        // that take them out of sync.  SyncTransforms through Simulate, and running the DORNEMEX Physics tasks.
        if (!m_replay.IsPlaybackMode())
        {
            if (!m_pause.IsPaused())
            {
                // This does packethistory stuff.
                PhysDLL.PhysTaskPXSectionA_BeginTick();
                PhysDLL.PhysTaskPXSectionB();
            }
        }
        else // Replay currently handled synchronously.
        {
            // A highlight shuttle may need several replay packets within one fixed step.
            do
            {
                int live_packets_recorded = PhysDLL.PhysTaskPXUpdateReplay();
                m_replay.NotifyFixedUpdate(live_packets_recorded);
            }
            while (m_replay.DidHighlightShuttle());
        }


        // Only if we're not paused should we sync transforms and run the debug physics.
        if (!m_pause.IsPaused())
        {
            UnityEngine.Physics.SyncTransforms();
            // Unity is stepped by hand here with the fixed step. The queued callbacks are then
            // delivered after it, so contacts raised during this step are included.
            UnityEngine.Physics.Simulate(UnityEngine.Time.fixedDeltaTime);


            do_phys_collision_callbacks();
        }



        // Consequences of DORNEMEX Physics updates.
        finish_dornemex_physics_tick();
    }



    private void do_update()
    {
        // Get packets
        grab_car_packets();


        // Make sure that objects' physics states are propagated.
        update_car_transforms();


        // Update participation
        update_cars_participation();


        // Update sounds.
        // This must not depend on physics being paused because the normal workflow of this includes cars getting paused
        // but the sounds being played until they are done.
        update_sounds();


        // Replay-specific corrections step.
        if (m_replay.IsPlaybackMode()) { m_replay.NotifyUpdate(); }


        // Blend stuff.  THis can be paused independently from physics so we should do it after synchronizing with the gameobjects.
        update_car_blends();


        // Egregiously complicated particle update path.
        update_wheel_positions_and_efx();
        m_skid_master.UpdateSkids();
    }



    // NHostData was an older form of communication used with gamecore as an external entity.
    // This was adapted to the Unity workflow.

    public void NotifyFixedUpdate()
    {
        if (!m_enabled) { return; }
        do_fixed_update();
    }


    public void NotifyUpdate()
    {
        if (!m_enabled) { return; }
        do_update();
    }



    public delegate void NewCarPacketNotification_f(LCarPacket p);

    /// <summary>
    /// The car must already exist; idx is checked only by the debug assert.
    /// </summary>
    public void AddNewCarPacketNotification(int idx, NewCarPacketNotification_f f)
    {
        DORNEMEXDebug.Assert(idx < m_rco.Count);
        m_rco[idx].new_packet_notify_event += f;
    }


    public static DORNEMEXPhysXProvider GetGlobal()
    {
        DORNEMEXDebug.Assert(g_global != null);
        return g_global;
    }


    private static bool ShouldAddPlayerCarPhysicsDash() { return false; }


    // Structure of data that is tied to a car index.
    private class RuntimeCarObjects
    {
        private bool m_enabled;

        public LCarPacket cp;
        public UnityEngine.GameObject root_gameobject;
        public PxObject px;
        public WheelArray wa;
        public DORNEMEX.CarManager.CarBlender blender;
        public DORNEMEXEngineSoundController esc;
        public DORNEMEXEngineSmokeController smoke_controller;
        public DORNEMEXTireSoundController tsc;
        public DORNEMEXTransmissionSoundController tmsc;
        public DORNEMEXMiscSoundController msc;
        public DORNEMEXWallScrapeClient wsc;
        public NewCarPacketNotification_f new_packet_notify_event;

        // These transforms are intended to be attached to the simulated car's body.
        public UnityEngine.Rigidbody rb;
        public UnityEngine.Transform xf;
        public UnityEngine.Transform gfx_xf; // Car body mesh.


        public RuntimeCarObjects()
        {
            cp = new LCarPacket();
            px = null;
            wa = null;
            blender = null;
            esc = null;
            smoke_controller = null;
            tsc = null;
            tmsc = null;
            msc = null;
            rb = null;
            xf = null;
            gfx_xf = null;
            m_enabled = true;
        }

        public bool HasPX() { return px != null; }
        public bool HasSoundControllers() { return px != null; }

        // This suite of functions is to make vehicles that should not participate in the race
        // anymore from getting in people's way.
        public void SetEnabled(bool e)
        {
            // This only acts on a change of state, so repeated calls each frame cost nothing.
            if (e != m_enabled)
            {
                if (px != null) { px.SetEnabled(e); }

                if (rb != null)
                {
                    // The mode is reset to Discrete before the kinematic switch. With
                    // ShouldEnableContinuousCollisionDetection false, it stays Discrete.
                    rb.collisionDetectionMode = UnityEngine.CollisionDetectionMode.Discrete;
                    rb.isKinematic = !e;

                    if (ShouldEnableContinuousCollisionDetection() && !rb.isKinematic)
                    {
                        rb.collisionDetectionMode = UnityEngine.CollisionDetectionMode.Continuous;
                    }
                }

                if (wa != null) { wa.SetEnabled(e); }

                bool mute = !e;
                if (esc != null) { esc.Mute(mute); }
                if (tsc != null) { tsc.Mute(mute); }
                if (tmsc != null) { tmsc.Mute(mute); }
                if (msc != null) { msc.Mute(mute); }

                m_enabled = e;
            }
        }

        public bool IsEnabled() { return m_enabled; }
    }




    public struct CachedContactNotification
    {
        public IntPtr user;
        public Point3D impulse;
        public Point3D position;
        public SurfaceType surface_type;
        public IntPtr other;
    }

    public struct CachedTriggerNotification
    {
        public IntPtr user;
        public SurfaceType surface_type;
    }
}
