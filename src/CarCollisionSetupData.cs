using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives each car body the collision volumes of the league's chassis, and removes them all again
/// when the race ends.
/// </summary>
public class CarCollisionSetupData
{
    private readonly List<GameObject> m_volumes = new List<GameObject>();

    public void AddCollisionVolumes(GameObject car_go, PxObject px)
    {
        ChassisId chassis = LeagueManager.GetCurrentLeagueChassisInfo().id;
        GameObject volumes = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateCarCollisionAssembly(chassis);
        volumes.transform.SetParent(car_go.transform, false);
        px.SetCollisionObjects(volumes, volumes.GetComponentInChildren<MeshCollider>());
        m_volumes.Add(volumes);
    }

    public void Destroy()
    {
        for (int i = 0; i < m_volumes.Count; ++i) {
            if (m_volumes[i] != null) Object.Destroy(m_volumes[i]);
        }
        m_volumes.Clear();
    }
}
