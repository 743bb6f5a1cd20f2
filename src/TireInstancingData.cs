/*
 * Holds an instanced rim material, rim material names and per-wheel instance data.
 */
using UnityEngine;
using DORNEMEX;

public class TireInstancingData : ScriptableObject
{

    public Material InstancedRimMaterial;
    public string[] RimMaterialName;
    
    public WheelInstanceData[] InstanceDataArray;
}
