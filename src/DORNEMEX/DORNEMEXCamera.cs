/*
 * Adds the game's per-camera state to a Unity camera: post effect settings, command buffers
 * grouped by pipeline event, and callbacks raised around the camera's rendering. Other code
 * registers buffers and callbacks by event. Unity's OnPreRender and OnPostRender hooks raise the
 * PRE_RENDER and POST_RENDER callbacks with the camera and this component. After each render into
 * a target texture, that texture is kept as the previous frame until ResetTemporalEffects clears
 * it. Initialization is lazy: it runs on the first pre-render or post-FX request, and it is what
 * fetches the Camera component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace DORNEMEX
{
    /// <summary>
    /// The points of a camera's frame where the pipeline runs added command buffers.
    /// </summary>
    public enum DORNEMEXPipelineEvent
    {
        ColorSetup,
        CustomMotionVectors,
        DuringAlpha,
        BEFORE_IMAGE_EFFECTS
    }

    public enum DORNEMEXCameraEvent
    {
        PRE_RENDER,
        POST_RENDER
    }

    /// <summary>
    /// The game's part of a camera: its post effects, the command buffers others add to its
    /// frame, callbacks around its rendering, and the last frame it drew.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class DORNEMEXCamera : MonoBehaviour
    {
        [SerializeField] private PostFXSettings m_postfx;

        private Camera m_camera;
        private bool m_initialized;
        private RenderTexture m_previous_frame;
        /// <summary>
        /// Per event, the buffers in the order they were added; a list is created the first time
        /// its event gets a buffer.
        /// </summary>
        private Dictionary<DORNEMEXPipelineEvent, List<CommandBuffer>> m_command_buffers = new Dictionary<DORNEMEXPipelineEvent, List<CommandBuffer>>();
        /// <summary>
        /// One combined delegate per event, so several listeners share a single entry.
        /// </summary>
        private Dictionary<DORNEMEXCameraEvent, Action<Camera, DORNEMEXCamera>> m_callbacks = new Dictionary<DORNEMEXCameraEvent, Action<Camera, DORNEMEXCamera>>();

        /// <summary>
        /// Safe to call repeatedly; only the first call does anything. OnPreRender calls it before
        /// raising callbacks, so the callbacks get a fetched camera.
        /// </summary>
        public void EnsureInitialized()
        {
            if (m_initialized) return;
            m_initialized = true;
            m_camera = GetComponent<Camera>();
            // An asset-less camera still hands out settings rather than null.
            if (m_postfx == null) {
                m_postfx = new PostFXSettings();
            }
        }

        public PostFXSettings GetPostFXSettings()
        {
            EnsureInitialized();
            return m_postfx;
        }

        public void SetPostFXSettings(PostFXSettings settings)
        {
            m_postfx = settings;
        }

        public void AddCommandBuffer(DORNEMEXPipelineEvent e, CommandBuffer cb)
        {
            List<CommandBuffer> l;
            if (!m_command_buffers.TryGetValue(e, out l)) {
                l = new List<CommandBuffer>();
                m_command_buffers[e] = l;
            }
            // Adding the same buffer twice for one event has no effect.
            if (!l.Contains(cb)) l.Add(cb);
        }

        public void RemoveCommandBuffer(DORNEMEXPipelineEvent e, CommandBuffer cb)
        {
            List<CommandBuffer> l;
            if (m_command_buffers.TryGetValue(e, out l)) l.Remove(cb);
        }

        public void AddCallback(DORNEMEXCameraEvent e, Action<Camera, DORNEMEXCamera> f)
        {
            Action<Camera, DORNEMEXCamera> cur;
            m_callbacks.TryGetValue(e, out cur);
            // With no earlier entry, cur is null and null plus f is just f.
            m_callbacks[e] = cur + f;
        }

        public void RemoveCallback(DORNEMEXCameraEvent e, Action<Camera, DORNEMEXCamera> f)
        {
            Action<Camera, DORNEMEXCamera> cur;
            // Removing the last listener stores null, which raise checks for.
            if (m_callbacks.TryGetValue(e, out cur)) m_callbacks[e] = cur - f;
        }

        /// <summary>
        /// Forgets the frames temporal effects blend with, after a cut.
        /// </summary>
        public void ResetTemporalEffects()
        {
            m_previous_frame = null;
        }

        /// <summary>
        /// The frame drawn before this one, or null right after a reset.
        /// </summary>
        public RenderTexture GetPreviousFrame()
        {
            return m_previous_frame;
        }

        private void raise(DORNEMEXCameraEvent e)
        {
            Action<Camera, DORNEMEXCamera> f;
            if (m_callbacks.TryGetValue(e, out f) && f != null) f(m_camera, this);
        }

        private void OnPreRender()
        {
            EnsureInitialized();
            raise(DORNEMEXCameraEvent.PRE_RENDER);
        }

        private void OnPostRender()
        {
            raise(DORNEMEXCameraEvent.POST_RENDER);
            // A camera that renders straight to the screen has no target texture, so the previous
            // frame stays whatever it last was.
            if (m_camera != null && m_camera.targetTexture != null) {
                m_previous_frame = m_camera.targetTexture;
            }
        }

        private void OnDestroy()
        {
            // Drops every buffer and listener this camera held.
            m_command_buffers.Clear();
            m_callbacks.Clear();
        }
    }
}
