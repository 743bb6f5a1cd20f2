using UnityEngine;

/// <summary>
/// A stored garage setup, such as a track's default, advanced or AI setup.
/// </summary>
[CreateAssetMenu(fileName = "New Garage Setup.asset", menuName = "DORNEMEX/Physics/Garage Setup")]
public class GarageSetupAsset : ScriptableObject
{
    public NHostData.GarageSetup setup;
}
