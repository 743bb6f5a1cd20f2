/*
 * Drives per-frame visibility and hood rendering for the player's car on top of the CarInstance on
 * the same object. Each Update it looks up the player's viewport and camera type. Cockpit, shell
 * and wheels are then shown or hidden from those camera properties and from the visibility
 * requests, which must all be true. In cockpit views the hood and flap submeshes are drawn
 * separately with Graphics.DrawMesh. When the camera produces motion vectors, a command buffer
 * re-renders them into the motion-vector target using the hood transform saved the frame before.
 * SetCockpit must supply the cockpit object before Start's coroutine toggles it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Overlay;
using RaceCameras;
using UnityEngine;
using UnityEngine.Rendering;
using DORNEMEX.Utility;
using DORNEMEX.Types;

namespace DORNEMEX.CarManager
{
    /////////////////////////////////////////////////
    // Behavior on the player's car.
    /////////////////////////////////////////////////
    public class CarInstancePlayer : MonoBehaviour
    {
        /// <summary>
        /// Each value is one system that can veto the car's visibility. MAX sizes the request
        /// array.
        /// </summary>
        public enum VIS_REQUESTOR
        {
            PIT_ANIM = 0,
            MAX
        }

        int m_hood_submesh = -1;
        int m_flap_submesh = -1;
        int m_car_number = -1;
        /// <summary>
        /// One flag per requestor, all true after Start. A single false hides cockpit, shell and
        /// wheels.
        /// </summary>
        bool[] m_vis_requests;
        const string CMD_BUFFER_NAME = "Hood Motion Vectors";
        const int MOTION_VECTOR_PASS = 0;

        Rigidbody m_rbody;
        NetAnimController m_net_anim;
        GameObject m_cockpit;
        /// <summary>
        /// Set only once a LODGroup has been found, so cars without one repeat the search on every
        /// set_shell_vis call.
        /// </summary>
        bool m_found_hood_components = false;
        CarBlender m_car_blender;
        Mesh m_hood_mesh;
        Material m_hood_mat;
        Mesh m_flap_mesh;
        Material m_flap_mat;
        CarBlender.CarPropertyBlockHandler m_hood_pbh;
        /// <summary>
        /// Object-to-world matrix saved at the end of each update_vis_for_viewport call and used as
        /// last frame's transform for hood motion vectors.
        /// </summary>
        Matrix4x4 m_hood_previous_xform;
        CommandBuffer m_hood_motion_vector_commands;
        Transform m_transform;
        DORNEMEXEngineSoundController m_engine_sounds;
        DORNEMEXTransmissionSoundController m_trans_sounds;
        CarInstance m_ci;

        LODGroup m_lod_group = null;
        GameObject[] m_lod_objs = null;

        public void SetCockpit(GameObject o)
        {
            m_cockpit = o;
            m_net_anim = m_cockpit.GetComponentInChildren<NetAnimController>(true);
        }

        public void SetVisibility(VIS_REQUESTOR r, bool vis)
        {
            // The array is created in Start, so this call depends on Start having run.
            m_vis_requests[(int)r] = vis;
        }

        public void MuteEngine(bool mute)
        {
            if (m_engine_sounds != null)
            {
                m_engine_sounds.Mute(mute);
            }
        }

        public void MuteTransmission(bool mute)
        {
            if (m_trans_sounds != null)
            {
                m_trans_sounds.Mute(mute);
            }
        }

        public void SetCarNumber(int c)
        {
            m_car_number = c;
        }

        IEnumerator Start()
        {
            m_ci = gameObject.GetComponent<CarInstance>();
            m_vis_requests = new bool[(int)VIS_REQUESTOR.MAX];
            for (int i = 0; i < m_vis_requests.Length; ++i)
            {
                m_vis_requests[i] = true;
            }
            m_transform = transform;
            // The rigidbody and sound controllers are looked up in parent objects, while
            // CarInstance must sit on this same object.
            m_rbody = GetComponentInParent<Rigidbody>();
            m_found_hood_components = false;
            m_engine_sounds = GetComponentInParent<DORNEMEXEngineSoundController>();
            m_trans_sounds = GetComponentInParent<DORNEMEXTransmissionSoundController>();
            // Give a few frames for everything to propagate.
            yield return null;
            // Turning the cockpit on for one frame before turning it off lets its children
            // initialise while active. From then on Update decides visibility.
            set_cockpit_vis(true);
            yield return null;
            set_cockpit_vis(false);
        }

        void Update()
        {
            DORNEMEXGameMaster m = DORNEMEXGameMaster.TryGlobal();
            if (m != null)
            {
                // The player index is found from the car number that SetCarNumber stores, and the
                // default viewport and camera properties are found from that index.
                int vp = OverlayHelper.GetDefaultViewportForPlayer(m.GetPlayerIndex(m_car_number));
                update_vis_for_viewport(vp, m.GetCameraProperties(vp));
            }
            if (m_net_anim != null && m_rbody != null)
            {
                // Passes the car's speed to the cockpit animation controller that SetCockpit
                // found.
                m_net_anim.SetSpeed(m_rbody.velocity.magnitude);
            }
        }

        void find_hood_components()
        {
            m_lod_group = GetComponentInChildren<LODGroup>();
            if (m_lod_group != null)
            {
                Transform lodTrans = m_lod_group.transform;
                int count = lodTrans.childCount;
                // Caches the LOD child objects so set_shell_vis can activate and deactivate them
                // without walking the hierarchy each frame.
                m_lod_objs = new GameObject[count];
                for (int i = 0; i < count; ++i)
                {
                    m_lod_objs[i] = lodTrans.GetChild(i).gameObject;
                }
                m_hood_mesh = m_ci.GetHoodSubmesh(out m_hood_submesh, out m_hood_mat);
                m_flap_mesh = m_ci.SearchForFlapSubmesh(out m_flap_submesh, out m_flap_mat);
                m_car_blender = m_ci.GetCarBlender();
                // The hood is drawn with the LOD0 property block so it shares the body's current
                // car properties.
                m_hood_pbh = m_car_blender.GetCarPropertyBlockHandler(CarLOD.LOD0);

                m_hood_motion_vector_commands = new CommandBuffer();
                m_hood_motion_vector_commands.name = CMD_BUFFER_NAME;

                m_found_hood_components = true;
            }
        }

        void set_cockpit_vis(bool vis)
        {
            m_cockpit.SetActive(vis);
        }

        void set_shell_vis(bool vis)
        {
            if (!m_found_hood_components)
            {
                find_hood_components();
            }

            // turn of/on LOD bearing objects
            if (m_lod_group != null)
            {
                // The LODGroup is disabled together with its children, so it cannot switch LOD
                // levels while the shell is hidden.
                m_lod_group.enabled = vis;

                if (m_lod_objs != null)
                {
                    for (int i = 0; i < m_lod_objs.Length; ++i)
                    {
                        m_lod_objs[i].SetActive(vis);
                    }
                }
            }
            else
            {
                // shouldn't be needed but keep as failsafe for non LOD cars
                int count = transform.childCount;
                for (int i = 0; i < count; ++i)
                {
                    GameObject o = transform.GetChild(i).gameObject;
                    // Children whose names contain "Cockpit" or "Mirror" are left alone, since
                    // cockpit visibility is handled separately.
                    if (!o.name.Contains("Cockpit") && !o.name.Contains("Mirror"))
                    {
                        Renderer[] renderers = o.GetComponentsInChildren<Renderer>(true);
                        foreach (Renderer r in renderers)
                        {
                            r.enabled = vis;
                        }
                    }
                }
            }

            // needs to be handled manually because it gets deactivated when hood does
            MeshRenderer custom_driver_name = m_ci.GetCustomDriverNameRenderer();
            if (custom_driver_name != null)
            {
                // Uses the renderer that was registered on CarInstance through
                // SetCustomDriverNameRenderer.
                custom_driver_name.enabled = vis;
            }
        }

        void set_wheels_vis(bool vis)
        {
            DORNEMEXWheelDrawer.SetWheelsVisible(vis, m_car_number);
        }

        bool is_visible()
        {
            for (int i = 0; i < m_vis_requests.Length; ++i)
            {
                if (!m_vis_requests[i])
                {
                    return false;
                }
            }
            return true;
        }

        void draw_hood(Camera cam)
        {
            // Without the mesh, material or a valid submesh index nothing is drawn, not even the
            // flaps.
            if (m_hood_mesh == null || m_hood_mat == null || m_hood_submesh < 0)
            {
                return;
            }
            // Draw hood
            Matrix4x4 mtx = m_transform.localToWorldMatrix;
            // Layer 10 with a null camera queues the hood for every camera this frame. The flaps
            // use the same matrix and property block.
            Graphics.DrawMesh(m_hood_mesh, mtx, m_hood_mat, 10, null, m_hood_submesh, m_hood_pbh.pblock);
            // Flaps
            if (m_flap_mesh != null)
            {
                Graphics.DrawMesh(m_flap_mesh, mtx, m_flap_mat, 10, null, m_flap_submesh, m_hood_pbh.pblock);
            }
            // Bail out early if motion vectors not enabled.
            if ((cam.depthTextureMode & DepthTextureMode.MotionVectors) == 0)
            {
                return;
            }
            // Modify the car property block handler to properly render out hood motion vectors.
            m_hood_pbh.pblock.SetMatrix("_PreviousM", m_hood_previous_xform);
            m_hood_pbh.pblock.SetMatrix("_NonJitteredVP", GL.GetGPUProjectionMatrix(cam.nonJitteredProjectionMatrix, true) * cam.worldToCameraMatrix);
            m_hood_pbh.pblock.SetMatrix("_PreviousVP", cam.previousViewProjectionMatrix);
            m_hood_motion_vector_commands.Clear();
            // Writes into the camera's motion-vector texture while testing against the camera
            // target's depth.
            m_hood_motion_vector_commands.SetRenderTarget(BuiltinRenderTextureType.MotionVectors, BuiltinRenderTextureType.CameraTarget);
            m_hood_motion_vector_commands.DrawMesh(m_hood_mesh, mtx, m_hood_mat, m_hood_submesh, MOTION_VECTOR_PASS, m_hood_pbh.pblock);
            if (m_flap_mesh != null)
            {
                m_hood_motion_vector_commands.DrawMesh(m_flap_mesh, mtx, m_flap_mat, m_flap_submesh, MOTION_VECTOR_PASS, m_hood_pbh.pblock);
            }
            // The buffer is cleared and rebuilt each frame. update_vis_for_viewport removes it
            // from the camera before the next call, so it is attached only once.
            cam.AddCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_hood_motion_vector_commands);
            // Clean up the property block handler
            m_hood_pbh.pblock.Clear();
            m_car_blender.SetCarProperties(m_hood_pbh);
        }

        void update_vis_for_viewport(int cur_viewport_idx, CamTypeProperties cam_prop)
        {
            // Shake is applied before visibility and drawing, so the hood matrix read below
            // already contains this frame's offset.
            m_ci.ApplyShake();
            bool visible = is_visible();
            set_cockpit_vis(visible && cam_prop.IsFocusCarCockpitVisible());
            set_shell_vis(visible && cam_prop.IsFocusCarShellVisible());
            set_wheels_vis(visible && cam_prop.AreFocusCarWheelsVisible());

            // Handle motion vector commands for render hoods
            Camera cur_cam = BaseMonoSingleton<RaceCameraPackage, RaceCameraPackage>.Instance.GetCamera(cur_viewport_idx);
            if (m_hood_motion_vector_commands != null)
            {
                // Detaches last frame's buffer. draw_hood attaches it again only if the hood is
                // drawn this frame.
                cur_cam.RemoveCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_hood_motion_vector_commands);
            }
            // The hood is drawn only under the same condition that shows the cockpit.
            if (visible && cam_prop.IsFocusCarCockpitVisible())
            {
                draw_hood(cur_cam);
            }
            // Saved after drawing, so next frame's _PreviousM holds this frame's transform.
            m_hood_previous_xform = m_transform.localToWorldMatrix;
        }
    }
}
