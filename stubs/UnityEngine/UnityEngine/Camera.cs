// Stand-in for the engine's Camera: renders nothing. It keeps the settings the game gives it and
// works out its matrices and screen points from them and from its transform, as the engine does.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        MotionVectors = 4
    }

    public sealed class Camera : Behaviour
    {
        readonly Dictionary<CameraEvent, List<CommandBuffer>> m_commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        float m_aspect = -1f;
        /// <summary>
        /// Once the projection, the world-to-camera matrix or the aspect is set, it no longer
        /// follows the camera's other settings; Unity's ResetProjectionMatrix,
        /// ResetWorldToCameraMatrix and ResetAspect, which undo that, are absent here.
        /// </summary>
        Matrix4x4? m_projection;
        Matrix4x4? m_worldToCamera;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public DepthTextureMode depthTextureMode { get; set; }
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => Math.Max(1, (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width));

        public int pixelHeight => Math.Max(1, (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height));

        // Follows the viewport until the game sets it.
        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return m_projection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { m_projection = value; }
        }

        public Matrix4x4 nonJitteredProjectionMatrix => projectionMatrix;

        // Camera space looks down -z, so the transform's inverse is flipped on z.
        public Matrix4x4 worldToCameraMatrix
        {
            get { return m_worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
            set { m_worldToCamera = value; }
        }

        // Nothing moves between renders that never happen, so the last frame's matrix is this one's.
        public Matrix4x4 previousViewProjectionMatrix => projectionMatrix * worldToCameraMatrix;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            if (clip.w == 0f)
                return new Vector3(0f, 0f, -view.z);
            float x = (clip.x / clip.w + 1f) * 0.5f * pixelWidth;
            float y = (clip.y / clip.w + 1f) * 0.5f * pixelHeight;
            int baseWidth = targetTexture != null ? targetTexture.width : Screen.width;
            int baseHeight = targetTexture != null ? targetTexture.height : Screen.height;
            return new Vector3(x + rect.x * baseWidth, y + rect.y * baseHeight, -view.z);
        }

        public void Render()
        {
        }

        /// <summary>
        /// Buffers are only stored per event and never run; Unity's GetCommandBuffers and
        /// RemoveCommandBuffers are absent here.
        /// </summary>
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!m_commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
            {
                list = new List<CommandBuffer>();
                m_commandBuffers[evt] = list;
            }
            list.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (m_commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
                list.Remove(buffer);
        }
    }
}
