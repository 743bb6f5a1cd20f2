/*
 * Instantiates a race camera package, either from the global physics prefab warehouse or from a
 * serialized prefab, then renames it and parents it under a given transform.
 */
using UnityEngine;
using RaceCameras;

public class LoadPhysCam : MonoBehaviour
{
    static void cleanup_cam_package(RaceCameraPackage pkg, Transform parent)
    {
        pkg.name = "RaceCameraPackage";

        if (parent != null)
        {
            pkg.transform.SetParent(parent);
        }
    }

    public static void DoLoadPhysCam(Transform parent)
    {
        cleanup_cam_package(DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateRaceCameraPackage(), parent);
    }

    [SerializeField] RaceCameraPackage m_theCameraPackage;

    public void LoadPhysCamToScene()
    {
        cleanup_cam_package(GameObject.Instantiate(m_theCameraPackage), transform);
    }
}
