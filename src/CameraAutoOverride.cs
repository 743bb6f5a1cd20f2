/*
 * Hands camera viewport 0 to this object's Camera once the race camera package exists, waiting
 * frame by frame until it does. EndOverride gives the viewport back only when an override is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RaceCameras;

public class CameraAutoOverride : MonoBehaviour
{
    const int VIEWPORT = 0;

    Camera m_cam;
    bool m_override_active;

    private IEnumerator Start()
    {
        m_cam = GetComponent<Camera>();

        while(!RaceCameraPackage.isInstantiated)
        {
            yield return null;
        }
        RaceCameraPackage.Instance.BeginOverrideCamera(VIEWPORT, m_cam);
        m_override_active = true;
    }

    public void EndOverride()
    {
        if(m_override_active && RaceCameraPackage.isInstantiated)
        {
           RaceCameraPackage.Instance.EndOverrideCamera(VIEWPORT, m_cam);
        }
    }
}
