// Stand-in for the FMOD Studio system. It has no bank data: every event path names an event with
// no content, a bank is a name with no events, and loads finish at once. It keeps the listener
// count, the buses and the banks loaded.
using System;
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct System
    {
        public IntPtr handle;

        internal System(IntPtr h)
        {
            handle = h;
        }

        private StudioState state
        {
            get { return HandleTable.Get<StudioState>(handle); }
        }

        public RESULT getEvent(string path, out EventDescription _event)
        {
            _event = default(EventDescription);
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            var d = s.get_event(path);
            if (d == null)
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            _event = d.description;
            return RESULT.OK;
        }

        public RESULT lookupID(string path, out Guid id)
        {
            id = Guid.Empty;
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            var d = s.get_event(path);
            if (d == null)
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            id = d.id;
            return RESULT.OK;
        }

        public RESULT getBank(string path, out Bank bank)
        {
            bank = default(Bank);
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            BankState b;
            if (path == null || !s.banks.TryGetValue(path, out b))
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            bank = b.bank;
            return RESULT.OK;
        }

        public RESULT setNumListeners(int numlisteners)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            // Only the lower bound is checked; FMOD also rejects more than 8 listeners.
            if (numlisteners < 1)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            s.listeners = new ATTRIBUTES_3D[numlisteners];
            return RESULT.OK;
        }

        public RESULT getNumListeners(out int numlisteners)
        {
            var s = state;
            numlisteners = s == null ? 0 : s.listeners.Length;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getListenerAttributes(int listener, out ATTRIBUTES_3D attributes)
        {
            attributes = default(ATTRIBUTES_3D);
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (listener < 0 || listener >= s.listeners.Length)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            attributes = s.listeners[listener];
            return RESULT.OK;
        }

        public RESULT flushCommands()
        {
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT flushSampleLoading()
        {
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    internal sealed class StudioState
    {
        private static System s_system;

        public ATTRIBUTES_3D[] listeners = new ATTRIBUTES_3D[1];
        public readonly Dictionary<string, EventDescriptionState> events = new Dictionary<string, EventDescriptionState>();
        public readonly Dictionary<string, BankState> banks = new Dictionary<string, BankState>();
        public readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>();

        public static bool IsCreated
        {
            get { return HandleTable.Get<StudioState>(s_system.handle) != null; }
        }

        /// <summary>
        /// The one Studio system, created on first use.
        /// </summary>
        public static System Instance
        {
            // Made on first read, with no create or initialize step, which FMOD requires before a
            // system can be used.
            get
            {
                if (!IsCreated)
                {
                    s_system = new System(HandleTable.Add(new StudioState()));
                }
                return s_system;
            }
        }

        public static StudioState Get()
        {
            return HandleTable.Get<StudioState>(Instance.handle);
        }

        public EventDescriptionState get_event(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            EventDescriptionState d;
            if (!events.TryGetValue(path, out d))
            {
                d = new EventDescriptionState(path);
                events.Add(path, d);
            }
            return d;
        }

        public EventInstance create_instance(string path)
        {
            var d = get_event(path);
            if (d == null)
            {
                return default(EventInstance);
            }
            return new EventInstanceState(d).instance;
        }

        /// <summary>
        /// Any non-empty path gets a bus, made on first request and kept for later ones; FMOD finds
        /// only buses defined in loaded banks.
        /// </summary>
        public Bus get_bus(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return default(Bus);
            }
            BusState b;
            if (!buses.TryGetValue(path, out b))
            {
                b = new BusState();
                buses.Add(path, b);
            }
            return b.bus;
        }

        /// <summary>
        /// Loading a bank already loaded only adds a reference here, where FMOD returns
        /// ERR_EVENT_ALREADY_LOADED; unload_bank drops the bank only when unloads match loads.
        /// </summary>
        public void load_bank(string path, bool load_samples)
        {
            BankState b;
            if (!banks.TryGetValue(path, out b))
            {
                b = new BankState();
                banks.Add(path, b);
            }
            ++b.ref_count;
            if (load_samples)
            {
                b.samples_loaded = true;
            }
        }

        public void unload_bank(string path)
        {
            BankState b;
            if (!banks.TryGetValue(path, out b))
            {
                return;
            }
            if (--b.ref_count <= 0)
            {
                banks.Remove(path);
                HandleTable.Remove(b.bank.handle);
            }
        }
    }
}
