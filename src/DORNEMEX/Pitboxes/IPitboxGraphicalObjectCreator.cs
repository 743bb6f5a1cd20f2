using UnityEngine;

namespace DORNEMEX.Pitboxes
{
    /// <summary>
    /// A pit box as drawn: its mesh and a material for each submesh.
    /// </summary>
    public class PitboxGraphics
    {
        public Mesh mesh;
        public Material[] materials;
    }

    /// <summary>
    /// Supplies each car's pit box and the driver picture for its pit wall banner.
    /// </summary>
    public interface IPitboxGraphicalObjectCreator
    {
        PitboxGraphics GetPitboxGraphics(int car_idx);
        Texture GetDriverTexture(int car_idx);
    }

    /// <summary>
    /// Used until the track supplies its own: no pit box and no banner picture.
    /// </summary>
    public class PlaceholderPitboxGraphicalObjectCreator : IPitboxGraphicalObjectCreator
    {
        PitboxGraphics IPitboxGraphicalObjectCreator.GetPitboxGraphics(int car_idx)
        {
            return null;
        }

        Texture IPitboxGraphicalObjectCreator.GetDriverTexture(int car_idx)
        {
            return null;
        }
    }

    /// <summary>
    /// Draws the pit boxes along pit road every frame.
    /// </summary>
    public class DORNEMEXPitboxDrawer
    {
        private IPitboxGraphicalObjectCreator m_goc;
        private readonly System.Collections.Generic.List<PitboxGraphics> m_graphics = new System.Collections.Generic.List<PitboxGraphics>();
        private readonly System.Collections.Generic.List<Matrix4x4> m_xforms = new System.Collections.Generic.List<Matrix4x4>();

        public void SetPitboxGraphicalObjectCreator(IPitboxGraphicalObjectCreator goc)
        {
            m_goc = goc;
        }

        /// <summary>
        /// A car with no pit box graphics adds nothing.
        /// </summary>
        public void AddPitbox(PitboxGraphics graphics, Matrix4x4 xform)
        {
            if (graphics == null || graphics.mesh == null) return;
            m_graphics.Add(graphics);
            m_xforms.Add(xform);
        }

        public void Draw()
        {
            for (int i = 0; i < m_graphics.Count; ++i) {
                var g = m_graphics[i];
                int n = g.materials == null ? 0 : g.materials.Length;
                for (int sub = 0; sub < n; ++sub) {
                    Graphics.DrawMesh(g.mesh, m_xforms[i], g.materials[sub], 0, null, sub);
                }
            }
        }

        public void Clear()
        {
            m_graphics.Clear();
            m_xforms.Clear();
        }
    }
}
