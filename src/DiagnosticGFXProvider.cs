/*
 * Collects debug triangles and spheres pushed in through a host diagnostics interface and draws
 * them as Unity gizmos. AddTriangle appends three entries to each of the parallel position,
 * normal, UV and color lists plus three indices, so those lists keep equal lengths. AddSphere
 * queues a sphere, and Clear empties all lists. RenderGizmos draws the spheres one by one, then
 * builds one temporary mesh from all queued triangles. Shapes stay queued across RenderGizmos
 * calls until Clear is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class DiagnosticGFXProvider : NHostData.IDiagnosticGFXProvider
{
        private List<Vector3> m_p;
        private List<Vector3> m_n;
        private List<Vector2> m_uv;
        private List<Color32> m_col;
        private List<int> m_tri;
        private List<Sphere> m_sphere;

        /// <summary>
        /// Unpacks a 0xAARRGGBB value, with alpha in the top byte: 0x80FF0000 gives r=255, g=0,
        /// b=0, a=128.
        /// </summary>
        private static Color32 make_color32(int argb_color )
        {
            byte r = (byte)((argb_color >> 16) & 0xff);
            byte g = (byte)((argb_color >> 8) & 0xff);
            byte b = (byte)((argb_color >> 0) & 0xff);
            byte a = (byte)((argb_color >> 24) & 0xff);
            return new Color32(r, g, b, a);
        }

        private struct Sphere
        {
            public Sphere(Color32 _col, Vector3 _center, float _rad)
            {
                col = _col;
                center = _center;
                rad = _rad;
            }

            public Color32 col;
            public Vector3 center;
            public float rad;
        }

        public DiagnosticGFXProvider()
        {
            m_p = new List<Vector3>(1024);
            m_n = new List<Vector3>(1024);
            m_uv = new List<Vector2>(1024);
            m_col = new List<Color32>(1024);
            m_tri = new List<int>(3072);

            m_sphere = new List<Sphere>(128);
        }

        void NHostData.IDiagnosticGFXProvider.AddTriangle(int argb_color, CalmeNo.Point3D a, CalmeNo.Point3D b, CalmeNo.Point3D c)
        {
            // Vertices are never shared between triangles, so each new triangle's indices start at
            // the current vertex count; after two triangles this is 6.
            int tri_offset = m_p.Count;

            m_p.Add(a.Convert());
            m_p.Add(b.Convert());
            m_p.Add(c.Convert());

            Vector2 uv = new Vector2(0.0f, 0.0f);
            m_uv.Add(uv);
            m_uv.Add(uv);
            m_uv.Add(uv);

            // Every vertex gets the same +Y normal, whatever the triangle's facing.
            Vector3 n = new Vector3(0.0f, 1.0f, 0.0f);
            m_n.Add(n);
            m_n.Add(n);
            m_n.Add(n);

            Color32 c32 = make_color32(argb_color);
            m_col.Add(c32);
            m_col.Add(c32);
            m_col.Add(c32);

            m_tri.Add(tri_offset + 0);
            m_tri.Add(tri_offset + 1);
            m_tri.Add(tri_offset + 2);
        }

        void NHostData.IDiagnosticGFXProvider.AddSphere(int argb_color, CalmeNo.Point3D center, float rad)
        {
            m_sphere.Add(new Sphere(make_color32(argb_color), center.Convert(), rad));
        }

        void NHostData.IDiagnosticGFXProvider.Clear()
        {
            m_p.Clear();

            m_uv.Clear();
            m_col.Clear();
            m_sphere.Clear();
            m_tri.Clear();
            m_n.Clear();
        }

        public void RenderGizmos()
        {
            for (int sphereIdx = 0; sphereIdx < m_sphere.Count; sphereIdx++)
            {
                Gizmos.color = m_sphere[sphereIdx].col;
                Gizmos.DrawSphere(m_sphere[sphereIdx].center, m_sphere[sphereIdx].rad);               
            }

            // With no queued triangles, no mesh is built.
            if ( m_p.Count > 0)
            {
                // A new mesh is built from the lists on each call and destroyed once it has been
                // drawn.
                Mesh mesh = new Mesh();
                mesh.vertices = m_p.ToArray();
                mesh.uv = m_uv.ToArray();
                mesh.colors32 = m_col.ToArray();
                mesh.triangles = m_tri.ToArray();
                mesh.normals = m_n.ToArray();         

                Gizmos.DrawMesh(mesh);
                UnityEngine.Object.Destroy(mesh);
            }
        }
};
