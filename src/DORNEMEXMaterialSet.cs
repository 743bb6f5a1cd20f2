/*
 * An asset holding materials. GetRandom picks one uniformly and returns null when the array is
 * null or empty.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "New MaterialSet",
    menuName = "DORNEMEX/MaterialSet")]
public class DORNEMEXMaterialSet : ScriptableObject
{
    public Material[] materials;

    public Material GetRandom()
    {
        if ( materials == null || materials.Length == 0 ) return null;

        return materials[ Random.Range( 0, materials.Length ) ];
    }
}
