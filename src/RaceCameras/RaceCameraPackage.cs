using System;
using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.Types;
using UnityEngine;

namespace RaceCameras
{
    /// <summary>
    /// The cameras that draw the race, one per viewport. Another camera can take over a
    /// viewport for a while (a cut scene, the pit animation); whoever holds the camera of a
    /// viewport hears of each change through CameraObjectChangedEvent.
    /// </summary>
    public class RaceCameraPackage : BaseMonoSingleton<RaceCameraPackage, RaceCameraPackage>
    {
        /// <summary>
        /// Override slots beyond the viewport numbers. eCSD is the cut scene director, which
        /// takes the first viewport.
        /// </summary>
        public enum OVSlot
        {
            eCSD = 16
        }

        public class Configuration
        {
            public FogSettings fog_settings;
            public int camera_package_idx;
            public bool is_night;
            public CamTypeProperties vp0_camera_props;
        }

        /// <summary>
        /// viewport, the camera it had, the camera it has now.
        /// </summary>
        public event Action<int, Camera, Camera> CameraObjectChangedEvent = delegate { };

        [SerializeField] private Camera[] m_cameras = new Camera[0];
        [SerializeField] private float m_slam_amount = 0.02f;

        private VIEW_MODE m_mode = VIEW_MODE.SINGLE;
        private Dictionary<int, Camera> m_overrides = new Dictionary<int, Camera>();
        private Dictionary<int, Transform> m_parent_overrides = new Dictionary<int, Transform>();
        private Configuration m_configuration = new Configuration();

        private static int slot_viewport(int slot)
        {
            return slot == (int)OVSlot.eCSD ? 0 : slot;
        }

        private Camera own_camera(int viewport)
        {
            return (m_cameras != null && viewport >= 0 && viewport < m_cameras.Length) ? m_cameras[viewport] : null;
        }

        /// <summary>
        /// The camera drawing the viewport now: the override of the viewport, else the cut scene
        /// override for the first viewport, else the package's own.
        /// </summary>
        public Camera GetCamera(int viewport)
        {
            Camera cam;
            if (m_overrides.TryGetValue(viewport, out cam)) return cam;
            if (viewport == 0 && m_overrides.TryGetValue((int)OVSlot.eCSD, out cam)) return cam;
            return own_camera(viewport);
        }

        /// <summary>
        /// The package's own camera of the first viewport, whatever overrides it.
        /// </summary>
        public Camera GetBuiltinVP1Camera()
        {
            return own_camera(0);
        }

        public bool IsUsingOverride(int viewport)
        {
            return GetCamera(viewport) != own_camera(viewport);
        }

        public bool IsUsingOverride(OVSlot slot)
        {
            return m_overrides.ContainsKey((int)slot);
        }

        public void BeginOverrideCamera(int slot, Camera cam)
        {
            int viewport = slot_viewport(slot);
            Camera old_cam = GetCamera(viewport);
            m_overrides[slot] = cam;
            switch_cameras(viewport, old_cam);
        }

        public void BeginOverrideCamera(OVSlot slot, Camera cam)
        {
            BeginOverrideCamera((int)slot, cam);
        }

        /// <summary>
        /// Ends the override only if cam still holds the slot.
        /// </summary>
        public void EndOverrideCamera(int slot, Camera cam)
        {
            Camera cur;
            if (!m_overrides.TryGetValue(slot, out cur) || cur != cam) return;
            int viewport = slot_viewport(slot);
            Camera old_cam = GetCamera(viewport);
            m_overrides.Remove(slot);
            switch_cameras(viewport, old_cam);
        }

        public void EndOverrideCamera(OVSlot slot, Camera cam)
        {
            EndOverrideCamera((int)slot, cam);
        }

        private void switch_cameras(int viewport, Camera old_cam)
        {
            Camera new_cam = GetCamera(viewport);
            if (old_cam == new_cam) return;
            if (old_cam != null) old_cam.enabled = false;
            if (new_cam != null) new_cam.enabled = true;
            CameraObjectChangedEvent(viewport, old_cam, new_cam);
        }

        /// <summary>
        /// Hangs the viewport's own camera under parent, at parent's pose, until the matching End.
        /// </summary>
        public void BeginOverrideParentTransform(int viewport, Transform parent)
        {
            Camera cam = own_camera(viewport);
            if (cam == null) return;
            if (!m_parent_overrides.ContainsKey(viewport)) {
                m_parent_overrides[viewport] = cam.transform.parent;
            }
            cam.transform.SetParent(parent, false);
            cam.transform.localPosition = Vector3.zero;
            cam.transform.localRotation = Quaternion.identity;
        }

        public void EndOverrideParentTransform(int viewport)
        {
            Transform old_parent;
            Camera cam = own_camera(viewport);
            if (cam == null || !m_parent_overrides.TryGetValue(viewport, out old_parent)) return;
            m_parent_overrides.Remove(viewport);
            cam.transform.SetParent(old_parent, false);
        }

        public VIEW_MODE GetMode()
        {
            return m_mode;
        }

        /// <summary>
        /// SPLIT gives each viewport's camera its half of the screen, top first; the other modes
        /// draw the first camera over the whole screen.
        /// </summary>
        public void SetMode(VIEW_MODE mode)
        {
            m_mode = mode;
            int n = m_cameras == null ? 0 : m_cameras.Length;
            for (int i = 0; i < n; ++i) {
                Camera cam = m_cameras[i];
                if (cam == null) continue;
                if (mode == VIEW_MODE.SPLIT && n > 1) {
                    float h = 1.0f / n;
                    cam.rect = new Rect(0.0f, 1.0f - h * (i + 1), 1.0f, h);
                    cam.enabled = !IsUsingOverride(i);
                } else {
                    cam.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
                    cam.enabled = i == 0 && !IsUsingOverride(0);
                }
            }
        }

        public void Configure(Configuration configuration)
        {
            m_configuration = configuration;
        }

        /// <summary>
        /// Shakes the viewport's camera a little, as when the car slams into something.
        /// </summary>
        public void ApplySlamEffectToTransform(int viewport)
        {
            Camera cam = own_camera(viewport);
            if (cam == null) return;
            cam.transform.position += UnityEngine.Random.insideUnitSphere * m_slam_amount;
        }
    }
}
