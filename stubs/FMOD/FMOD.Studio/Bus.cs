// Stand-in for an FMOD Studio bus: it keeps the volume and mute set on it, and its channel group.
using System;

namespace FMOD.Studio
{
    public struct Bus
    {
        public IntPtr handle;

        internal Bus(IntPtr h)
        {
            handle = h;
        }

        private BusState state
        {
            get { return HandleTable.Get<BusState>(handle); }
        }

        public RESULT setVolume(float volume)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.volume = volume;
            return RESULT.OK;
        }

        /// <summary>
        /// finalvolume is the volume as heard: zero while muted.
        /// </summary>
        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var s = state;
            volume = s == null ? 0.0f : s.volume;
            finalvolume = s == null || s.muted ? 0.0f : s.volume;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setMute(bool mute)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.muted = mute;
            return RESULT.OK;
        }

        public RESULT lockChannelGroup()
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            ++s.lock_count;
            return RESULT.OK;
        }

        public RESULT unlockChannelGroup()
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (s.lock_count > 0)
            {
                --s.lock_count;
            }
            return RESULT.OK;
        }

        /// <summary>
        /// This stub has had the channel group since the bus was created, so this call succeeds
        /// whether or not the group is locked; in FMOD the group may not exist until the bus is in
        /// use or locked and commands are flushed.
        /// </summary>
        public RESULT getChannelGroup(out ChannelGroup group)
        {
            var s = state;
            group = s == null ? default(ChannelGroup) : s.channel_group;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    internal sealed class BusState
    {
        public readonly Bus bus;
        public readonly ChannelGroup channel_group = ChannelGroupState.Create(MODE.DEFAULT);
        public float volume = 1.0f;
        public bool muted;
        public int lock_count;

        public BusState()
        {
            bus = new Bus(HandleTable.Add(this));
        }
    }
}
