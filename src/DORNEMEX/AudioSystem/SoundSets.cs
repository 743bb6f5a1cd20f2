using System;
using System.Collections.Generic;
using DORNEMEX.AudioSystem.SerializableTypes;
using FMODUnity;

namespace DORNEMEX.AudioSystem
{
    /// <summary>
    /// Sounds that belong to one chassis; ChassisID picks the chassis.
    /// </summary>
    [Serializable]
    public class ChassisAudio
    {
        public ChassisIdAsset ChassisID;
    }

    [Serializable]
    public class ChassisEngineSounds : ChassisAudio
    {
        /// <summary>
        /// The sound bank that holds these events.
        /// </summary>
        public string Bank;
        [EventRef] public string Engine;
        [EventRef] public string AI_Engine;
        [EventRef] public string Exhaust;
        [EventRef] public string AI_Exhaust;
    }

    [Serializable]
    public class ChassisTransmissionSounds : ChassisAudio
    {
        [EventRef] public string Shift;
        [EventRef] public string AI_Shift;
        [EventRef] public string Trans_In;
        [EventRef] public string AI_Trans_In;
        [EventRef] public string Trans_Out;
        [EventRef] public string AI_Trans_Out;
    }

    [Serializable]
    public class MiscSoundSet
    {
        [EventRef] public string Starter;
        [EventRef] public string Suspension;
        [EventRef] public string CrashSound;
        [EventRef] public string CrowdNoise;
        [EventRef] public string CrowdSnapshot;
        [EventRef] public string BassBoostSnapshot;
    }

    /// <summary>
    /// The tire sounds on each surface, one entry a SurfaceSound, for player and AI cars.
    /// </summary>
    [Serializable]
    public class SurfaceSoundSet
    {
        public FMOD_EventWrapper[] Player = new FMOD_EventWrapper[(int)SurfaceSound.MAX];
        public FMOD_EventWrapper[] AI = new FMOD_EventWrapper[(int)SurfaceSound.MAX];

        public bool is_valid()
        {
            return Player != null && AI != null
                && Player.Length == (int)SurfaceSound.MAX && AI.Length == (int)SurfaceSound.MAX;
        }
    }

    [Serializable]
    public class JingleCategoryInfos
    {
        public List<JingleInfo> JingleInfos = new List<JingleInfo>();
    }

    /// <summary>
    /// The jingles of each JingleCategory, indexed by category, and the snapshot played under them.
    /// </summary>
    [Serializable]
    public class JingleSoundSet
    {
        public JingleCategoryInfos[] JingleCategories;
        [EventRef] public string JingleSnapshot;
    }

    /// <summary>
    /// One spotter voice: the bank holding it, its name in the options, and whether it comes
    /// with downloadable content (and which unlock key then).
    /// </summary>
    [Serializable]
    public class SpotterBankInfo
    {
        public string id;
        public string FriendlyName;
        public string Bank;
        public bool IsDefault;
        public bool IsDLC;
        public string DLCUnlockKey;
    }
}
