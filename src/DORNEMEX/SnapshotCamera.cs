/*
 * Spawns a copy of the camera prefab and returns its root Camera, null if absent.
 */
using UnityEngine;

namespace DORNEMEX {
public class SnapshotCamera : MonoBehaviour {
    [SerializeField]
    private GameObject m_cam_prefab;

    public Camera InstaniateCamPrefab()
    {
        GameObject g = Instantiate(m_cam_prefab);
        Camera c = g.GetComponent<Camera>();
        return c;
    }
}

}
