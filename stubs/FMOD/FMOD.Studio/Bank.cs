// Stand-in for an FMOD Studio bank. The stand-in reads no bank files, so a loaded bank holds no
// events; it keeps whether its sample data is loaded.
using System;

namespace FMOD.Studio
{
    public struct Bank
    {
        public IntPtr handle;

        internal Bank(IntPtr h)
        {
            handle = h;
        }

        private BankState state
        {
            get { return HandleTable.Get<BankState>(handle); }
        }

        public RESULT getEventList(out EventDescription[] array)
        {
            var s = state;
            array = s == null ? null : new EventDescription[0];
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT unloadSampleData()
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.samples_loaded = false;
            return RESULT.OK;
        }
    }

    internal sealed class BankState
    {
        public readonly Bank bank;
        public int ref_count;
        public bool samples_loaded;

        public BankState()
        {
            bank = new Bank(HandleTable.Add(this));
        }
    }
}
