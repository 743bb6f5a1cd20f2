/*
 * Draws debug cubes, spheres and lines in the scene from pooled GameObjects parented under one
 * transform. Each Draw call takes an object from its pool, reusing a free one when there is one
 * and creating one otherwise, then configures it and shows it. NotifyFrameStart hides every object
 * handed out and returns it to its pool, so it belongs at the start of each frame, before that
 * frame's Draw calls. Shapes stay visible until the next such call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

internal class DORNEMEXGizmos
{
    /// <summary>
    /// Keeps handed-out objects apart from free ones; nothing here destroys them, so each pool
    /// keeps as many objects as its busiest frame needed.
    /// </summary>
    private class Pool<T> where T : class
    {
        List<T> m_free;
        List<T> m_allocated;
        Func<T> m_ctor;

        public void FreeAll(Action<T> f)
        {
            for (var i = 0; i < m_allocated.Count; ++i)
            {
                f(m_allocated[i]);
                m_free.Add(m_allocated[i]);
            }

            m_allocated.Clear();
        }

        public T Alloc(Action<T> f)
        {
            T which = null;
            if (m_free.Count > 0)
            {
                which = m_free[m_free.Count - 1];
                m_free.RemoveAt(m_free.Count - 1);
            }
            if (which == null)
            {
                which = m_ctor();
            }
            m_allocated.Add(which);
            f(which);
            return which;
        }

        public Pool(Func<T> ctor)
        {
            m_ctor = ctor;
            m_allocated = new List<T>();
            m_free = new List<T>();
        }
    }

    Pool<GameObject> m_cube;
    Pool<GameObject> m_sphere;
    Pool<GameObject> m_line;

    List<Pool<GameObject>> m_all;

    /// <summary>
    /// Primitives come with a collider, and turning it off keeps gizmos out of physics queries and
    /// collisions.
    /// </summary>
    private static GameObject disable_collider(GameObject o) { o.GetComponent<Collider>().enabled = false; return o; }
    private static GameObject set_parent(Transform parent, GameObject o) { o.transform.parent = parent; return o; }

    private static GameObject make_line(Material m)
    {
        GameObject o = new GameObject("line");
        var l = o.AddComponent<LineRenderer>();
        l.material = m;
        return o;
    }

    public DORNEMEXGizmos(Transform parent)
    {
        {
            m_cube = new Pool<GameObject>(() => disable_collider(set_parent(parent, GameObject.CreatePrimitive(PrimitiveType.Cube))));

            m_sphere = new Pool<GameObject>(() => disable_collider(set_parent(parent, GameObject.CreatePrimitive(PrimitiveType.Sphere))));

            // One material is created per DORNEMEXGizmos and shared by every line it makes.
            var material = new Material(Shader.Find("DORNEMEX/UnlitVertexColor"));

            // Lines skip disable_collider because they are plain GameObjects carrying only a
            // LineRenderer.
            m_line = new Pool<GameObject>(() => set_parent(parent, make_line(material)));
        }
        m_all = new List<Pool<GameObject>> ();
        m_all.Add(m_cube);
        m_all.Add(m_sphere);
        m_all.Add(m_line);
    }

    public void NotifyFrameStart()
    {
        for (var i = 0; i < m_all.Count; ++i)
        {
            m_all[i].FreeAll(o => o.SetActive(false));
        }
    }

    public void DrawLine(Color c, Vector3 a, Vector3 b)
    {
        m_line.Alloc(o =>
        {
            var l = o.GetComponent<LineRenderer>();
            l.startColor = l.endColor = c;
            l.SetPositions(new Vector3[]{ a, b });
            l.startWidth = l.endWidth = 0.0254f; // one inch
            o.SetActive(true);
        });
    }

    public void DrawSphere(Color c, Vector3 p, float rad)
    {
        m_sphere.Alloc(o =>
        {
            o.transform.position = p;
            // Reading Renderer.material gives this renderer its own material copy, so one sphere's
            // color leaves the others unchanged.
            o.gameObject.GetComponent<Renderer>().material.color = c;
            o.transform.localScale = new Vector3(rad, rad, rad);
            o.SetActive(true);
        });
    }

    public void DrawCube(Color c, Vector3 p, Vector3 rad, Quaternion rot)
    {
        m_cube.Alloc(o =>
        {
            o.transform.position = p;
            o.transform.localScale = rad;
            o.transform.rotation = rot;
            o.gameObject.GetComponent<Renderer>().material.color = c;
            o.SetActive(true);
        });
    }
}
