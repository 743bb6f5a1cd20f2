using System.Runtime.InteropServices;

namespace PhysType
{
    /// <summary>
    /// The options a race starts with, handed to PhysicsBegin.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class GameOptions
    {
        public DamageMode damage_mode;
        public Rules rules;
        public FieldType field_type;
        public int heat_laps;
        public int b_main_laps;
        public int race_laps;
        public GhostCarType ghost_type;
        public AIStrength ai_strength;
        public int ai_custom_strength;
        public AIPackSpread ai_pack_spread;
        public AITireWear ai_tire_wear;
        public AIFuelConsumption ai_fuel_consumption;
        public PlayerTireWear player_tire_wear;
        public PlayerTireWearGripFalloff player_tire_wear_grip_falloff;
        public DraftInfluenceFactor draft_influence_factor;
        public float physics_wear_factor;
        public int flags;
        public bool start_race_in_carlist_order;
    }

    /// <summary>
    /// How willing an AI car is to bump a player to help its draft partner; a negative value
    /// leaves the physics' default.
    /// </summary>
    public struct DraftBuddyConfiguration
    {
        public float vs_player_active_t;
        public float vs_player_inactive_t;
    }
}
