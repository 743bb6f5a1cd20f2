/*
 * Declares plain data types shared by the rest of the client: value structs that carry
 * configuration, start-up parameters and per-car diagnostic data, and enums that choose modes,
 * start conditions and AI debug message kinds. It has no methods or shared state, so the types
 * only carry values between other code. ScenarioDisplayInfo and WheelInstanceData are marked
 * [Serializable] so that Unity's serializer can store their fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using DORNEMEX.GameState;

/// <summary>
/// Pairs an integer car index with the participant identity for that car in a stage.
/// </summary>
public struct StageCarID{
    public int car;
    public ParticipantId participant_id;
}


public struct ScenarioPackConfiguration
{
    //General Configs
    public ScenarioPackId id;
    public string asset_bundle_path;
    public int display_order;
    public Sprite icon;
    public string pack_name;
    public ScenarioSet set;
    public bool is_sponsored;

    //Scenarios included in this pack using the format "FILE_PATH/FILE_NAME"
    public List<string> scenario_paths;
}

public struct RandomIncentiveOfferCreationParams
{
    public int leagueRank;
    public int standingsPosition;
    public ISeasonProgress seasonProgress;
    public int raceCountOverride;
}


public enum ScenarioSet
{
    DLC,
    Standard,
    FreeUpdate
};


public enum ScenarioStartLocation
{
    SSL_RAW,

    SSL_IN_PIT,
};


/// <summary>
/// Velocities that can be assigned to the starting player experience.
/// </summary>
public enum ScenarioStartVelocity
{
    SSV_V0_PLUS_RACINGLINE,

    /// <summary>
    /// Player starts with zero velocity.
    /// </summary>
    SSV_V0,
};

/// <summary>
/// Orientations that can be assigned to the starting player experience.
/// </summary>
public enum ScenarioStartOrientation
{
    SSO_CENTERLINE,

    SSO_RACINGLINE,

    /// <summary>
    /// RAW start
    /// </summary>
    SSO_RAW,
};

[Serializable]
public struct ScenarioDisplayInfo {
    /// <summary>
    /// The only member is None, with value zero, so a default-constructed ScenarioDisplayInfo
    /// already has a titlebarIconType of None.
    /// </summary>
    public enum SpriteType {
        None = 0
    }

    public int displayOrder;
    public ScenarioDisplayInfo.SpriteType titlebarIconType;
    public string friendlyName;
    public string introductoryMessage;
    public string introVideoName;
    public string rewardVideoName;
}


/// <summary>
/// The explicit values pin each member to a fixed integer. Reordering the members will not change
/// what a stored or passed number means. The default value 0 is AllowFadeout, not None.
/// </summary>
public enum STOP_MODE
{
    AllowFadeout = 0,
    Immediate = 1,
    None = 2
}

[Serializable]
public struct WheelInstanceData {
    public float main_index;
    public float combined_index;
}

internal enum TVCamGroup {
    TV_TRACK,
    TV_PIT1,
    TV_PIT2
}

/// <summary>
/// The values are explicit, so the default 0 maps to NONE and no prompt is implied by an unset
/// field.
/// </summary>
public enum UserControllerPromptType 
{
    NONE = 0,
    CONTROLLER = 1,
    USER = 2,
    CRITICAL_SAVE_ERROR = 3,
    DELETE_SAVE_CONFIRM = 4
}

public enum UICarCameraMode 
{
    NONE = 0,
    CHARACTER_CREATOR = 1,
    PAINTKIT = 2,
    CHAMPIONSHIP = 3,
    DRIVERSELECT = 4
}

namespace D2DConvertedDataWarehouse{
    /// <summary>
    /// An unset field of this enum defaults to its first member, which is Easier rather than
    /// Normal. RangeModifier likewise defaults to Wider, and Skill defaults to Easy.
    /// </summary>
    public enum DifficultyModifier{
        Easier,Normal,Harder
    }
    
    public enum RangeModifier{
        Wider,Normal,Tighter
    }
    
    public enum Skill{
        Easy,Medium,Hard,Expert
    }
}

namespace AIDebug{
    /// <summary>
    /// The values are implicit and number from 0 in declared order. Inserting or reordering members
    /// shifts the number of every later member, which matters wherever these are matched by integer
    /// value.
    /// </summary>
    public enum AIDebugMessage{        
        ADJUSTED_TARGET_FOR_PIT,ANTISTRAND,APPLY_CHECK,ASLEEP,BUMP,CONTACT_EFFECT,CONTACT_SLOWDOWN,CONTACT_BAD_LANE,CHECKER_SPEED_LIMIT,
        CHECKERACT_L,CHECKERACT_R,CRASH,DISABLED,DONTMOVE,EXCEPTION,FIX_RACETARGET_LAT,FOUROFF,PUSH,PUSH_SLOWDOWN,LONYIELD,PASSOVER_ON_L,PASSOVER_ON_R,
        PIT_DESIRE,PIT_LEAVING,PIT_TARGET,PUSHPASS_FREEZE,STEER_HYSTERIA,TROUBLE,TROUBLE_REPORTING,YELL_TARGET,HIGHLINE_EFFECT,HIGHLINE_FADE,HIGHLINE_GAIN,DRAFTBUDDY_IS_AHEAD,DRAFTBUDDY_IS_BEHIND,NO_THROTTLE,DRAFTBUDDY_SHOULD_NOT_BUMP,HANGOUT_ZONE,IS_HANGING_OUT
    }
    
    public struct ILSeg{
        public CalmeNo.Point2D p;
        public CalmeNo.Point2D r;
        public float curvature;
        public float width;
    }    
    
    public struct PhysDiags{
        /// <summary>
        /// Marshals the array inline as a fixed block of exactly four WheelDiags elements rather
        /// than as a pointer, so the struct's layout has a known size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public WheelDiags[] wheel;
    }

    public struct ProxerInfo{
        public int car_number;
        public CalmeNo.Point2D nose_dl;
        public CalmeNo.Point2D tail_dl;
        public CalmeNo.Point2D dv;
    }

    public struct TargetInfo{
        public CalmeNo.Point2D right;
        public float race_moveout;
        public float race_speed;
        public CalmeNo.Point2D race_targ;
        public CalmeNo.Point2D check_targ;        
        public CalmeNo.Point2D contact_targ;
    }
}

namespace BezierSolution{
    /// <summary>
    /// The defaults are the first members: None for LookAtMode and Once for TravelMode.
    /// </summary>
    public enum LookAtMode{
        None,
        Forward,
        SplineExtraData
    }

    public enum TravelMode{
        Once,
        Loop,
        PingPong
    }
}

namespace DustinHorne.Json.Examples {
    public enum JNObjectType {
        BaseClass,
        SubClass
    }
}
