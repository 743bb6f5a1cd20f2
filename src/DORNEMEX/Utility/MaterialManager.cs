/*
 * Wraps every RendererType renderer under a GameObject, inactive ones included, in a per-renderer
 * helper and forwards texture, color and material swaps to each helper. Materials are matched by
 * name prefix, or by suffix for SwapTextureUsingSuffix. Before a slot is edited, its material is
 * copied so the shared asset stays untouched, the copy is flagged as owned, and the whole array is
 * written back to the renderer. DestroyMaterials destroys the owned copies and empties the helper
 * list, so later calls on the manager loop over nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.Utility
{
    // helps with swapping textures/materials in asset prefabs
    public class MaterialManager<RendererType> where RendererType : Renderer
    {
        // manages materials on one renderer
        private class RendererMaterialManager<T> where T : Renderer
        {
            public RendererMaterialManager(T mr)
            {
                m_renderer = mr;
                // The helper starts from sharedMaterials and writes back through
                // renderer.materials, so no material is copied until a slot is actually edited.
                // The ownership flags therefore start all false.
                m_materials = mr.sharedMaterials;
                m_mat_ownership = new bool[m_materials.Length];
            }

            // destroys any materials we own in order to avoid leaking
            public void DestroyMaterials()
            {
                m_renderer = null;
                // Only slots flagged as owned are destroyed. Shared assets and materials handed in
                // through SwapMaterial are left alive.
                for (int ii = 0; ii < m_materials.Length; ++ii)
                    if (m_mat_ownership[ii])
                        UnityEngine.Object.Destroy(m_materials[ii]);
                m_materials = null;
            }

            // generates a new material in order to modify parameters
            private Material get_new_material(int idx)
            {
                // The copy is made before the old material is destroyed, because it is built from
                // it. When a slot is edited twice, the second copy is made from the first and the
                // first is destroyed at once, so owned copies do not pile up. For example, with a
                // shared asset in slot 0, the first SwapColor copies the asset and sets flag 0 to
                // true; the second copies that copy and destroys it.
                Material nm = new Material(m_materials[idx]);
                if (m_mat_ownership[idx])
                    UnityEngine.Object.DestroyImmediate(m_materials[idx]);
                else
                    m_mat_ownership[idx] = true;
                m_materials[idx] = nm;
                return nm;
            }

            // find one occurence of a texture, return null if not found
            public Texture GetAnyTexture(string mat_name, string tex_name)
            {
                // Scans slots in array order and skips any prefix match that has no texture under
                // tex_name. It returns the first non-null texture, or null if none is found.
                for (int ii = 0; ii < m_materials.Length; ++ii)
                    if (m_materials[ii] != null && m_materials[ii].name.StartsWith(mat_name))
                    {
                        Texture t = m_materials[ii].GetTexture(tex_name);
                        if (t != null)
                            return t;
                    }
                return null;
            }

            public void SwapTexture(string mat_name, Texture t, string tex_name)
            {
                for (int ii = 0; ii < m_materials.Length; ++ii)
                    if (m_materials[ii] != null && m_materials[ii].name.StartsWith(mat_name))
                    {
                        Material m = get_new_material(ii);
                        // A null tex_name targets the material's main texture instead of a named
                        // property.
                        if (tex_name == null)
                            m.mainTexture = t;
                        else
                            m.SetTexture(tex_name, t);
                    }
                // The array is reassigned even when no slot matched. This is what pushes the
                // edited copies onto the renderer.
                m_renderer.materials = m_materials;
            }

            public void SwapTextureUsingSuffix(string mat_suffix, Texture t, string tex_name)
            {
                for (int ii = 0; ii < m_materials.Length; ++ii)
                    if (m_materials[ii] != null && m_materials[ii].name.EndsWith(mat_suffix))
                    {
                        Material m = get_new_material(ii);
                        if (tex_name == null)
                            m.mainTexture = t;
                        else
                            m.SetTexture(tex_name, t);
                    }
                m_renderer.materials = m_materials;
            }
            public void SwapColor(string mat_name, Color color, string color_name)
            {
                for (int ii = 0; ii < m_materials.Length; ++ii)
                    if (m_materials[ii] != null && m_materials[ii].name.StartsWith(mat_name))
                        get_new_material(ii).SetColor(color_name, color);
                m_renderer.materials = m_materials;
            }

            public void SwapMaterial(string name, Material mat)
            {
                for (int ii = 0; ii < m_materials.Length; ++ii)
                    if (m_materials[ii] != null && m_materials[ii].name.StartsWith(name))
                    {
                        // The incoming material belongs to the caller, so an owned copy in the
                        // slot is destroyed now and its flag cleared. This keeps DestroyMaterials
                        // from later destroying the caller's material. The same material may end
                        // up in several matching slots.
                        if (m_mat_ownership[ii])
                        {
                            UnityEngine.Object.DestroyImmediate(m_materials[ii]);
                            m_mat_ownership[ii] = false;
                        }
                        m_materials[ii] = mat;
                    }
                m_renderer.materials = m_materials;
            }

            private T m_renderer;
            private Material[] m_materials;

            // indicates if we created the material
            private bool[] m_mat_ownership;
        }

        /// <summary>
        /// Holds one helper per renderer found at construction. Renderers added to the hierarchy
        /// later are not covered.
        /// </summary>
        List<RendererMaterialManager<RendererType>> m_rm_list = new List<RendererMaterialManager<RendererType>>();

        /// <summary>
        /// Passing true to GetComponentsInChildren also collects renderers on inactive children.
        /// </summary>
        public MaterialManager(GameObject obj)
        {
            // iterate over all the renderers under this object
            RendererType[] mr_list = obj.GetComponentsInChildren<RendererType>(true);
            foreach (RendererType mr in mr_list)
            {
                RendererMaterialManager<RendererType> rmm = new RendererMaterialManager<RendererType>(mr);
                m_rm_list.Add(rmm);
            }
        }

        public void SwapTexture(string mat_name, Texture t, string tex_name = null)
        {
            for (int ii = 0; ii < m_rm_list.Count; ++ii)
                m_rm_list[ii].SwapTexture(mat_name, t, tex_name);
        }

        public void SwapTextureUsingSuffix(string mat_suffix, Texture t, string tex_name = null)
        {
            for (int ii = 0; ii < m_rm_list.Count; ++ii)
                m_rm_list[ii].SwapTextureUsingSuffix(mat_suffix, t, tex_name);
        }

        public void SwapColor(string mat_name, Color color, string color_name)
        {
            for (int ii = 0; ii < m_rm_list.Count; ++ii)
                m_rm_list[ii].SwapColor(mat_name, color, color_name);
        }

        public void SwapMaterial(string name, Material mat)
        {
            for (int ii = 0; ii < m_rm_list.Count; ++ii)
                m_rm_list[ii].SwapMaterial(name, mat);
        }

        public void DestroyMaterials()
        {
            for (int ii = 0; ii < m_rm_list.Count; ++ii)
                m_rm_list[ii].DestroyMaterials();
            // Clearing the list drops the helpers, whose renderer and material references were
            // already nulled.
            m_rm_list.Clear();
        }

        // find one occurence of a texture, return null if not found
        public Texture GetAnyTexture(string mat_name, string tex_name)
        {
            // Helpers are searched in the order GetComponentsInChildren returned their renderers.
            // The first non-null texture wins.
            for (int ii = 0; ii < m_rm_list.Count; ++ii)
            {
                Texture t = m_rm_list[ii].GetAnyTexture(mat_name, tex_name);
                if (t != null)
                    return t;
            }
            return null;
        }
    }
}
