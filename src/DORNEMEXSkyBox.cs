/*
 * Data-only component holding skybox material, sky, equator and ground colours, time of day, and
 * camera package index.
 */
using UnityEngine;

public class DORNEMEXSkyBox : MonoBehaviour
{
    public Material SkyBoxMaterial;
    public Color SkyColor;
    public Color EquatorColor;
    public Color GroundColor;
    public DORNEMEX.EventData.TimeOfDay timeOfDay;
    public int CamPackageIdx;
}
