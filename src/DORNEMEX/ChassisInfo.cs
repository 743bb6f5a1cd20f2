/*
 * Designer asset describing one chassis: resource ids for the car, tires and car loader, a display
 * name, available manufacturers, chassis and lite physics settings, career and misc data,
 * driving-aid UI, shadow imposter scales and filth settings. Everything is exposed only through
 * explicit IChassisInfo implementations, so code must hold the asset as IChassisInfo to read any
 * of it. The id comes from a referenced ChassisIdAsset rather than a field on this asset. Career
 * data, misc data and driving-aid UI are reachable both as properties and as Get methods that
 * return the same fields.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DORNEMEX
{
    [CreateAssetMenu(fileName = "New Chassis Info.asset", menuName = "DORNEMEX/Chassis Info")]
    public class ChassisInfo : ScriptableObject, IChassisInfo
    {
        [SerializeField]
        private ChassisIdAsset id_asset;
        [SerializeField]
        private string _resourceId;
        [SerializeField]
        private string _tiresResourceId;
        [SerializeField]
        private string _carloaderResourceId;
        [SerializeField]
        private string _displayName;
        [SerializeField]
        private List<ManufacturerInfo> _manufacturers;
        [SerializeField]
        private NextChassis.Chassis _chassis;
        [SerializeField]
        private CareerChassisData _career_data;
        [SerializeField]
        private MiscChassisData _misc_data;
        [SerializeField]
        private UIDrivingAidsAsset _ui_driving_aids;
        [SerializeField]
        private LitePhysicsAsset _lite_physics;
        [SerializeField]
        private Vector3[] _shadow_imposter_scales;
        [SerializeField]
        private FilthSettings _filth_settings;

        ChassisId IChassisInfo.id { get { return id_asset.id; } }
        string IChassisInfo.resourceId { get { return _resourceId; } }
        string IChassisInfo.tiresResourceId { get { return _tiresResourceId; } }
        string IChassisInfo.carloaderResourceId { get { return _carloaderResourceId; } }
        string IChassisInfo.displayName { get { return _displayName; } }
        List<ManufacturerInfo> IChassisInfo.manufacturers { get { return _manufacturers; } }
        NextChassis.Chassis IChassisInfo.chassis { get { return _chassis; } }
        Vector3[] IChassisInfo.shadowImposterScales { get { return _shadow_imposter_scales; } }
        CareerChassisData IChassisInfo.careerData { get { return _career_data; } }
        MiscChassisData IChassisInfo.miscData { get { return _misc_data; } }
        UIDrivingAidsAsset IChassisInfo.uiDrivingAids { get { return _ui_driving_aids; } }
        LitePhysicsAsset IChassisInfo.litePhysics { get { return _lite_physics; } }
        FilthSettings IChassisInfo.filthSettings { get { return _filth_settings; } }

        CareerChassisData IChassisInfo.GetCareerData()
        {
            return _career_data;
        }

        MiscChassisData IChassisInfo.GetMiscData()
        {
            return _misc_data;
        }

        UIDrivingAidsAsset IChassisInfo.GetUIDrivingAidsAsset()
        {
            return _ui_driving_aids;
        }

        /// <summary>
        /// Linear search by manufacturer id; when none matches, List.Find yields the default value
        /// of ManufacturerInfo.
        /// </summary>
        ManufacturerInfo IChassisInfo.GetManufacturer(ManufacturerId id)
        {
            return _manufacturers.Find((ManufacturerInfo p) => p.id == id);
        }

        /// <summary>
        /// The first entry in the inspector list is the default, so list order matters; an empty
        /// list makes the List indexer throw.
        /// </summary>
        ManufacturerInfo IChassisInfo.GetDefaultManufacturer()
        {
            return _manufacturers[0];
        }
    }
}
