using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.UpgradeData;
using DORNEMEX.TrackData;

namespace DORNEMEX.GameState
{
    public class UpgradeCollection : IUpgradeCollection
    {
        [Serializable]
        private class Data
        {
            public List<ScaledUpgrade> upgrades;
        };

        Data m_data;

        private void apply_deltas_to_car_upgrades(ref NHostData.CarUpgrades u,
                                                  ICarUpgradeDeltas d,
                                                  TrackType track_type,
                                                  UpgradeModAmount mod_amt)
        {
            float pow_factor = (mod_amt == null) ? 1.0f : mod_amt.power;
            float mass_factor = (mod_amt == null) ? 1.0f : mod_amt.mass;
            float drag_factor = (mod_amt == null) ? 1.0f : mod_amt.drag;
            float grip_factor = (mod_amt == null) ? 1.0f : mod_amt.grip;
            float downf_factor = (mod_amt == null) ? 1.0f : mod_amt.downforce;
            float damage_factor = (mod_amt == null) ? 1.0f : mod_amt.damage;

            u.redline_factor += d.redline_factor;
            u.torque_peak_rpm_factor += d.torque_peak_rpm_factor * pow_factor;
            u.power_peak_rpm_factor += d.power_peak_rpm_factor * pow_factor;
            u.mass_factor += d.mass_factor * mass_factor;

            u.front_downforce += d.front_downforce * downf_factor;
            u.rear_downforce += d.rear_downforce * downf_factor;
            u.front_compliance += d.front_compliance;
            u.rear_compliance += d.rear_compliance;
            u.brake_force += d.brake_force;
            u.damage_factor += d.damage_factor;
            u.damage_factor *= damage_factor;
            u.breakdown_factor += d.breakdown_factor;

            if (TrackDataUtil.IsTrackTypeDirt(track_type))
            {
                u.power_factor += d.dirt_power_factor * pow_factor;
                u.front_grip += d.dirt_front_grip * grip_factor;
                u.rear_grip += d.dirt_rear_grip * grip_factor;
                u.drag_factor += d.drag_factor * drag_factor;
            }
            else if (track_type == TrackType.SUPERSPEEDWAY)
            {
                u.power_factor += d.ss_power_factor * pow_factor;
                u.drag_factor += d.ss_drag_factor * drag_factor;
                u.front_grip += d.front_grip * grip_factor;
                u.rear_grip += d.rear_grip * grip_factor;
            }
            else
            {
                u.power_factor += d.power_factor * pow_factor;
                u.drag_factor += d.drag_factor * drag_factor;
                u.front_grip += d.front_grip * grip_factor;
                u.rear_grip += d.rear_grip * grip_factor;
            }
        }

        static bool upgrade_list_contains(IUpgradeList l, Func<IUpgradeInfo, bool> f)
        {
            foreach (IUpgradeInfo info in l)
            {
                if (f(info))
                {
                    return true;
                }
            }

            return false;
        }

        static void sanity_check_upgrade_list(IUpgradeList l)
        {
#if UNITY_EDITOR
            bool contains_comp = upgrade_list_contains(
                l, i => i.type == UpgradeType.COMPETITION
            );

            bool contains_exhib =
                upgrade_list_contains(l, i => i.type == UpgradeType.EXHIBITION) &&
                upgrade_list_contains(l, i => i.type == UpgradeType.EXHIBITION_REGIONAL) &&
                upgrade_list_contains(l, i => i.type == UpgradeType.EXHIBITION_GLOBAL);

            List<string> l_missing = new List<string>();
            if (!contains_comp)
            {
                l_missing.Add("competition");
            }

            if (!contains_exhib)
            {
                l_missing.Add("exhibition");
            }

            if (l_missing.Count != 0)
            {
                Debug.LogWarningFormat("Upgrade list does not contain upgrade of the following " +
                                       "types: {0}", String.Join(", ", l_missing.ToArray()));
            }
#endif
        }

        private bool upgrades_contains(UpgradeId upgrade)
        {
            return m_data.upgrades.Find(u => u.id == upgrade) != null;
        }

        public UpgradeCollection()
        {
            m_data = new Data();
            m_data.upgrades = new List<ScaledUpgrade>();
        }

        #region IUpgradeCollection
        public bool HasUpgrade(UpgradeId upgrade)
        {
            return upgrades_contains(upgrade);
        }

        public void AddUpgrade(UpgradeId upgrade, UpgradeModAmount upgrade_mod_amount)
        {
            IGameDataProvider gdp = GSProxy.gameState.GetGameDataProvider();
            bool has_pre = gdp.upgradeList.GetById(upgrade).hasPrerequisite;

            m_data.upgrades.Add(new ScaledUpgrade(upgrade, upgrade_mod_amount));
        }

        public NHostData.CarUpgrades GetCarUpgrades(TrackType track_type)
        {
            // default car upgrades
            NHostData.CarUpgrades u = CarDataProvider.MakeDefaultUpgrade();

            var upgrade_list = GSProxy.gameState.GetGameDataProvider().upgradeList;
            sanity_check_upgrade_list(upgrade_list);

            foreach (IUpgradeInfo info in upgrade_list)
            {
                if (info.type == UpgradeType.BASE)
                {
                    apply_deltas_to_car_upgrades(ref u, info.upgradeDeltas, track_type, null);
                }
                else if (info.type == UpgradeType.COMPETITION &&
                         CompetitionMode.IsCompetitionModeEnabled())
                {
                    apply_deltas_to_car_upgrades(ref u, info.upgradeDeltas, track_type, null);
                }
            }

            foreach (ScaledUpgrade u_list in m_data.upgrades)
            {
                IUpgradeInfo upgrade_info = upgrade_list.GetById(u_list.id);
                apply_deltas_to_car_upgrades(ref u, upgrade_info.upgradeDeltas, track_type,
                                             u_list.modAmount);
            }

            return u;
        }

        public object GetSaveData()
        {
            return m_data;
        }

        public bool NotifyLoad(object data)
        {
            m_data = data as Data;
            return m_data != null;
        }
        #endregion
    };
}
