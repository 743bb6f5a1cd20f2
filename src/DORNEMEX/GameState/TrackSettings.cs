/*
 * Holds the player's track settings, starting from the Normal experience defaults. Get normally
 * returns the stored instance itself, but in competition mode it returns a copy with AI forced to
 * custom level 105, leaving the stored settings untouched. Saving hands out the stored Data object
 * and loading adopts whatever Data object is passed in.
 */
using UnityEngine;

namespace DORNEMEX.GameState
{
    public class TrackSettings
    {
        /// <summary>
        /// Serializable so the whole object can be stored directly as save data.
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public TrackSettingsConfig.AIFactorType aiFactor;
            public int custom_ai;
            public TrackSettingsConfig.DamageSettings damage;
            public TrackSettingsConfig.RaceLengthType raceLength;
            public TrackSettingsConfig.WearFactorType wearFactor;

            //settings hidden from the ui but configurable via settings file
            public PhysType.PlayerTireWear playerTireWear;
            public PhysType.PlayerTireWearGripFalloff playerTireWearGripFalloff;
            public TrackSettingsConfig.FlagSettingsType flag;
            public TrackSettingsConfig.EnableStagesType enableStages;

            /// <summary>
            /// MemberwiseClone gives a shallow copy; all fields are copied by assignment.
            /// </summary>
            public Data Clone()
            {
                return (Data)MemberwiseClone();
            }

            /// <summary>
            /// Copies seven fields; playerTireWear and playerTireWearGripFalloff keep this object's
            /// values.
            /// </summary>
            public void Set(Data d)
            {
                aiFactor = d.aiFactor;
                custom_ai = d.custom_ai;
                damage = d.damage;
                raceLength = d.raceLength;
                wearFactor = d.wearFactor;
                flag = d.flag;
                enableStages = d.enableStages;
            }

            /// <summary>
            /// Compares the same seven fields as Set and ignores the two tire-wear settings.
            /// </summary>
            public bool IsEqual(Data d)
            {
                return aiFactor == d.aiFactor &&
                    custom_ai == d.custom_ai &&
                    damage == d.damage &&
                    raceLength == d.raceLength &&
                    wearFactor == d.wearFactor &&
                    flag == d.flag &&
                    enableStages == d.enableStages;
            }
        }

        private Data m_data;

        public TrackSettings()
        {
            m_data = TrackSettingsDefaults.MakeDefaults(Settings.Experience.Normal);
        }

        /// <summary>
        /// Outside competition mode the caller receives the live object, so any change it makes
        /// alters the stored settings.
        /// </summary>
        public Data Get()
        {
            if (CompetitionMode.IsCompetitionModeEnabled())
            {
                var data = m_data.Clone();
                data.custom_ai = 105;
                data.aiFactor = TrackSettingsConfig.AIFactorType.CUSTOM;
                return data;
            }

            return m_data;
        }

        public object GetTrackSettingsSaveData()
        {
            return m_data;
        }

        /// <summary>
        /// A null or non-Data object returns false and keeps the current settings; otherwise the
        /// passed object is stored as is, not copied.
        /// </summary>
        public bool NotifyTrackSettingsLoad(object o)
        {
            Data data = o as Data;
            if(data == null)
            {
                return false;
            }
            m_data = data;
            return true;
        }
    }
}
