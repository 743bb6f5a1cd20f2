// Stand-in for the FMOD core system. There is no output device: the mixer's clock runs on real
// time at a fixed sample rate, sounds are created from files that exist and never heard, and a
// channel group sent to a port keeps that port.
using System.Diagnostics;
using System.IO;

namespace FMOD
{
    public struct System
    {
        public const int SAMPLE_RATE = 48000;

        public global::System.IntPtr handle;

        internal System(global::System.IntPtr h)
        {
            handle = h;
        }

        private CoreState state
        {
            get { return HandleTable.Get<CoreState>(handle); }
        }

        public RESULT createSound(string name, MODE mode, out Sound sound)
        {
            sound = default(Sound);
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            // Only the file's existence is checked. The file is never opened or decoded, so a file
            // FMOD cannot read still succeeds here; FMOD reports a format error.
            if (string.IsNullOrEmpty(name) || !File.Exists(name))
            {
                return RESULT.ERR_FILE_NOTFOUND;
            }
            sound.handle = HandleTable.Add(new SoundState(name, mode));
            return RESULT.OK;
        }

        public RESULT getSoftwareFormat(out int samplerate, out SPEAKERMODE speakermode, out int numrawspeakers)
        {
            // These are fixed values whatever was configured, and they are filled in even for an
            // invalid handle; FMOD reports the mixer's actual format.
            samplerate = SAMPLE_RATE;
            speakermode = SPEAKERMODE.STEREO;
            numrawspeakers = 2;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT attachChannelGroupToPort(uint portType, ulong portIndex, ChannelGroup channelgroup)
        {
            var cg = HandleTable.Get<ChannelGroupState>(channelgroup.handle);
            if (state == null || cg == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            // The port is only recorded here, and no audio is routed to it as in FMOD.
            cg.port_attached = true;
            cg.port_type = portType;
            cg.port_index = portIndex;
            return RESULT.OK;
        }

        public RESULT detachChannelGroupFromPort(ChannelGroup channelgroup)
        {
            var cg = HandleTable.Get<ChannelGroupState>(channelgroup.handle);
            if (state == null || cg == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            cg.port_attached = false;
            return RESULT.OK;
        }
    }

    internal sealed class CoreState
    {
        private static System s_system;
        private readonly Stopwatch m_clock = Stopwatch.StartNew();

        /// <summary>
        /// The one core system, created on first use.
        /// </summary>
        public static System Instance
        {
            get
            {
                if (HandleTable.Get<CoreState>(s_system.handle) == null)
                {
                    s_system = new System(HandleTable.Add(new CoreState()));
                }
                return s_system;
            }
        }

        public static ulong DSPClock
        {
            get
            {
                var core = HandleTable.Get<CoreState>(Instance.handle);
                return (ulong)(core.m_clock.Elapsed.TotalSeconds * System.SAMPLE_RATE);
            }
        }
    }

    internal sealed class SoundState
    {
        public readonly string name;
        public readonly MODE mode;

        public SoundState(string name, MODE mode)
        {
            this.name = name;
            this.mode = mode;
        }
    }
}
