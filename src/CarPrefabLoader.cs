/*
 * Holds a bundle file list asset and CarInstanceUI, which applies a car appearance's textures,
 * spoiler color and rim material to a car model through a MaterialManager. The body's original
 * combined and normal maps are recorded on their first replacement, so a later appearance without
 * those maps restores them. The manager is created on the first paint and destroys its materials
 * when the object is destroyed.
 */
using UnityEngine;
using DORNEMEX.UI;
using DORNEMEX.Utility;

[System.Serializable]
public class CarBundleFileList : ScriptableObject
{
    public string[] Files;
}

public class CarInstanceUI : MonoBehaviour
{
	/// <summary>
	/// RotateTiresRandomly expects every slot filled; an empty slot throws.
	/// </summary>
	public GameObject[] m_tires = new GameObject[4];

    private MaterialManager<MeshRenderer> m_mat_manager;
    private Texture m_orig_combinedmap;
    private Texture m_orig_normalmap;
    private ManufacturerId m_manufacturer_id;

    public void SetVisibility(bool vis) { gameObject.SetActive(vis); }
    public void DestroyMe() { Destroy(gameObject); }

	public void RotateTiresRandomly()
	{
	    for(int i = 0; i < m_tires.Length; i++)
	    {
            // Spins each tire about its local X axis by a random angle from 0 to 360 degrees.
            m_tires[i].transform.Rotate(new Vector3(Random.value * 360f, 0f, 0f));
	    }
	}

    public ManufacturerId GetManufacturerId() { return m_manufacturer_id; }
    public void SetManufacturerId(ManufacturerId id) { m_manufacturer_id = id; }

    private void set_paintjob( ManufacturerId mfr_id, Texture body, Texture matte, Texture combinedmap, Texture normalmap, Color spoiler_color, Texture outfit, Texture helmet, Material rim  )
    {
        m_manufacturer_id = mfr_id;

        if(m_mat_manager == null)
        {
            // Created on the first paint and reused by every later call.
            m_mat_manager = new MaterialManager<MeshRenderer>(gameObject);
        }

        // A null outfit or helmet leaves the current driver textures in place.
        if(outfit != null)
            m_mat_manager.SwapTexture("Driver_Suit", outfit, null);

        if(helmet != null)
            m_mat_manager.SwapTexture("Driver_Head", helmet, null);

        // Body and matte are swapped even when null.
        m_mat_manager.SwapTexture("Body", body, null);
        m_mat_manager.SwapTexture("Body", matte, "_MatMap");

        if(combinedmap != null)
        {
            // The original is captured only before the first replacement, so a later swap never
            // records an appearance's map as the original.
            if(m_orig_combinedmap == null)
            {
                m_orig_combinedmap = m_mat_manager.GetAnyTexture("Body", "_CombinedTex");
            }
            m_mat_manager.SwapTexture("Body", combinedmap, "_CombinedTex");
        }
        else if(m_orig_combinedmap != null)
        {
            m_mat_manager.SwapTexture("Body", m_orig_combinedmap, "_CombinedTex");
        }

        if(normalmap != null)
        {
            if(m_orig_normalmap == null)
            {
                m_orig_normalmap = m_mat_manager.GetAnyTexture("Body", "_BumpMap");
            }
            m_mat_manager.SwapTexture("Body", normalmap, "_BumpMap");
        }
        else if(m_orig_normalmap != null)
        {
            m_mat_manager.SwapTexture("Body", m_orig_normalmap, "_BumpMap");
        }
        
        // The spoiler color is always applied; the loader supplies the default grey when none is
        // set.
        m_mat_manager.SwapColor("Spoiler", spoiler_color, "_SpoilerColor");

        if (rim != null)
        {
            m_mat_manager.SwapMaterial("Rim_", rim);
        }
    }

    public void SetPaintjob( ICarAppearance appearance )
    {
        set_paintjob(appearance.manufacturer, appearance.paintjob, appearance.matmap, appearance.combinedmap, appearance.normalmap, appearance.spoilerColor, appearance.uniform, appearance.helmet, null);
    }

    public void SetPaintjob( ManufacturerId mfr_id, Texture body, Texture matte, Texture outfit, Texture helmet, Material rim = null  )
    {
        // No combined or normal map is passed, so previously replaced maps return to the
        // originals, and the default spoiler color is used.
        set_paintjob(mfr_id, body, matte, null, null, CarAppearanceLoader.DEFAULT_SPOILER_COLOR, outfit, helmet, rim);
    }

    private void OnDestroy()
    {
        // The manager exists only after a paint call, so an unpainted instance has nothing to
        // free.
        if (m_mat_manager != null) { m_mat_manager.DestroyMaterials(); }
    }
}
