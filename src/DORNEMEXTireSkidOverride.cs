/*
 * Holds optional materials set in the inspector that replace the default tire skid, smoke, dirt
 * cloud and chunk particle materials. OverrideTireSkidSettings copies only the non-null skid
 * materials into a TireSkidSettings, and each Has/Get pair lets a caller replace a particle
 * material only when that slot is filled. The big dirt residual and player dirt lookups first try
 * a per-skybox entry chosen by the skybox index from DORNEMEXPhysicsPrefabWarehouse, then fall
 * back to the single material. Player dirt falls back one step further, to the big dirt residual
 * lookup.
 */
using DORNEMEX;
using UnityEngine;

public class DORNEMEXTireSkidOverride : MonoBehaviour
{
    [Header("Tire Skid Override Materials")]
    [SerializeField] private Material m_road = null;
    [SerializeField] private Material m_grass = null;
    [SerializeField] private Material m_dirt = null;

    [Header("Smoke and Particle Override Materials")]
    [SerializeField] private Material m_big_smoke = null;
    [SerializeField] private Material m_big_grass_dirtcloud = null;
    [SerializeField] private Material m_big_grass_dirtcloud_residual = null;
    [SerializeField] private Material m_big_dirt_dirtcloud_residual = null;
    [SerializeField] private Material m_player_only_dirt = null;

    [Header("Grass and Dirt Chunk Particle Override Materials")]
    [SerializeField] private Material m_dirt_chunk = null;
    [SerializeField] private Material m_grass_chunk = null;
    [SerializeField] private Material m_dirt_front_chunk = null;
    [SerializeField] private Material m_dirt_front_cloud_chunk = null;

    // Per-skybox array
    [SerializeField] private Material[] m_big_dirt_dirtcloud_residual_per_skybox = new Material[13];
    /// <summary>
    /// Indexed by skybox index; each array holds 13 entries, and null entries defer to the single
    /// material.
    /// </summary>
    [SerializeField] private Material[] m_player_only_dirt_per_skybox = new Material[13];

    /// <summary>
    /// Writes into the settings object passed in, touching only the surfaces whose override is set.
    /// </summary>
    public void OverrideTireSkidSettings(TireSkidSettings settings)
    {
        if (m_road != null)
        {
            settings.road.material = m_road;
        }

        if (m_grass != null)
        {
            settings.grass.material = m_grass;
        }

        if (m_dirt != null)
        {
            settings.dirt.material = m_dirt;
        }
    }

    public bool HasBigSmokeParticleOverride()
    {
        return m_big_smoke != null;
    }

    public Material GetBigSmokeParticleOverride()
    {
        return m_big_smoke;
    }

    public bool HasBigGrassDirtCloudParticleOverride()
    {
        return m_big_grass_dirtcloud != null;
    }

    public Material GetBigGrassDirtCloudParticleOverride()
    {
        return m_big_grass_dirtcloud;
    }

    public bool HasBigGrassDirtCloudResidualParticleOverride()
    {
        return m_big_grass_dirtcloud_residual != null;
    }

    public Material GetBigGrassDirtCloudResidualParticleOverride()
    {
        return m_big_grass_dirtcloud_residual;
    }

    /// <summary>
    /// Tests only the single material, not the per-skybox entries, so a filled per-skybox entry
    /// alone makes this return false.
    /// </summary>
    public bool HasBigDirtCloudResidualParticleOverride()
    {
        return m_big_dirt_dirtcloud_residual != null;
    }

    public Material GetBigDirtCloudResidualParticleOverride()
    {
        // An index outside 0 to 12, or a null entry at it, falls through to the single material,
        // which may itself be null.
        int si = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().GetSkyboxIdx();

        // select skybox-based particle material
        if (si >= 0 && si < m_big_dirt_dirtcloud_residual_per_skybox.Length && m_big_dirt_dirtcloud_residual_per_skybox[si] != null)
            return m_big_dirt_dirtcloud_residual_per_skybox[si];

        // else use global
        return m_big_dirt_dirtcloud_residual;
    }

    /// <summary>
    /// True if either the player material or the big dirt residual material is set, matching the
    /// fallback chain in GetPlayerDirtParticleOverride.
    /// </summary>
    public bool HasPlayerDirtParticleOverride()
    {
        return (m_player_only_dirt != null) || HasBigDirtCloudResidualParticleOverride();
    }

    /// <summary>
    /// Order: player per-skybox entry, then the single player material, then the big dirt residual
    /// lookup with its own per-skybox step.
    /// </summary>
    public Material GetPlayerDirtParticleOverride()
    {
        int si = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().GetSkyboxIdx();

        // select skybox-based particle material
        if (si >= 0 && si < m_player_only_dirt_per_skybox.Length && m_player_only_dirt_per_skybox[si] != null)
            return m_player_only_dirt_per_skybox[si];

        // else use global
        if (m_player_only_dirt != null)
            return m_player_only_dirt;

        // else we don't have any override, so player cloud override can also be big cloud override
        return GetBigDirtCloudResidualParticleOverride();
    }

    public bool HasDirtChunkParticleOverride()
    {
        return m_dirt_chunk != null;
    }

    public Material GetDirtChunkParticleOverride()
    {
        return m_dirt_chunk;
    }

    public bool HasGrassChunkParticleOverride()
    {
        return m_grass_chunk != null;
    }

    public Material GetGrassChunkParticleOverride()
    {
        return m_grass_chunk;
    }

    public bool HasDirtFrontChunkParticleOverride()
    {
        return m_dirt_front_chunk != null;
    }

    public Material GetDirtFrontChunkParticleOverride()
    {
        return m_dirt_front_chunk;
    }

    public bool HasDirtFrontCloudChunkParticleOverride()
    {
        return m_dirt_front_cloud_chunk != null;
    }

    public Material GetDirtFrontCloudChunkParticleOverride()
    {
        return m_dirt_front_cloud_chunk;
    }
}
