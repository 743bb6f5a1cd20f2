// Stand-in for the FMOD Studio enums, callback types and structs that the game uses.
using System;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING,
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        CREATE_PROGRAMMER_SOUND = 0x1,
        DESTROY_PROGRAMMER_SOUND = 0x2,
        DESTROYED = 0x4,
        SOUND_PLAYED = 0x8,
        SOUND_STOPPED = 0x10,
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, EventInstance _event, IntPtr parameters);

    public enum EVENT_PROPERTY
    {
        SCHEDULE_LOOKAHEAD,
    }

    public enum PARAMETER_TYPE
    {
        GAME_CONTROLLED,
    }

    /// <summary>
    /// Unlike FMOD's plain struct, this one defines value equality and a hash over both words.
    /// </summary>
    public struct PARAMETER_ID : IEquatable<PARAMETER_ID>
    {
        public uint data1;
        public uint data2;

        public bool Equals(PARAMETER_ID other)
        {
            return data1 == other.data1 && data2 == other.data2;
        }

        public override bool Equals(object other)
        {
            return other is PARAMETER_ID && Equals((PARAMETER_ID)other);
        }

        public override int GetHashCode()
        {
            return (int)(data1 ^ (data2 * 31));
        }
    }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_ID id;
        public PARAMETER_TYPE type;
        public float defaultvalue;
    }

    /// <summary>
    /// A user property of an event, as the sound designer typed it: read as the type asked for.
    /// </summary>
    public struct USER_PROPERTY
    {
        public string name;
        /// <summary>
        /// FMOD's struct also has a type field; this one keeps only the boxed value, so each reader
        /// gives 0, false or null when the value is of another type.
        /// </summary>
        private object m_value;

        internal USER_PROPERTY(string name, object value)
        {
            this.name = name;
            m_value = value;
        }

        public string stringValue()
        {
            return m_value as string;
        }

        public int intValue()
        {
            return m_value is int ? (int)m_value : 0;
        }

        public float floatValue()
        {
            return m_value is float ? (float)m_value : 0.0f;
        }

        public bool boolValue()
        {
            return m_value is bool ? (bool)m_value : false;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PROGRAMMER_SOUND_PROPERTIES
    {
        public IntPtr sound;
        public int subsoundIndex;
    }
}
