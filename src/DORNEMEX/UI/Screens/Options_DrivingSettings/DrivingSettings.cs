/*
 * Holds one snapshot of the driving-aid and AI options so the options screen can build, compare
 * and show them. GetDrivingSettingsFromSettings fills a snapshot from the main settings data plus
 * the first settings addendum. Equals compares two snapshots field by field.
 * ConvertPercentToPercentStep turns a slider fraction into a whole-number label in steps of 5.
 */
using DORNEMEX.GameState;
using static DORNEMEX.GameState.Settings;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_DrivingSettings
{
    internal class DrivingSettings
    {
        // The driving settings boil down to this:
        public DrivingAidPreset drivingAidPreset;
        /// <summary>
        /// Compared with IsEqual rather than ==, and cloned when a snapshot is filled from the
        /// settings data.
        /// </summary>
        public DrivingAidConfiguration customDrivingAids;
        public PhysType.AIPackSpread aiPackSpread;
        public PhysType.AIStability aiStability;
        public PhysType.AIRecovery aiRecovery;
        public PhysType.AIStartingGridSpread aiStartingGridSpread;
        public PhysType.AIMechanicalFailures aiMechanicalFailures;
        public PhysType.AITireWear aiTireWear;
        public PhysType.AIFuelConsumption aiFuelConsumption;
        /// <summary>
        /// Despite the AI prefix, this is read from and written back to the player collision
        /// recovery aid setting.
        /// </summary>
        public PhysType.PlayerCollisionRecoveryAid aiImpactForces;
        /// <summary>
        /// Maps to the enableDraftBuddies setting.
        /// </summary>
        public bool aiDraftPartnersEnabled;
        public PhysType.DraftInfluenceFactor draftSuperSpeedway;
        public PhysType.DraftInfluenceFactor draftOther;

        /// <summary>
        /// The only field taken from the Patch1 addendum instead of the main settings data.
        /// </summary>
        public AICarsInPracticeSetting aiCarsInPractice;

        public static bool Equals(DrivingSettings a, DrivingSettings b)
        {
            // Both arguments must be non-null, because fields are read from each without checks.
            // Every comparison is evaluated before the results are combined.
            bool preset_ok = a.drivingAidPreset == b.drivingAidPreset;
            bool pack_spread_ok = a.aiPackSpread == b.aiPackSpread;
            bool stability_ok = a.aiStability == b.aiStability;
            bool recover_ok = a.aiRecovery == b.aiRecovery;
            bool starting_grid_ok = a.aiStartingGridSpread == b.aiStartingGridSpread;
            bool failures_ok = a.aiMechanicalFailures == b.aiMechanicalFailures;
            bool wear_ok = a.aiTireWear == b.aiTireWear;
            bool fuel_ok = a.aiFuelConsumption == b.aiFuelConsumption;
            bool impact_ok = a.aiImpactForces == b.aiImpactForces;
            bool draft_ok = a.aiDraftPartnersEnabled == b.aiDraftPartnersEnabled;
            bool drafter_influence_superspeedway_ok = a.draftSuperSpeedway == b.draftSuperSpeedway;
            bool drafter_influence_other_ok = a.draftOther == b.draftOther;
            bool drivingAids_ok = a.customDrivingAids.IsEqual(b.customDrivingAids);
            bool carsInPractice_ok = a.aiCarsInPractice == b.aiCarsInPractice;

            // A single differing field among the fourteen makes the result false.
            return preset_ok
                   && pack_spread_ok && stability_ok && recover_ok && starting_grid_ok
                   && failures_ok && wear_ok && fuel_ok && impact_ok && draft_ok
                   && drafter_influence_superspeedway_ok && drafter_influence_other_ok
                   && drivingAids_ok && carsInPractice_ok;
        }

        public static DrivingSettings GetDrivingSettingsFromSettings(
            GameState.Settings.Data sd, GameState.SettingsAddenda.Patch1Data p1d)
        {
            // Enum and bool fields are assigned directly. Only the custom aids are cloned, so the
            // snapshot does not hold sd's own instance.
            DrivingSettings ds = new DrivingSettings()
            {
                drivingAidPreset = sd.drivingAidsPreset,
                customDrivingAids = sd.customDrivingAids.Clone(),
                aiPackSpread = sd.aiPackSpread,
                aiStability = sd.aiStability,
                aiRecovery = sd.aiRecovery,
                aiStartingGridSpread = sd.aiStartingGridSpread,
                aiMechanicalFailures = sd.aiMechanicalFailures,
                aiTireWear = sd.aiTireWear,
                aiFuelConsumption = sd.aiFuelConsumption,
                aiDraftPartnersEnabled = sd.enableDraftBuddies,
                aiImpactForces = sd.playerCollisionRecoveryAid,
                draftOther = sd.draftFactorOther,
                draftSuperSpeedway = sd.draftFactorSuperSpeedway,
                aiCarsInPractice = p1d.aiCarsInPractice,
            };

            return ds;
        }

        /// <summary>
        /// The difficulty sliders are stepped by 5%.
        /// </summary>
        /// <param name="percent">A floating point number between 0.0 and 1.0 inclusive</param>
        /// <returns>A string containing a whole number between 0 and 100 inclusive</returns>
        public static string ConvertPercentToPercentStep(float percent)
        {
            // i runs from 0 to 20, testing 0.00, 0.05, up to 1.00. Approximately tolerates float
            // rounding, so 0.35f matches at i = 7 and returns "35", while 0.33f or 1.2f match
            // nothing.
            for (int i = 0; i <= 20; i++)
            {
                if (Mathf.Approximately((float)i * 0.05f, percent))
                {
                    return (i * 5).ToString();
                }
            }

            // The above loop should basically never fail, but in the event the game doesn't
            // provide a consistent percentage return, we'll just catch everything and forward it to zero
            return "0";
        }
    }
}
