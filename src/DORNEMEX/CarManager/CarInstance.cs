/*
 * Gives each car in the scene its paint, chassis, damage, transparency and shake behaviour, keyed
 * by the car index that SetIndex stores. SetIndex has to run before Start, because Start uses that
 * index to register for physics packets and to look up the car's chassis in CarList. After that
 * the object reacts to external events: physics packets switch clip transparency, pit repairs
 * reset damage on the car's CarBlender, and time-of-day changes re-tint the chassis. Renderers,
 * the CarBlender and the hood submesh are found once and cached. The cached renderers are shared
 * by the submesh search and the transparency toggle.
 */
using UnityEngine;
using DORNEMEX.Utility;
using System.Runtime.CompilerServices;
using DORNEMEX.GameState;
using System;
using DORNEMEX.Types;
using Overlay;
using RaceCameras;
using DORNEMEX.EventData;

namespace DORNEMEX.CarManager
{
	/////////////////////////////////////////////////
	// Base behavior added to all cars.
	/////////////////////////////////////////////////
    public class CarInstance : MonoBehaviour
    {
        const int HOOD_REFLECTIONS_PASS = 0;

        MaterialManager<MeshRenderer> m_mat_manager;
        CarBlender m_cb;

        Renderer[] m_renderers;
        int m_car_idx = -1;
        bool m_use_clip_transparency = false;
        ChassisChanger m_chassis_changer;
        /// <summary>
        /// Upper bound, in local units, on the length of the random offset that ApplyShake adds in
        /// one call.
        /// </summary>
        const float MAX_SHAKE = 0.008f;
        Transform m_xform;
        Material m_hood_mat;
        Mesh m_hood_mesh;
        /// <summary>
        /// Stays -1 until a material whose name starts with "body_hood" is found on the LOD0
        /// renderer.
        /// </summary>
        int m_hood_submesh = -1;
        IChassisInfo m_chassis_info;
        MeshRenderer m_custom_driver_name = null;
        // Used by hood reflections
        public Mesh GetHoodSubmesh(out int submesh_idx, out Material hood_mat)
        {
            // The cache only holds once a mesh has been found. If the search returns null, the
            // next call searches the renderers again.
            if (m_hood_mesh == null)
            {
                m_hood_mesh = search_for_submesh(out m_hood_submesh, out m_hood_mat, "body_hood");
            }
            hood_mat = m_hood_mat;
            submesh_idx = m_hood_submesh;
            return m_hood_mesh;
        }

        public Mesh SearchForFlapSubmesh(out int submesh_idx, out Material flap_mat)
        {
            return search_for_submesh(out submesh_idx, out flap_mat, "flaps");
        }

        /// <summary>
        /// Searches inactive children too, and caches the result so later calls skip the hierarchy
        /// walk.
        /// </summary>
        public CarBlender GetCarBlender()
        {
            if (m_cb == null)
            {
                m_cb = GetComponentInChildren<CarBlender>(true);
            }
            return m_cb;
        }

        public void SetPaintjob(ICarAppearance appearance)
        {
            if (m_mat_manager == null)
            {
                // Created lazily because SetPaintjob may run before Start. OnDestroy relies on
                // this manager to free the materials it creates.
                m_mat_manager = new MaterialManager<MeshRenderer>(this.gameObject);
            }
            if (m_chassis_changer == null)
            {
                m_chassis_changer = GetComponentInChildren<ChassisChanger>(true);
            }
            if (m_chassis_changer != null)
            {
                // Applies the chassis tint for the time of day in effect at this moment. Later
                // changes arrive through update_tod once Start has subscribed.
                m_chassis_changer.ModifyChassis(m_mat_manager, TimeOfDayToggle.GetGlobal().GetCurrentTimeOfDay());
            }
            if (appearance.uniform != null)
            {
                m_mat_manager.SwapTexture("Driver_Suit", appearance.uniform);
            }

            if (appearance.helmet != null)
            {
                m_mat_manager.SwapTexture("Driver_Head", appearance.helmet);
            }

            // DEPRECATED: MatMap is going away.
            m_mat_manager.SwapTexture("Body", appearance.paintjob);
            // Unlike the optional maps below, the paint job and matmap are swapped in without a
            // null check.
            m_mat_manager.SwapTexture("Body", appearance.matmap, "_MatMap");
            if (appearance.combinedmap != null)
            {
                m_mat_manager.SwapTexture("Body", appearance.combinedmap, "_CombinedTex");
            }
            if (appearance.normalmap != null)
            {
                m_mat_manager.SwapTexture("Body", appearance.normalmap, "_BumpMap");
            }

            m_mat_manager.SwapColor("Spoiler", appearance.spoilerColor, "_SpoilerColor");
        }

        public void SetIndex(int idx)
        {
            // Has to be set before Start runs, since Start registers the packet callback and looks
            // up CarList with this index. The default of -1 matches no car.
            m_car_idx = idx;
        }

        public void SetCustomDriverNameRenderer(MeshRenderer r)
        {
            m_custom_driver_name = r;
        }

        public MeshRenderer GetCustomDriverNameRenderer()
        {
            return m_custom_driver_name;
        }

        Renderer[] get_renderers()
        {
            // We need to store these instead of calling them every time we turn on transparency since
            // these iterations can take a long time.
            if (m_renderers == null)
            {
                m_renderers = GetComponentsInChildren<Renderer>(true);
            }
            return m_renderers;
        }

