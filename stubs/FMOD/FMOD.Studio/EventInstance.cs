// Stand-in for an FMOD Studio event instance. It plays nothing: its content has no length, so a
// started instance is playing until the next Studio update and then stops (a paused one waits).
// It keeps the volume, pitch, parameters, properties, 3D attributes and user data set on it, and
// calls its callback for the types in its mask.
using System;
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct EventInstance : IEquatable<EventInstance>
    {
        public IntPtr handle;

        internal EventInstance(IntPtr h)
        {
            handle = h;
        }

        internal EventInstanceState state
        {
            get { return HandleTable.Get<EventInstanceState>(handle); }
        }

        public bool Equals(EventInstance other)
        {
            return handle == other.handle;
        }

        public override bool Equals(object other)
        {
            return other is EventInstance && Equals((EventInstance)other);
        }

        public override int GetHashCode()
        {
            return handle.GetHashCode();
        }

        public RESULT start()
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.playback = PLAYBACK_STATE.STARTING;
            return RESULT.OK;
        }

        /// <summary>
        /// mode is ignored: the instance goes straight to STOPPED, where FMOD with ALLOWFADEOUT can
        /// pass through STOPPING. Only a PLAYING instance raises SOUND_STOPPED, so stopping one
        /// still STARTING raises nothing.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            bool was_playing = s.playback == PLAYBACK_STATE.PLAYING;
            s.playback = PLAYBACK_STATE.STOPPED;
            if (was_playing)
            {
                s.raise(EVENT_CALLBACK_TYPE.SOUND_STOPPED);
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Here the instance stops and is destroyed at once, raising DESTROYED and invalidating the
        /// handle; FMOD instead lets a released instance play on and destroys it only once it has
        /// stopped.
        /// </summary>
        public RESULT release()
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.release();
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE st)
        {
            var s = state;
            st = s == null ? PLAYBACK_STATE.STOPPED : s.playback;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            var s = state;
            paused = s != null && s.paused;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT isVirtual(out bool virtualstate)
        {
            virtualstate = false;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getTimelinePosition(out int position)
        {
            position = 0;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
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
        /// finalvolume just repeats volume here, ignoring anything FMOD would combine into it, such
        /// as automation and modulation; getPitch does the same for finalpitch.
        /// </summary>
        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var s = state;
            volume = s == null ? 0.0f : s.volume;
            finalvolume = volume;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setPitch(float pitch)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.pitch = pitch;
            return RESULT.OK;
        }

        public RESULT getPitch(out float pitch, out float finalpitch)
        {
            var s = state;
            pitch = s == null ? 0.0f : s.pitch;
            finalpitch = pitch;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setProperty(EVENT_PROPERTY index, float value)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.properties[index] = value;
            return RESULT.OK;
        }

        public RESULT setListenerMask(uint mask)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.listener_mask = mask;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.attributes = attributes;
            return RESULT.OK;
        }

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            var s = state;
            attributes = s == null ? default(ATTRIBUTES_3D) : s.attributes;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>
        /// The stand-in's events have no parameters, so no name is found.
        /// </summary>
        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            value = 0.0f;
            finalvalue = 0.0f;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>
        /// Any ID is accepted and stored, though this stub's events have no parameters; FMOD
        /// rejects an ID the event lacks.
        /// </summary>
        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.params_by_id[id] = value;
            return RESULT.OK;
        }

        public RESULT setParametersByIDs(PARAMETER_ID[] ids, float[] values, int count, bool ignoreseekspeed)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (ids == null || values == null || count > ids.Length || count > values.Length)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            for (int i = 0; i < count; ++i)
            {
                s.params_by_id[ids[i]] = values[i];
            }
            return RESULT.OK;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.callback = callback;
            s.callback_mask = callbackmask;
            return RESULT.OK;
        }

        public RESULT setUserData(IntPtr userdata)
        {
            var s = state;
            if (s == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            s.user_data = userdata;
            return RESULT.OK;
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            var s = state;
            userdata = s == null ? IntPtr.Zero : s.user_data;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getChannelGroup(out ChannelGroup group)
        {
            var s = state;
            group = s == null ? default(ChannelGroup) : s.channel_group;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    internal sealed class EventInstanceState
    {
        private static readonly List<EventInstanceState> s_live = new List<EventInstanceState>();

        public readonly EventDescriptionState description;
        public readonly EventInstance instance;
        public readonly ChannelGroup channel_group;
        public PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
        public bool paused;
        public float volume = 1.0f;
        public float pitch = 1.0f;
        public uint listener_mask = 0xFFFFFFFF;
        public ATTRIBUTES_3D attributes;
        public IntPtr user_data;
        public EVENT_CALLBACK callback;
        public EVENT_CALLBACK_TYPE callback_mask;
        public readonly Dictionary<EVENT_PROPERTY, float> properties = new Dictionary<EVENT_PROPERTY, float>();
        public readonly Dictionary<PARAMETER_ID, float> params_by_id = new Dictionary<PARAMETER_ID, float>();

        public EventInstanceState(EventDescriptionState description)
        {
            this.description = description;
            channel_group = ChannelGroupState.Create(MODE._2D);
            instance = new EventInstance(HandleTable.Add(this));
            s_live.Add(this);
        }

        /// <summary>
        /// parameters is always zero and the callback's return value is dropped; FMOD passes the
        /// sound for SOUND_PLAYED and SOUND_STOPPED.
        /// </summary>
        public void raise(EVENT_CALLBACK_TYPE type)
        {
            if (callback != null && (callback_mask & type) == type)
            {
                callback(type, instance, IntPtr.Zero);
            }
        }

        public void release()
        {
            playback = PLAYBACK_STATE.STOPPED;
            s_live.Remove(this);
            raise(EVENT_CALLBACK_TYPE.DESTROYED);
            ChannelGroupState.Release(channel_group);
            HandleTable.Remove(instance.handle);
        }

        /// <summary>
        /// One Studio update: instances started since the last update begin playing, and those
        /// that were playing (and are not paused) reach the end of their empty content.
        /// </summary>
        public static void UpdateAll()
        {
            var live = s_live.ToArray();
            foreach (var s in live)
            {
                if (s.playback == PLAYBACK_STATE.STARTING)
                {
                    s.playback = PLAYBACK_STATE.PLAYING;
                    s.raise(EVENT_CALLBACK_TYPE.SOUND_PLAYED);
                }
                else if (s.playback == PLAYBACK_STATE.PLAYING && !s.paused)
                {
                    s.playback = PLAYBACK_STATE.STOPPED;
                    s.raise(EVENT_CALLBACK_TYPE.SOUND_STOPPED);
                }
            }
        }
    }
}
