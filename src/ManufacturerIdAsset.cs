using UnityEngine;

/// <summary>
/// Can be created from the DORNEMEX/Manufacturer Id asset menu; it adds no members of its own.
/// </summary>
[CreateAssetMenu(fileName = "New Manufacturer ID.asset", menuName = "DORNEMEX/Manufacturer Id")]
public class ManufacturerIdAsset : BaseIdAsset<string, ManufacturerId>
{
}
