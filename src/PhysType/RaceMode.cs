namespace PhysType
{
    /// <summary>
    /// The session the simulation runs. The RM_ modes are the real sessions, in raceday order;
    /// the VRM_ modes are transitional states that the client requests and reads back.
    /// </summary>
    public enum RaceMode
    {
        RM_INVALID = -1,
        RM_PRACTICE,
        RM_QUALIFY,
        RM_RACE,
        VRM_SLEEPY_PRACTICE,
        VRM_PLAYER_ENTERING_ACTIVE_EVENT,
        VRM_ENTERING_ACTIVE_EVENT_NONINTERACTIVE,
        VRM_RESTARTING_INTERACTIVE_PRACTICE_MODE,
        VRM_RACE_LONG_INTRO,
        VRM_BURNOUT_MODE
    }

    public enum PhysicsRestartType
    {
        PHYSRESTART_CONTINUE,
        STANDARD,
        WEEKEND
    }

    public enum RaceFlag
    {
        RF_INVALID = -1,
        RF_NONE,
        RF_GREEN,
        RF_YELLOW_ROLLING_START,
        RF_YELLOW_STAGE,
        RF_YELLOW_MAYHEM,
        RF_YELLOW_END_OF_RACE
    }

    /// <summary>
    /// Flag rules of a race, from none to every flag with strict yellows.
    /// </summary>
    public enum Rules
    {
        FLAGS_NONE,
        FLAGS_BLACK_ONLY,
        FLAGS_ALL,
        FLAGS_ALL_STRICT_YELLOWS,
        FLAGS_ALL_MANUAL
    }

    public enum DamageMode
    {
        DMG_OFF,
        DMG_NORMAL,
        DMG_FULL
    }

    public enum FieldType
    {
        FIELD_SINGLEPLAYER,
        FIELD_MULTIPLAYER,
        FI_SCENARIO
    }

    public enum GhostCarType
    {
        GC_NONE
    }

    public enum AIStrength
    {
        AI_CUSTOM
    }

    public enum AITireWear
    {
        ATW_SLOWER,
        ATW_NORMAL,
        ATW_FASTER
    }

    public enum PlayerTireWear
    {
        PTW_SLOWER,
        PTW_NORMAL,
        PTW_FASTER
    }

    public enum PlayerTireWearGripFalloff
    {
        PTG_LESS,
        PTG_NORMAL,
        PTG_MORE
    }

    public enum DraftInfluenceFactor
    {
        DIF_LOWEST,
        DIF_LOW,
        DIF_NORMAL,
        DIF_HIGH
    }

    public enum PlayerCollisionRecoveryAid
    {
        PCRA_NORMAL,
        PCRA_MORE
    }

    [System.Flags]
    public enum GameOptionsFlags
    {
        useFakeLights = 1 << 0,
        useMPTrn = 1 << 1
    }

    /// <summary>
    /// Debug bits of GameOptions.flags, above the GameOptionsFlags bits.
    /// </summary>
    public static class GameOptionFlags
    {
        public const int LOG_AI = 1 << 8;
        public const int TESTING_AI_ENTHUSIASTIC = 1 << 9;
        public const int DISABLE_CATCHUP_MODE = 1 << 10;
        public const int DANGER_DISABLE_HEATS = 1 << 11;
    }

    [System.Flags]
    public enum DriverStatus
    {
        DRIVERSTATUS_IS_PLAYER = 1 << 0,
        DRIVERSTATUS_IN_LANE = 1 << 1,
        DRIVERSTATUS_IN_STALL = 1 << 2,
        DRIVERSTATUS_PIT_DESIRE = 1 << 3,
        DRIVERSTATUS_PIT_SOON = 1 << 4,
        DRIVERSTATUS_PLAYER_STRANDED = 1 << 5
    }

    public enum CarType
    {
        RACE_CAR,
        PACE_CAR
    }
}
