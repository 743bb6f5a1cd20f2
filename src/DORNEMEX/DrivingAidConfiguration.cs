/*
 * Holds one value per driving aid as public floats and gives enum-keyed access to them, plus
 * cloning, tolerance-based equality and a check for whether every aid is near zero. A
 * ScriptableObject wrapper lets presets be authored as assets and marks the configuration for JSON
 * serialization.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DORNEMEX
{
    [System.Serializable]
    public class DrivingAidConfiguration
    {
        public float drivingAssist;
        public float stabilityHelp;
        public float steeringHelp;
        public float offThrottleOversteer;
        public float brakeOversteer;
        public float wallAvoidance;

        /// <summary>
        /// One switch shared by Get and Set. op receives the chosen field's current value, and its
        /// result is written back and returned. Get passes the identity, so the write leaves the
        /// value as it was, while Set passes a function that returns val. An aid not listed falls
        /// to default, which returns 0 and stores nothing.
        /// </summary>
        private float apply_f(DrivingAid aid, Func<float,float> op)
        {
            switch (aid)
            {
                case DrivingAid.BrakeOversteer:
                    brakeOversteer = op(brakeOversteer);
                    return brakeOversteer;
                case DrivingAid.StabilityHelp:
                    stabilityHelp = op(stabilityHelp);
                    return stabilityHelp;
                case DrivingAid.DrivingAssist:
                    drivingAssist = op(drivingAssist);
                    return drivingAssist;
                case DrivingAid.SteeringHelp:
                    steeringHelp = op(steeringHelp);
                    return steeringHelp;
                case DrivingAid.OffThrottleOversteer:
                    offThrottleOversteer = op(offThrottleOversteer);
                    return offThrottleOversteer;
                case DrivingAid.WallAvoidance:
                    wallAvoidance = op(wallAvoidance);
                    return wallAvoidance;
                default:
                    return 0.0f;
            }
        }

        public void Set(DrivingAid aid, float val)
        {
            apply_f(aid, (float x) => val);
        }

        public float Get(DrivingAid aid)
        {
            return apply_f(aid, (float val) => val);
        }

        /// <summary>
        /// A memberwise copy is enough because every field is a float, so the clone shares no state
        /// with the original.
        /// </summary>
        public DrivingAidConfiguration Clone()
        {
            return (DrivingAidConfiguration)MemberwiseClone();
        }

        /// <summary>
        /// Compares every aid with a 0.001 tolerance: 0.5 against 0.5005 counts as equal, 0.5
        /// against 0.502 does not. d must not be null.
        /// </summary>
        public bool IsEqual(DrivingAidConfiguration d)
        {
            bool equal = true;

            DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist((DrivingAid aid) =>
                {
                    if (Mathf.Abs(Get(aid) - d.Get(aid)) > 0.001f)
                        equal = false;
                });

            return equal;
        }

        /// <summary>
        /// Counts as expert when every aid is within 0.01 of zero, so 0.005 passes and 0.02 fails.
        /// Aids the switch does not handle read as 0 and so never fail the check.
        /// </summary>
        public bool IsApparentlyExpert()
        {
            Func<float, bool> close_enough_to_zero = (float a) =>
                            {
                                return (Mathf.Abs(a) < 0.01f);
                            };

            bool is_expert = true;

            DrivingAidHelper.ForAllDrivingAidsThatCanPossiblyExist((DrivingAid aid) =>
                {
                    if (!close_enough_to_zero(Get(aid)))
                        is_expert = false;
                });

            return is_expert;
        }
    }

    [CreateAssetMenu(fileName = "New Driving Aid Configuration.asset", menuName = "DORNEMEX/Driving Aids Preset Data")]
    public class DrivingAidConfigurationAsset : ScriptableObject
    {
        [SerializeField]
        [JsonProperty]
        private DrivingAidConfiguration m_data;

        public DrivingAidConfiguration GetData()
        {
            return m_data;
        }
    }
}
