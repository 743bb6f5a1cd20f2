using UnityEngine;

namespace DORNEMEX.GameState
{
    /// <summary>
    /// Per-stat multipliers for one bought upgrade; each scales the matching delta of that upgrade
    /// when car performance is built.
    /// </summary>
    [System.Serializable]
    public class UpgradeModAmount
    {
        public float mass;
        public float power;
        public float drag;
        public float grip;
        public float downforce;
        public float damage;

        public UpgradeModAmount()
        {
            // The values that we are setting to 1 are not curently changable
            // values in the War Room. We may eventually want to allow them to
            // be. There may be deltas in the data files for these tunables
            // applied at non-upgrade-modifiable aspects of the upgrade
            // collection. e.g., see UpgradeCollection.apply_deltas_to_car_upgrades.

            this.mass = 1f;
            this.power = 1f;
            this.drag = 1f;
            this.grip = 1f;
            this.damage = 1f;
        }
    }

    /// <summary>
    /// Pairs an upgrade id with its multipliers so the same upgrade can be applied at different
    /// strengths.
    /// </summary>
    [System.Serializable]
    public class ScaledUpgrade
    {
        public UpgradeId id;
        public UpgradeModAmount modAmount;

        public ScaledUpgrade(UpgradeId upgrade, UpgradeModAmount mod_amount)
        {
            id = upgrade;
            modAmount = mod_amount;
        }

        /// <summary>
        /// Leaves modAmount null, which is applied as a factor of 1 on every stat.
        /// </summary>
        public ScaledUpgrade()
        {
        }
    }
}