        // Used by hood cam motion blur
        Mesh search_for_submesh(out int result_submesh, out Material result_mat, string mat_prefix)
        {
            Mesh result = null;
            result_submesh = -1;
            result_mat = null;
            // Checks only the first renderer whose name contains "LOD0". The returned index is the
            // material slot, which in Unity is also the submesh index drawn with that material.
            foreach (Renderer r in get_renderers())
            {
                if (r.name.Contains("LOD0") == false)
                {
                    continue;
                }
                Material[] mats = r.sharedMaterials;
                for (int i = 0; i < mats.Length; ++i)
                {
                    Material mat = mats[i];
                    // NOTE: Our materials are named slightly differently between the intermediate and production art.
                    //       To cover both cases we have to do a prefix instead of an equality comparison.
                    if (mat.name.StartsWith(mat_prefix, System.StringComparison.OrdinalIgnoreCase))
                    {
                        // If the renderer has no MeshFilter, the material and index are still
                        // returned while the mesh stays null. Callers such as draw_hood check all
                        // three.
                        result_mat = mat;
                        result_submesh = i;
                        MeshFilter m = r.GetComponent<MeshFilter>();
                        if (m != null)
                        {
                            result = m.sharedMesh;
                        }
                        break;
                    }
                }
                // Reached after the first LOD0 renderer whether or not a material matched, so a
                // miss there returns null and -1.
                break; // Don't need to look through all LODs
            }
            return result;
        }

        void set_transparent(bool b)
        {
            // Packets arrive continually, so this early return keeps the renderer loop and the
            // blender call to real changes of state.
            if (b == m_use_clip_transparency)
            {
                return;
            }

            CarBlender tmp = GetCarBlender();
            Renderer[] renderers = get_renderers();

            m_use_clip_transparency = b;
            foreach (Renderer r in renderers)
            {
                if (r.name == "Shadow_Body")
                {
                    // The baked body shadow is hidden while the car is clip-transparent and shown
                    // again when it becomes opaque.
                    r.enabled = !m_use_clip_transparency;
                }
            }
            if (tmp != null)
            {
                tmp.SetTransparent(m_use_clip_transparency);
                if (m_custom_driver_name != null)
                {
                    // The custom driver-name renderer sits outside the blender's renderers. It is
                    // given the LOD0 property block after the blender has switched, so it fades
                    // together with the body.
                    m_custom_driver_name.SetPropertyBlock(tmp.GetCarPropertyBlockHandler(CarLOD.LOD0).pblock);
                }
            }
        }

        void cb_damage_repaired(int car_idx)
        {
            // The event is raised for every car, so each instance ignores repairs that belong to
            // another index.
            if (car_idx != m_car_idx)
                return;

            CarBlender tmp = GetCarBlender();
            if (tmp != null)
            {
                tmp.ResetDamage();
            }
        }

        void update_tod(TimeOfDay tod)
        {
            // Subscribed in Start only when a ChassisChanger exists. m_mat_manager comes from
            // SetPaintjob.
            m_chassis_changer.ModifyChassis(m_mat_manager, tod);
        }

        void Start()
        {
            DORNEMEXPhysXProvider.GetGlobal().AddNewCarPacketNotification(m_car_idx, notify_new_car_packet);
            m_xform = transform;

            DORNEMEXProviderManager.GetGlobal().GetPitTasksProvider().DamageRepaired += cb_damage_repaired;

            m_chassis_changer = GetComponentInChildren<ChassisChanger>(true);
            if (m_chassis_changer != null)
            {
                TimeOfDayToggle.GetGlobal().TimeOfDayUpdateEvent += update_tod;
            }
            // Resolves the car's appearance through its passport in order to find the chassis.
            // ApplyShake reads that chassis's shake factor.
            ChassisId chassis_id = CarAppearanceManager.GetCarAppearance(CarList.GetGlobal()[m_car_idx].passport.appearance_id).chassis;
            m_chassis_info = ChassisManager.GetChassisInfo(chassis_id);
        }

        public void ApplyShake()
        {
            Settings.Data settings_data = GSProxy.playerState.GetSettingsData();
            Vector3 shake = Vector3.zero;
            if (DORNEMEXPauseController.GetGlobal().IsPaused() == false)
            {
                // Example: speed 80, shakeAmt 1 and shake factor 1 give 80/20000 = 0.004. A random
                // point in the unit sphere is scaled by that, then clamped to MAX_SHAKE (0.008).
                float curShake = DORNEMEXPhysXProvider.GetGlobal().GetRigidBody(m_car_idx).velocity.magnitude *
                                1/20000f * settings_data.shakeAmt * m_chassis_info.miscData.GetCarShakeFactor();
                shake = Vector3.ClampMagnitude(UnityEngine.Random.insideUnitSphere * curShake, MAX_SHAKE);
                // Make sure shake is not positive on y.
                if (shake.y > 0)
                {
                    // Flipping y keeps the vertical part of the shake at zero or below, so the car
                    // is only pushed down.
                    shake.y *= -1;
                }
            }
            // Apply shake to the local position of the given object.
            m_xform.localPosition += shake;
        }

		void OnDestroy()
        {
            m_mat_manager.DestroyMaterials();
        }

        // Player only.
        void notify_new_car_packet(PhysType.LCarPacket p)
        {
            // Any alpha below 1, for example 0.5, turns clip transparency on. Exactly 1 turns it
            // off.
            set_transparent((p.alpha < 1.0f));
        }
    }
}
