/*
 * Answers the physics side's terrain height queries by casting a ray straight down onto the
 * Terrain layer, and tags level colliders with surface types. The constructor scans every mesh
 * collider in the scene once. Wall-layer colliders get the wall type and Terrain-layer ones get a
 * type taken from their physic material name, stored in a DORNEMEXSurfaceType component. Queries
 * that ask for a surface type read that component back from the hit collider.
 */
using UnityEngine;

public class DORNEMEXTerrainProvider : NHostData.ITerrainProvider
{
  private int m_terrain_layer_mask;

  public static PhysType.SurfaceType get_surface_type_from_material(UnityEngine.PhysicMaterial m)
  {
    // A pave-the-world command line makes every material return _TERRAIN_MIN.
    if (DORNEMEX.PlatformProxy.isInstantiated && DORNEMEX.PlatformProxy.platformFeatures.GetCommandLineParams().ShouldPaveTheWorld())
    {
      return PhysType.SurfaceType._TERRAIN_MIN;
    }

    // Matches name prefixes in a fixed order, so Grass_Wet maps to penalty grass. Apron and
    // DirtTrack both map to track dirt, and so does any name that matches no prefix.
    if (m.name.StartsWith("Grass"))
      return PhysType.SurfaceType.TERRAIN_PENALTY_GRASS;
    if (m.name.StartsWith("Berm"))
      return PhysType.SurfaceType.TERRAIN_PENALTY_BERM;
    if (m.name.StartsWith("Sand"))
      return PhysType.SurfaceType.TERRAIN_PENALTY_SAND;
    if (m.name.StartsWith("Apron"))
      return PhysType.SurfaceType.TERRAIN_TRACK_DIRT;
    if (m.name.StartsWith("DirtTrack"))
      return PhysType.SurfaceType.TERRAIN_TRACK_DIRT;
    if (m.name.StartsWith("Asphalt"))
      return PhysType.SurfaceType._TERRAIN_MIN;

    return PhysType.SurfaceType.TERRAIN_TRACK_DIRT;
  }

  private static void set_surface_type(Collider mc, PhysType.SurfaceType t)
  {
    // Reuses an existing component, so tagging a collider again does not add a duplicate.
    DORNEMEXSurfaceType sft = mc.GetComponent<DORNEMEXSurfaceType>();
    if (sft == null)
      sft = mc.gameObject.AddComponent<DORNEMEXSurfaceType>();
    sft.SetSurfaceType(t);
  }

  bool NHostData.ITerrainProvider.PerformQuery(out NHostData.TerrainHeightResult result, NHostData.TerrainHeightQuery query)
  {
    result = new NHostData.TerrainHeightResult();

    // The ray starts at height 100 and travels 200 down, so only ground between y = 100 and y =
    // -100 is found. A miss returns false with a default result.
    float startheight = 100.0f;
    float maxdist = 200.0f;

    RaycastHit hitinfo;
    if (Physics.Raycast(new Ray(new Vector3(query.x, startheight, query.z), Vector3.down), out hitinfo, maxdist, m_terrain_layer_mask) == false)
      return false;

    result.new_cookie = -1;
    result.height = hitinfo.point.y;

    result.normal = new CalmeNo.Point3D(hitinfo.normal);
    result.surface_type = PhysType.SurfaceType._TERRAIN_MIN;

    // Bit value 4 in query.flags asks for the surface type. Without it, or when the hit is not a
    // MeshCollider, the type stays _TERRAIN_MIN.
    if ((query.flags & 4) != 0)
    {
      MeshCollider mc = hitinfo.collider as MeshCollider;
      if (mc != null)
      {
        result.surface_type = GetSurfaceTypeForCollider(mc);
      }
    }

    return true;
  }

  public static PhysType.SurfaceType GetSurfaceTypeForCollider(Collider mc)
  {
    DORNEMEXSurfaceType sft = mc.GetComponent<DORNEMEXSurfaceType>();
    // A collider the constructor never tagged reports ST_INVALID.
    if (sft == null)
      return PhysType.SurfaceType.ST_INVALID;

    return sft.GetSurfaceType();
  }


  public DORNEMEXTerrainProvider()
  {
    int wall_layer = LayerMask.NameToLayer("Wall");
    int terrain_layer = LayerMask.NameToLayer("Terrain");

    // Only the Terrain layer is raycast against, so Wall colliders are tagged but never hit by
    // height queries.
    m_terrain_layer_mask = (1 << terrain_layer);

    MeshCollider[] res = GameObject.FindObjectsOfType<MeshCollider>();
    foreach (MeshCollider mc in res)
    {
      if (mc.gameObject.layer == wall_layer)
      {
        set_surface_type(mc, PhysType.SurfaceType.ST_WALL);
      }
      else if (mc.gameObject.layer == terrain_layer)
      {
        set_surface_type(mc, get_surface_type_from_material(mc.material));
      }
    }
  }
}
