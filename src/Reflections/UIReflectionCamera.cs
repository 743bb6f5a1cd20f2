/*
 * Renders a planar reflection for the UI: a mirrored camera draws into a render texture, then a
 * command buffer on the main camera generates that texture's mips and draws the plane mesh with
 * the reflection material. Awake creates the buffer and property block. Init must follow before
 * the first render, since it supplies the main camera, plane, texture and mesh and attaches the
 * buffer. Each frame, OnPreCull rebuilds the mirror transform and refills the buffer, and
 * OnPreRender and OnPostRender flip face culling around this camera's own pass.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
 
namespace Reflections
{
    [RequireComponent(typeof(Camera))]
    public class UIReflectionCamera : MonoBehaviour
    {
        private Camera m_main_cam;
        private Camera m_reflection_cam;
        private RenderTexture m_reflection_texture;
        private Transform m_reflection_plane;
        private CommandBuffer m_command_buffer;
        private Material m_reflection_mat;
        private MaterialPropertyBlock m_pblock;
        private Mesh m_plane_mesh;
        private Transform m_plane_xform;

        // Called when this Component is wake up.
        private void Awake()
        {
            m_reflection_cam = GetComponent<Camera>();

            m_command_buffer = new CommandBuffer();
            m_command_buffer.name = "Plane Reflection";

            m_pblock = new MaterialPropertyBlock();
        }

        public void Init(Camera main_cam,
            Transform reflection_plane,
            RenderTexture rt,
            int culling_mask,
            Material reflection_mat,
            GameObject plane_graphics)
        {
            m_main_cam = main_cam;
            m_reflection_plane = reflection_plane;
            m_reflection_texture = rt;
            m_reflection_mat = reflection_mat;
            MeshFilter plane_graphics_filter = plane_graphics.GetComponent<MeshFilter>();
            m_plane_mesh = plane_graphics_filter.sharedMesh;
            m_plane_xform = plane_graphics.transform;

            m_reflection_cam.allowHDR = true;
            m_reflection_cam.allowMSAA = false;
            m_reflection_cam.clearFlags = CameraClearFlags.SolidColor;
            m_reflection_cam.backgroundColor = Color.clear;
            m_reflection_cam.cullingMask = culling_mask;
            m_reflection_cam.targetTexture = m_reflection_texture;
          
            m_main_cam.AddCommandBuffer(CameraEvent.AfterReflections, m_command_buffer);
        }

        // Called when a reflection camera is going to render.
        private void OnPreCull()
        {
            Vector3 plane_post = m_reflection_plane.position;
            Vector3 plane_norm = m_reflection_plane.up;

            // reflection of x,y,z axis
            Vector3 reflected_x = Vector3.right - 2.0f * Vector3.Project(Vector3.right, plane_norm);
            Vector3 reflected_y = Vector3.up - 2.0f * Vector3.Project(Vector3.up, plane_norm);
            Vector3 reflected_z = Vector3.forward - 2.0f * Vector3.Project(Vector3.forward, plane_norm);
            // Each axis is reflected as v - 2(v·n)n about a plane through the origin, and the
            // plane's offset adds 2(p·n)n; with the plane at y = 1 facing up, the point (0, 3, 0)
            // maps to (0, -1, 0).
            Vector3 reflected_origin = 2.0f * Vector3.Project(plane_post, plane_norm);

            Matrix4x4 reflection_matrix = Matrix4x4.identity;
            reflection_matrix.SetColumn(0, reflected_x);
            reflection_matrix.SetColumn(1, reflected_y);
            reflection_matrix.SetColumn(2, reflected_z);
            reflection_matrix.SetColumn(3, new Vector4(reflected_origin.x, reflected_origin.y, reflected_origin.z, 1));

            Transform main_xform = m_main_cam.transform;

            m_reflection_cam.transform.position = reflection_matrix.MultiplyPoint(main_xform.position);
            // One below the main camera's depth makes the reflection render first, so the texture
            // is filled before the main camera's buffer uses it.
            m_reflection_cam.depth = m_main_cam.depth - 1;

            // Treat the reflection like an additional "camera view transform" (and add it in after it in the modelview stack).
            m_reflection_cam.worldToCameraMatrix = m_main_cam.worldToCameraMatrix * reflection_matrix;
            
            // Use the main camera's projection matrix for the reflection camera
            m_reflection_cam.projectionMatrix = m_main_cam.projectionMatrix;

            // The true flag asks for the projection as used when rendering into a texture.
            Matrix4x4 reflectionProjectionMatrix = GL.GetGPUProjectionMatrix(m_main_cam.projectionMatrix, true);

            m_pblock.SetTexture("_MainTex", m_reflection_texture);
            m_pblock.SetMatrix("_View", m_main_cam.worldToCameraMatrix);
            m_pblock.SetMatrix("_ViewProjection", reflectionProjectionMatrix * m_main_cam.worldToCameraMatrix);
            
            // Clearing first keeps the buffer to one mip pass and one draw per frame instead of
            // adding more each frame.
            m_command_buffer.Clear();
            m_command_buffer.GenerateMips(m_reflection_texture);
            m_command_buffer.DrawMesh(m_plane_mesh, m_plane_xform.localToWorldMatrix, m_reflection_mat, 0, 0, m_pblock);
        }

        private bool m_culling = false;

        // Called before camera renders, but after OnPreCull
        private void OnPreRender()
        {
            m_culling = GL.invertCulling;
            // The mirror flips triangle winding, so culling is inverted for this camera; the
            // earlier setting is saved here and restored after rendering.
            GL.invertCulling = true;
        }

        // Called after camera finished rendering, but before OnPreRender of next camera.
        private void OnPostRender()
        {
            GL.invertCulling = m_culling;
        }

        // Called when camera is destroyed
        private void OnDestroy()
        {
            // remove from main camera
            if (m_main_cam)
            {
                m_main_cam.RemoveCommandBuffer(CameraEvent.AfterReflections, m_command_buffer);
            }
        }
    }
}
