// Stand-in for an FMOD Studio event description. The stand-in has no bank data, so every event
// path describes an event with no content: 2D, no maximum distance, no parameters and no user
// properties.
using System;

namespace FMOD.Studio
{
    public struct EventDescription
    {
        public IntPtr handle;

        internal EventDescription(IntPtr h)
        {
            handle = h;
        }

        internal EventDescriptionState state
        {
            get { return HandleTable.Get<EventDescriptionState>(handle); }
        }

        public RESULT getPath(out string path)
        {
            var s = state;
            path = s == null ? null : s.path;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getMaximumDistance(out float distance)
        {
            var s = state;
            distance = 0.0f;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT is3D(out bool is3d)
        {
            var s = state;
            is3d = false;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getParameterDescriptionCount(out int count)
        {
            var s = state;
            count = 0;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getParameterDescriptionByIndex(int index, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = default(PARAMETER_DESCRIPTION);
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.ERR_INVALID_PARAM;
        }

        public RESULT getUserProperty(string name, out USER_PROPERTY property)
        {
            property = default(USER_PROPERTY);
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.ERR_EVENT_NOTFOUND;
        }
    }

    internal sealed class EventDescriptionState
    {
        public readonly string path;
        /// <summary>
        /// A random GUID, new for each description in each run, unlike FMOD, whose event IDs come
        /// from the built project and stay the same.
        /// </summary>
        public readonly Guid id = Guid.NewGuid();
        public readonly EventDescription description;

        public EventDescriptionState(string path)
        {
            this.path = path;
            description = new EventDescription(HandleTable.Add(this));
        }
    }
}
