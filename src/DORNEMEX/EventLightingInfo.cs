using System;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// An event's lighting for each of its sessions: which sky to use, the sun direction override
    /// and the fog.
    /// </summary>
    [Serializable]
    public class EventLightingInfo
    {
        [Serializable]
        public class Mode
        {
            public int skyIdx;
            public Vector3 sunOverride;
            public FogInfo fogInfo;
        }

        public Mode practice;
        public Mode qualify;
        public Mode stage1;
        public Mode stage2;
        public Mode stage3;
    }
}
