/*
 * An asset describing a manufacturer. Its id is read through the referenced id asset, so id_asset
 * must be assigned before id is used.
 */
using UnityEngine;



namespace DORNEMEX
{
    [CreateAssetMenu( fileName = "New Manufacturer Info.asset", menuName = "DORNEMEX/Manufacturer Info" )]
    public class ManufacturerInfo : ScriptableObject
    {
        public ManufacturerIdAsset id_asset;
        public ManufacturerId id { get { return id_asset.id; } }

        public string displayName;
        public string resourceId;
    }
}
