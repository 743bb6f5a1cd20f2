// Stand-in for the FMOD core enums and structs that the game uses.
using System;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_FILE_NOTFOUND,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
    }

    [Flags]
    public enum MODE : uint
    {
        DEFAULT = 0,
        LOOP_OFF = 0x1,
        /// <summary>
        /// These flag values differ from FMOD's, where _2D is 0x8 and _3D is 0x10.
        /// </summary>
        _2D = 0x2,
        _3D = 0x4,
        CREATESAMPLE = 0x8,
    }

    public enum SPEAKERMODE
    {
        STEREO,
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }
}
