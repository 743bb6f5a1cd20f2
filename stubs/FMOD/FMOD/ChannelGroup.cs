// Stand-in for an FMOD channel group: the mixing node of an event or bus. It keeps the 3D level
// and mode set on it and reads the core system's clock.
namespace FMOD
{
    public struct ChannelGroup
    {
        public global::System.IntPtr handle;

        internal ChannelGroup(global::System.IntPtr h)
        {
            handle = h;
        }

        private ChannelGroupState state
        {
            get { return HandleTable.Get<ChannelGroupState>(handle); }
        }

        public RESULT getDSPClock(out ulong dspclock, out ulong parentclock)
        {
            dspclock = 0;
            parentclock = 0;
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            // The clock here is the wall time since the core system was created, times
            // SAMPLE_RATE, and the parent clock is the same value; in FMOD the DSP clock advances
            // as the mixer processes audio.
            dspclock = CoreState.DSPClock;
            parentclock = dspclock;
            return RESULT.OK;
        }

        public RESULT set3DLevel(float level)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.level_3d = level;
            return RESULT.OK;
        }

        public RESULT get3DLevel(out float level)
        {
            var s = state;
            level = s == null ? 0.0f : s.level_3d;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getMode(out MODE mode)
        {
            var s = state;
            mode = s == null ? MODE.DEFAULT : s.mode;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    internal sealed class ChannelGroupState
    {
        public float level_3d = 1.0f;
        public MODE mode;
        public bool port_attached;
        public uint port_type;
        public ulong port_index;

        public ChannelGroupState(MODE mode)
        {
            this.mode = mode;
        }

        public static ChannelGroup Create(MODE mode)
        {
            return new ChannelGroup(HandleTable.Add(new ChannelGroupState(mode)));
        }

        public static void Release(ChannelGroup cg)
        {
            HandleTable.Remove(cg.handle);
        }
    }
}
