// Stand-in for the engine's Renderer: keeps the materials, property block and switches the game
// gives it; nothing is drawn. Reading material or materials makes per-renderer copies, as the
// engine does.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        bool[] m_instanced = new bool[0];
        MaterialPropertyBlock m_block;

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0)
                    SetMaterials(new Material[1], false);
                m_materials[0] = value;
                m_instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { SetMaterials(value, false); }
        }

        public Material material
        {
            get
            {
                if (m_materials.Length == 0)
                    return null;
                Instantiate(0);
                return m_materials[0];
            }
            set
            {
                if (m_materials.Length == 0)
                    SetMaterials(new Material[1], false);
                m_materials[0] = value;
                m_instanced[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                    Instantiate(i);
                return (Material[])m_materials.Clone();
            }
            set { SetMaterials(value, true); }
        }

        // The world-space box around the mesh this renderer shows, or a point at its position.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? local.max.x : local.min.x,
                                                 (i & 2) != 0 ? local.max.y : local.min.y,
                                                 (i & 4) != 0 ? local.max.z : local.min.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        void SetMaterials(Material[] value, bool instanced)
        {
            m_materials = value != null ? (Material[])value.Clone() : new Material[0];
            m_instanced = new bool[m_materials.Length];
            for (int i = 0; i < m_instanced.Length; i++)
                m_instanced[i] = instanced;
        }

        void Instantiate(int index)
        {
            if (m_instanced[index] || m_materials[index] == null)
                return;
            Material copy = new Material(m_materials[index]);
            copy.name = m_materials[index].name + " (Instance)";
            m_materials[index] = copy;
            m_instanced[index] = true;
        }

        /// <summary>
        /// A null block throws here when its values are read, whereas the engine takes null as
        /// clearing the renderer's property block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_block = new MaterialPropertyBlock();
            foreach (var kv in properties.m_values)
                m_block.m_values[kv.Key] = kv.Value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_block == null)
                return;
            foreach (var kv in m_block.m_values)
                dest.m_values[kv.Key] = kv.Value;
        }
    }
}
