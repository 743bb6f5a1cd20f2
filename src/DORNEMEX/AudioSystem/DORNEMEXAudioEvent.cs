/*
 * Wraps one FMOD Studio event instance for Unity code: it creates the instance from an event path,
 * then starts, stops and positions it, and reads or writes volume, pitch, spatial blend and
 * game-controlled parameters. create_instance_impl resolves the description, caches the
 * game-controlled parameter ids and values, and can register an FMOD callback;
 * destroy_instance_impl undoes that. In PLAYBACK_EVENTS mode the FMOD-thread callback only queues
 * event types, found through a static instance-to-wrapper table. cb_dequeue_events, hooked to
 * MessageRelay's update event, takes them on the main thread and raises PlaybackEvent. Play checks
 * listener distance against the event's maximum distance and stops a 3D event that is out of range
 * instead of starting it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using AOT;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using DORNEMEX.Globals;
using DORNEMEX.Types;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DORNEMEX.AudioSystem
{
	/// <summary>
	/// The fields describe a single event instance, and m_has_einst says whether the FMOD handles
	/// in m_fmod_einst and m_fmod_edesc are usable.
	/// </summary>
	public sealed class DORNEMEXAudioEvent
	{
		// http://www.fmod.org/documentation/#content/generated/FMOD_Studio_EventInstance/setProperty.html
		// SCHEDULE_DELAY: Gets or sets the pre-calculated DSP clock value during schedule time.
		// SCHEDULE_LOOKAHEAD Gets or sets the scheduling lookahead time in seconds.

		public enum PlaybackEventType
		{
			/// <summary>
			/// The values PlaybackEvent listeners receive, mapped from SOUND_PLAYED and
			/// SOUND_STOPPED through m_event_map.
			/// </summary>
			STARTED, STOPPED,
		}

		public enum PlaybackState
		{
			/// <summary>
			/// A simplified view returned by playbackState, where FMOD's STARTING and SUSTAINING
			/// count as Playing and STOPPING counts as Stopped.
			/// </summary>
			Playing, PlayingButPaused, Stopped,
		}

		public enum CallbackMode
		{
			/// <summary>
			/// No FMOD callback is registered.
			/// </summary>
			DISABLED,
			/// <summary>
			/// Registers the queued SOUND_PLAYED/SOUND_STOPPED callback, whose events are handed
			/// out once per update by cb_dequeue_events.
			/// </summary>
			PLAYBACK_EVENTS,
			/// <summary>
			/// Registers the programmer-sound callback, which loads the file at sound_path when the
			/// event asks for it.
			/// </summary>
			ADHOC_SOUND,
		}

		/// <summary>
		/// This is raised on the main thread from cb_dequeue_events and never from the FMOD
		/// callback itself.
		/// </summary>
		public event Action<PlaybackEventType> PlaybackEvent;  // if this is null then we know if there is any interest in the playback callback

		public void CreateInstance(string fmod_path, CallbackMode cb_mode=CallbackMode.DISABLED)
		{
			create_instance_impl(fmod_path, cb_mode, null);
		}

		/// <summary>
		/// The sound_path string is pinned and stored as the instance's user data until FMOD
		/// reports DESTROYED.
		/// </summary>
		public void CreateAdHocSoundInstance(string fmod_path, string sound_path, CallbackMode cb_mode=CallbackMode.ADHOC_SOUND)
		{
			create_instance_impl(fmod_path, cb_mode, sound_path);
		}

		public void DestroyInstance()
		{
			destroy_instance_impl();
		}

		public bool HasInstance
		{
			get { return m_has_einst; }
		}

		public void Play()
		{
			play(false);
		}

		public void Restart()
		{
			play(true);
		}

		/// <summary>
		/// Starts the event first, then fixes it at a world point facing forward with zero
		/// velocity; any transform attachment is dropped so the fixed position stands.
		/// </summary>
		public void PlayAt(Vector3 position)
		{
			Play();
			if (m_xform != null)
			{
				DetachFromGameObject();
			}
			set_3D_attr(Vector3.forward, Vector3.up, Vector3.zero, position);
		}

		/// <summary>
		/// Orientation and position are read from xform only once, and the event does not follow
		/// the transform afterwards.
		/// </summary>
		public void PlayAt(Transform xform)
		{
			Play();
			if (m_xform != null)
			{
				DetachFromGameObject();
			}
			set_3D_attr(xform.forward, xform.up, Vector3.zero, xform.position);
		}

		/// <summary>
		/// Keeps xform so is_within_range measures from it, and hands the instance to
		/// RuntimeManager to track.
		/// </summary>
		public void AttachToGameObject(Transform xform, Rigidbody rbody)
		{
			m_xform = xform;
			m_rbody = rbody;
			FMODUnity.RuntimeManager.AttachInstanceToGameObject(m_fmod_einst, m_xform, m_rbody, false);
		}

		public void AttachToGameObject(GameObject go)
		{
			Transform xform = go.transform;
			// GetComponent yields null when the object has no Rigidbody.
			Rigidbody rbody = go.GetComponent<Rigidbody>();
			AttachToGameObject(xform, rbody);
		}

		/// <summary>
		/// With the cached transform cleared, range checks fall back to the instance's own 3D
		/// position.
		/// </summary>
		public void DetachFromGameObject()
		{
			m_xform = null;
			m_rbody = null;
			FMODUnity.RuntimeManager.DetachInstanceFromGameObject(m_fmod_einst);
		}

		public void Stop(bool fade_out=false)
		{
			// With fade_out, ALLOWFADEOUT lets the event play its fade-out; otherwise it stops at
			// once.
			m_fmod_einst.stop(fade_out ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
		}

		public void Pause(bool p)
		{
			m_fmod_einst.setPaused(p);
		}

		public PlaybackState playbackState
		{
			get
			{
				switch (get_fmod_playback_state())
				{
				case FMOD.Studio.PLAYBACK_STATE.PLAYING:
				case FMOD.Studio.PLAYBACK_STATE.SUSTAINING:
				case FMOD.Studio.PLAYBACK_STATE.STARTING:
					// remember, PAUSED is a bool param on EventInstance
					return is_paused() ? PlaybackState.PlayingButPaused : PlaybackState.Playing;
				case FMOD.Studio.PLAYBACK_STATE.STOPPED:
				case FMOD.Studio.PLAYBACK_STATE.STOPPING:
					return PlaybackState.Stopped;
				default:
					return PlaybackState.Stopped;
				}
			}
		}

		/// <summary>
		/// True only in FMOD's PLAYING state, unlike isPlaying, which also counts STARTING,
		/// SUSTAINING and STOPPING when not paused.
		/// </summary>
		public bool isReallyPlaying
		{
			get
			{
				return get_fmod_playback_state() == FMOD.Studio.PLAYBACK_STATE.PLAYING;
			}
		}

		private FMOD.Studio.PLAYBACK_STATE get_fmod_playback_state()
		{
			// Reports STOPPED without calling FMOD when no instance exists.
			if (!m_has_einst)
			{
				return FMOD.Studio.PLAYBACK_STATE.STOPPED;
			}
			var state = FMOD.Studio.PLAYBACK_STATE.STOPPED;
			m_fmod_einst.getPlaybackState(out state);
			return state;
		}

		public bool isPlaying
		{
			get
			{
				if (!m_has_einst)
				{
					return false;
				}
				return is_playing();
			}
		}

		/// <summary>
		/// The setter caches the value so maybe_apply_parameters can re-apply it after the next
		/// successful start, and it reaches FMOD now only while playing; the getter reads FMOD, not
		/// the cache.
		/// </summary>
		public float volume
		{
			get { return get_volumef(); }
			set {m_volume = value; if (m_has_einst && isPlaying) set_volumef(m_volume.Value);}
		}

		public float pitch
		{
			get { return get_pitchf(); }
			set {m_pitch = value; if (m_has_einst && isPlaying) set_pitchf(m_pitch.Value);}
		}

		/// <summary>
		/// Maps to the channel group's 3D level, where FMOD treats 0 as fully 2D panning and 1 as
		/// fully 3D.
		/// </summary>
		public float spatialBlend
		{
			get { return get_3D_level(); }
			set {m_spatial_blend = value; if (m_has_einst && isPlaying) set_3D_level(m_spatial_blend.Value);}
		}

		public T GetUserProperty<T>(string name)
		{
			// get_prop_func returns null for types other than string, int, float and bool, so
			// invoking it then throws NullReferenceException.
			return get_prop_func<T>(get_evt_prop(m_fmod_edesc, name))();
		}

		public static T GetUserProperty<T>(string fmod_path, string name)
		{
			// Looks the description up by path, so it needs no instance.
			return get_prop_func<T>(get_evt_prop(get_evt_desc(fmod_path), name))();
		}

		public float GetParameter(string name)
		{
			return get_param(name);
		}

		public void SetParameter(string name, float f)
		{
			// Only stores the value in the local cache, and nothing reaches FMOD until
			// FlushParameters; names that are not game-controlled parameters are ignored.
			set_param(name, f);
		}

		public void FlushParameters()
		{
			// Sends all cached parameters in one call, but only while the event is playing and
			// within range.
			flush_params();
		}

		public int GetParameterCount()
		{
			// Counts every parameter on the description, not only the game-controlled ones cached
			// in m_params.
			return get_param_count();
		}

		public void Set3DParams(Transform t, Vector3 v)
		{
			set_3D_attr(t.forward, t.up, v, t.position);
		}

		public ulong GetDSPClock()
		{
			return get_dsp_clock();
		}

		public void SetListenerMask(uint mask)
		{
			m_fmod_einst.setListenerMask(mask);
		}

		public double GetTimelineTime()
		{
			int time_ms = 0;
			// For example, 1500 ms comes back as 1.5 seconds.
			m_fmod_einst.getTimelinePosition(out time_ms);
			// NOTE: fmod timelines are in ms
			return (double)time_ms * 0.001;
		}

		public double GetDSPTime()
		{
			return get_dsp_time();
		}

		// less than zero - no max audible distance
		private float m_max_dist = -1.0f;

		/// <summary>
		/// Builds the path followed by [VIRTUAL]/[REAL] and [PLAY]/[PAUSE]/[STOP], or by [NO
		/// INSTANCE] when no instance exists; the path is null before any successful creation.
		/// </summary>
		public override string ToString()
		{
			string o = " ";
			if (m_has_einst)
			{
				o = is_virtual() ? "[VIRTUAL] " : "[REAL] ";
			}
			string s = m_fmod_path + " " + o;
			if (!m_has_einst)
			{
				return s + "[NO INSTANCE]";
			}
			string v = isPlaying ? "[PLAY]" : (is_paused() ? "[PAUSE]" : "[STOP]");
			return s + v;
		}

		public string ToStringNoPath()
		{
			string s = ToString();
			// For "a/b [REAL] [STOP]" this keeps "b [REAL] [STOP]"; with no '/', LastIndexOf gives
			// -1, i becomes 0 and the whole string is kept.
			int i = s.LastIndexOf('/') + 1;
			return s.Substring(i);
		}

		#region Internal Stuff

		private Transform m_xform;
		private Rigidbody m_rbody;
		/// <summary>
		/// These are nullable so maybe_apply_parameters can tell a value that was never set from
		/// any real value.
		/// </summary>
		private float? m_volume;
		private float? m_pitch;
		private float? m_spatial_blend;
		private string m_fmod_path;
		private CallbackMode m_callback_mode;
		private bool m_has_einst;
		private FMOD.Studio.EventInstance m_fmod_einst;
		private FMOD.Studio.EventDescription m_fmod_edesc;
		/// <summary>
		/// Maps a parameter name to an index shared by m_params and m_param_ids, and both arrays
		/// are sized to the number of game-controlled parameters.
		/// </summary>
		private Dictionary<string, int> m_param_idx_map;
		private float[] m_params;
		private FMOD.Studio.PARAMETER_ID[] m_param_ids;

		/// <summary>
		/// Created on first use in PLAYBACK_EVENTS mode and null otherwise.
		/// </summary>
		private EventQueue m_event_queue;

		/// <summary>
		/// Compiled out unless ENABLE_AUDIO_ASSERTIONS is defined, and the calls' argument
		/// expressions are removed with them.
		/// </summary>
		[Conditional("ENABLE_AUDIO_ASSERTIONS")]
		private static void AudioAssert(bool test)
		{
		}

		[Conditional("ENABLE_AUDIO_ASSERTIONS")]
		private static void AudioAssert(bool test, string fmt, params object[] args)
		{
		}

		/// <summary>
		/// Carries callback types from FMOD's thread to the main thread, with enqueue, dequeue and
		/// clear all taking m_lock.
		/// </summary>
		private class EventQueue
		{
			private readonly object m_lock = new object();
			private Queue<EVENT_CALLBACK_TYPE> m_queue = new Queue<EVENT_CALLBACK_TYPE>();

			public void Enqueue(EVENT_CALLBACK_TYPE e)
			{
				lock (m_lock)
				{
					m_queue.Enqueue(e);
				}
			}

			public EVENT_CALLBACK_TYPE? Dequeue()
			{
				EVENT_CALLBACK_TYPE? event_type = null;
				// Returns null when empty. Count is checked before locking so the empty case skips
				// the lock, then checked again inside it.
				if (m_queue.Count > 0)
				{
					lock (m_lock)
					{
						if (m_queue.Count > 0)
						{
							event_type = m_queue.Dequeue();
						}
					}
				}
				return event_type;
			}

			public void Clear()
			{
				lock (m_lock)
				{
					m_queue.Clear();
				}
			}
		}

		/// <summary>
		/// Maps actual FMOD events types into our event types.
		/// </summary>
		private static readonly Dictionary<EVENT_CALLBACK_TYPE, PlaybackEventType> m_event_map = new Dictionary<EVENT_CALLBACK_TYPE, PlaybackEventType>()
		{
			{EVENT_CALLBACK_TYPE.SOUND_PLAYED, PlaybackEventType.STARTED},
			{EVENT_CALLBACK_TYPE.SOUND_STOPPED, PlaybackEventType.STOPPED},
		};

		//====================================
		// Fmod Events/Callbacks
		//====================================

		private static class EventBindings
		{
			private static readonly object m_lock = new object();
			/// <summary>
			/// Lets the static callback, which only receives an EventInstance, find the wrapper
			/// that owns it; Add leaves an existing key unchanged and returns false.
			/// </summary>
			private static readonly Dictionary<EventInstance, DORNEMEXAudioEvent> m_bindings = new Dictionary<EventInstance, DORNEMEXAudioEvent>();

			public static bool Add(EventInstance ei, DORNEMEXAudioEvent mae)
			{
				bool added = false;
				lock (m_lock)
				{
					if (!m_bindings.ContainsKey(ei))
					{
						m_bindings.Add(ei, mae);
						added = true;
					}
				}
				return added;
			}

			public static bool Remove(EventInstance ei)
			{
				bool removed = false;
				lock (m_lock)
				{
					if (m_bindings.ContainsKey(ei))
					{
						m_bindings.Remove(ei);
						removed = true;
					}
				}
				return removed;
			}

			public static bool ContainsKey(EventInstance ei)
			{
				bool contains;
				lock (m_lock)
				{
					contains = m_bindings.ContainsKey(ei);
				}
				return contains;
			}

			public static DORNEMEXAudioEvent Get(EventInstance ei)
			{
				DORNEMEXAudioEvent mae = null;
				lock (m_lock)
				{
					if (m_bindings.ContainsKey(ei))
					{
						mae = m_bindings[ei];
					}
				}
				return mae;
			}
		}

		/// <summary>
		/// These static fields keep the delegates handed to native FMOD referenced, so they are not
		/// collected while callbacks can still fire.
		/// </summary>
		private static readonly FMOD.Studio.EVENT_CALLBACK m_event_callback_delegate = cb_fmod_event_callback;
		private static readonly FMOD.Studio.EVENT_CALLBACK m_adhoc_sound_event_callback_delegate = cb_fmod_adhoc_sound_callback;

		// http://www.fmod.org/docs/content/generated/FMOD_STUDIO_EVENT_CALLBACK.html

		// http://www.fmod.org/documentation/#content/generated/FMOD_Studio_EventInstance/setCallback.html

		[MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
		private static RESULT cb_fmod_event_callback(EVENT_CALLBACK_TYPE type, FMOD.Studio.EventInstance inst, IntPtr p)
		{
			// Runs on an FMOD thread, so it only queues the type; instances with no binding are
			// ignored, and OK is returned either way.
			var mae = EventBindings.Get(inst);
			if (mae != null)
			{
				mae.m_event_queue.Enqueue(type);
			}
			return RESULT.OK;
		}

		// this callback works on the FMOD thread...
		// http://fmod.org/docs/content/generated/FMOD_STUDIO_EVENT_CALLBACK.html
		[MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
		private static RESULT cb_fmod_adhoc_sound_callback(EVENT_CALLBACK_TYPE type, FMOD.Studio.EventInstance inst, IntPtr p)
		{
			// http://www.fmod.org/documentation/index.html#content/generated/FMOD_Studio_EventInstance/setUserData.html
			IntPtr user_data;
			// The user data is the GCHandle to sound_path stored by create_instance_impl.
			inst.getUserData(out user_data);
			var gch_path = GCHandle.FromIntPtr(user_data);
			var path = gch_path.Target as string;
			switch (type)
			{
				case EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND:
					// The file is loaded as a non-looping 2D sample.
					MODE mode = MODE.LOOP_OFF | MODE._2D | MODE.CREATESAMPLE;
					var props = (FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(p, typeof(FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES));
					Sound s;
					var res = RuntimeManager.CoreSystem.createSound(path, mode, out s);
					if (res == RESULT.OK)
					{
						props.sound = s.handle;
						// An index of -1 makes FMOD use the created sound itself rather than a
						// subsound.
						props.subsoundIndex = -1;
						// Writes the struct back so FMOD receives the new sound; if createSound
						// fails, nothing is written.
						Marshal.StructureToPtr(props, p, false);
					}
					break;
				case EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND:
					var props2 = (FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(p, typeof(FMOD.Studio.PROGRAMMER_SOUND_PROPERTIES));
					Sound s2; s2.handle = props2.sound;
					// Releases the sound that was created for CREATE_PROGRAMMER_SOUND.
					s2.release();
					break;
				case EVENT_CALLBACK_TYPE.DESTROYED:
					// Frees the pinned handle once the instance is destroyed, which ends the pin
					// on the path string.
					gch_path.Free();
					break;
				default:
					break;
			}
			return RESULT.OK;
		}

		/// <summary>
		/// Unpausing comes first, so Play also resumes a paused event. When in range, start is
		/// skipped if already playing unless force_start is set, and cached volume, pitch and blend
		/// are re-applied only after start returns OK.
		/// </summary>
		private void play(bool force_start)
		{
			bool paused;
			m_fmod_einst.getPaused(out paused);
			if (paused)
			{
				m_fmod_einst.setPaused(false);
			}
			if (is_within_range())
			{
				if ((!isPlaying || force_start) && m_fmod_einst.start() == RESULT.OK)
				{
					maybe_apply_parameters();
				}
			}
			else
			{
				Stop(false);
			}
		}

		private void create_instance_impl(string fmod_path, CallbackMode cb_mode, string sound_path)
		{
			// This subscription happens before the lookup, so it stays in place even when the path
			// fails to resolve.
			MessageRelay.Instance.e_OnApplicationQuit += cb_cleanup_on_app_quit;
			FMOD.Studio.System ss = RuntimeManager.StudioSystem;
			// If the lookup fails, m_has_einst stays false and no instance is created.
			if (ss.getEvent(fmod_path, out m_fmod_edesc) != RESULT.OK)
			{
				return;
			}
			m_fmod_einst = RuntimeManager.CreateInstance(fmod_path);
			m_has_einst = true;
			if (m_fmod_edesc.getMaximumDistance(out m_max_dist) == RESULT.OK)
			{
				// A maximum distance of 0, or ADHOC_SOUND mode, becomes -1, which is_within_range
				// treats as no range limit.
				if (Mathf.Approximately(m_max_dist, 0.0f) || cb_mode == CallbackMode.ADHOC_SOUND)
				{
					m_max_dist = -1.0f;
				}
			}
			int nparams;
			m_fmod_edesc.getParameterDescriptionCount(out nparams);
			int count = 0;
			// The first pass counts game-controlled parameters so the arrays get an exact size,
			// and the second pass fills them in the same order.
			for (int i = 0; i < nparams; ++i)
			{
				FMOD.Studio.PARAMETER_DESCRIPTION pd;
				if (m_fmod_edesc.getParameterDescriptionByIndex(i, out pd) == RESULT.OK && pd.type == FMOD.Studio.PARAMETER_TYPE.GAME_CONTROLLED)
				{
					++count;
				}
			}
			m_params = new float[count];
			m_param_ids = new FMOD.Studio.PARAMETER_ID[count];
			m_param_idx_map = new Dictionary<string, int>(count);
			int idx = 0;
			for (int i = 0; i < nparams; ++i)
			{
				FMOD.Studio.PARAMETER_DESCRIPTION pd;
				if (m_fmod_edesc.getParameterDescriptionByIndex(i, out pd) == RESULT.OK && pd.type == FMOD.Studio.PARAMETER_TYPE.GAME_CONTROLLED)
				{
					// Dictionary.Add throws on a duplicate name.
					m_param_idx_map.Add(pd.name, idx);
					m_param_ids[idx] = pd.id;
					m_params[idx] = pd.defaultvalue;
					++idx;
				}
			}
			m_fmod_einst.setProperty(FMOD.Studio.EVENT_PROPERTY.SCHEDULE_LOOKAHEAD, 3072.0f);
			m_callback_mode = cb_mode;
			if (m_callback_mode == CallbackMode.PLAYBACK_EVENTS)
			{
				if (m_event_queue == null)
				{
					m_event_queue = new EventQueue();
				}
				// The mask is the OR of m_event_map's keys, that is SOUND_PLAYED | SOUND_STOPPED.
				EVENT_CALLBACK_TYPE cb_mask = 0;
				foreach (EVENT_CALLBACK_TYPE t in m_event_map.Keys)
				{
					cb_mask |= t;
				}
				m_fmod_einst.setCallback(m_event_callback_delegate, cb_mask);
				EventBindings.Add(m_fmod_einst, this);
				MessageRelay.Instance.e_OnUpdate += cb_dequeue_events;
			}
			else if (m_callback_mode == CallbackMode.ADHOC_SOUND)
			{
				EVENT_CALLBACK_TYPE cb_mask = EVENT_CALLBACK_TYPE.DESTROYED | EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND | EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND;
				m_fmod_einst.setCallback(m_adhoc_sound_event_callback_delegate, cb_mask);
				GCHandle gch_path = GCHandle.Alloc(sound_path, GCHandleType.Pinned);
				m_fmod_einst.setUserData(GCHandle.ToIntPtr(gch_path));
			}
			// Gives a 3D event a default pose at the origin.
			if (!is_2D())
			{
				set_3D_attr(Vector3.forward, Vector3.up, Vector3.zero, Vector3.zero);
			}
			m_fmod_path = fmod_path;
		}

		private void destroy_instance_impl()
		{
			// Does nothing when there is no instance.
			if (!m_has_einst)
			{
				return;
			}
			Stop(false);
			if (m_callback_mode == CallbackMode.PLAYBACK_EVENTS)
			{
				// Removing the binding and clearing the queue before release means queued or late
				// callbacks no longer reach PlaybackEvent.
				EventBindings.Remove(m_fmod_einst);
				m_event_queue.Clear();
				if (MessageRelay.isInstantiated)
				{
					MessageRelay.Instance.e_OnUpdate -= cb_dequeue_events;
				}
			}
			m_fmod_einst.release();
			m_has_einst = false;
			m_param_idx_map = null;
			m_params = null;
			m_param_ids = null;
			if (MessageRelay.isInstantiated)
			{
				MessageRelay.Instance.e_OnApplicationQuit -= cb_cleanup_on_app_quit;
			}
		}

		/// <summary>
		/// Goes through the public setters, which store the same cached value again and push it to
		/// FMOD if the event is playing.
		/// </summary>
		private void maybe_apply_parameters()
		{
			if (m_volume.HasValue)
			{
				volume = m_volume.Value;
			}
			if (m_pitch.HasValue)
			{
				pitch = m_pitch.Value;
			}
			if (m_spatial_blend.HasValue)
			{
				spatialBlend = m_spatial_blend.Value;
			}
		}

		/// <summary>
		/// When the application quits, this unbinds the instance, stops it immediately and releases
		/// it.
		/// </summary>
		private void cb_cleanup_on_app_quit()
		{
			if (m_has_einst)
			{
				EventBindings.Remove(m_fmod_einst);
				m_fmod_einst.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				m_fmod_einst.release();
			}
		}

		/// <summary>
		/// Takes at most one event per update, so a burst is delivered over several frames; types
		/// missing from m_event_map are dropped.
		/// </summary>
		private void cb_dequeue_events()
		{
			EVENT_CALLBACK_TYPE? event_type = m_event_queue.Dequeue();
			if (!event_type.HasValue)
			{
				return;
			}
			if (!m_event_map.ContainsKey(event_type.Value))
			{
				return;
			}
			if (PlaybackEvent != null)
			{
				PlaybackEvent(m_event_map[event_type.Value]);
			}
		}

		[Conditional("VERBOSE")]
		private void handle_fmod_result(RESULT r, string message)
		{
		}

		private bool is_paused()
		{
			var ei = m_fmod_einst;
			bool paused = false;
			ei.getPaused(out paused);
			return paused;
		}

		/// <summary>
		/// A paused event counts as not playing, and every state except STOPPED, including
		/// STOPPING, counts as playing.
		/// </summary>
		private bool is_playing()
		{
			if (is_paused())
			{
				return false;
			}
			var state = get_fmod_playback_state();
			return state != FMOD.Studio.PLAYBACK_STATE.STOPPED;
		}

		private static FMOD.Studio.EventDescription get_evt_desc(string fmod_path)
		{
			return RuntimeManager.GetEventDescription(fmod_path);
		}

		private static FMOD.Studio.USER_PROPERTY get_evt_prop(FMOD.Studio.EventDescription d, string name)
		{
			FMOD.Studio.USER_PROPERTY p;
			d.getUserProperty(name, out p);
			return p;
		}

		/// <summary>
		/// True for 2D events and for unlimited distance; otherwise true when any listener is
		/// strictly closer than the maximum, compared squared. For a maximum of 20, a listener 15
		/// away gives 225 &lt; 400, which is in range; with zero listeners the result is false.
		/// </summary>
		private bool is_within_range()
		{
			float max_dist = m_max_dist;
			bool event_is_3d;
			m_fmod_edesc.is3D(out event_is_3d);
			if (!event_is_3d)
			{
				// 2d sounds are always playable
				// if we ever support panning for 2d instance, we need some
				// similar code here for this
				return true;
			}
			if (RuntimeManager.LiveUpdateIsEnabled())
			{
				// With live update on, the distance is read again from the description so a
				// changed value is used.
				m_fmod_edesc.getMaximumDistance(out max_dist);
				if (Mathf.Approximately(max_dist, 0.0f))
				{
					max_dist = -1.0f;
				}
			}
			if (max_dist < 0.0f)
			{
				// no max audible distance
				// never virtual
				return true;
			}
			Vector3 begin = Vector3.zero;
			// Without an attached transform, the position last set on the instance is used.
			if (m_xform == null)
			{
				ATTRIBUTES_3D a3;
				a3 = default(ATTRIBUTES_3D);
				m_fmod_einst.get3DAttributes(out a3);
				begin = new Vector3(a3.position.x, a3.position.y, a3.position.z);
			}
			else
			{
				begin = m_xform.position;
			}
			float sq_max_dist = max_dist * max_dist;
			FMOD.Studio.System ss = RuntimeManager.StudioSystem;
			int nlisteners = 0;
			ss.getNumListeners(out nlisteners); // could be zero
			for (int i = 0; i < nlisteners; ++i)
			{
				ATTRIBUTES_3D a3;
				a3 = default(ATTRIBUTES_3D);
				ss.getListenerAttributes(i, out a3);
				var end = new Vector3(a3.position.x, a3.position.y, a3.position.z);
				float sqd = (begin - end).sqrMagnitude;
				if (sqd < sq_max_dist)
				{
					return true;
				}
			}
			return false;
		}

		private bool is_virtual()
		{
			var ei = m_fmod_einst;
			bool is_virt = false;
			ei.isVirtual(out is_virt);
			return is_virt;
		}

		private float get_param(string param)
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			float value, finalValue;
			// Returns the value as set and discards finalValue, which includes automation and
			// modulation.
			ei.getParameterByName(param, out value, out finalValue);
			return value;
		}

		private int get_param_count()
		{
			var ed = m_fmod_edesc;
			int count = 0;
			ed.getParameterDescriptionCount(out count);
			return count;
		}

		private void set_param_by_idx(FMOD.Studio.PARAMETER_ID id, float value)
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			// Passing false for ignoreseekspeed keeps the parameter's seek speed.
			ei.setParameterByID(id, value, false);
		}

		private void set_param(string param, float value)
		{
			var s = param;
			int idx;
			if (m_param_idx_map.TryGetValue(s, out idx))
			{
				m_params[idx] = value;
			}
			// else ignore
		}

		private void flush_params()
		{
			if ((isPlaying) && (is_within_range()))
			{
				int count = m_params.Length;
				if (count > 0)
				{
					var ei = m_fmod_einst;
					ei.setParametersByIDs(m_param_ids, m_params, count, false);
				}
			}
		}

		private void set_volumef(float v)
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			ei.setVolume(v);
		}

		private float get_volumef()
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			float v = 0, f = 0;
			ei.getVolume(out v, out f);
			return v;
		}

		private void set_pitchf(float p)
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			ei.setPitch(p);
		}

		private float get_pitchf()
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			float c = 1, f = 1;
			ei.getPitch(out c, out f);
			return c;
		}

		private void set_3D_attr(Vector3 forward, Vector3 up, Vector3 velocity, Vector3 position)
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			bool is_2d = is_2D();
			ATTRIBUTES_3D a = new ATTRIBUTES_3D() {
				forward = FMODUnity.RuntimeUtils.ToFMODVector(forward),
				up = FMODUnity.RuntimeUtils.ToFMODVector(up),
				velocity = FMODUnity.RuntimeUtils.ToFMODVector(velocity),
				position = FMODUnity.RuntimeUtils.ToFMODVector(position),
			};
			ei.set3DAttributes(a);
		}

		private ulong get_dsp_clock()
		{
			// Returns the first output, which is the channel group's own DSP clock in samples; the
			// second output is discarded.
			ChannelGroup cg = get_channel_group(m_fmod_einst);
			ulong parent, now;
			cg.getDSPClock(out parent, out now);
			return parent;
		}

		private double get_dsp_time()
		{
			int samples_per_sec = 0;
			SPEAKERMODE smode; int nraw;
			FMODUnity.RuntimeManager.CoreSystem.getSoftwareFormat(out samples_per_sec, out smode, out nraw);
			// Divides the sample clock by the output rate, so 96000 samples at 48000 Hz gives 2.0
			// seconds.
			return (double)get_dsp_clock() / (double)samples_per_sec;
		}

		private void set_3D_level(float l)
		{
			FMOD.Studio.EventInstance ei = m_fmod_einst;
			bool is_2d = is_2D();
			ChannelGroup cg = get_channel_group(ei);
			cg.set3DLevel(l);
		}

		private float get_3D_level()
		{
			ChannelGroup cg = get_channel_group(m_fmod_einst);
			float l;
			cg.get3DLevel(out l);
			return l;
		}

		private bool is_2D()
		{
			ChannelGroup cg = get_channel_group(m_fmod_einst);
			// Reads the _2D bit from the mode of the instance's channel group.
			return mode_has_flag(get_playback_mode(cg), MODE._2D);
		}

		private static bool mode_has_flag(MODE m, MODE flag)
		{
			// True only when every bit of flag is set in m.
			return (m & flag) == flag;
		}

		private static MODE get_playback_mode(ChannelGroup cg)
		{
			MODE m;
			cg.getMode(out m);
			return m;
		}

		private static ChannelGroup get_channel_group(FMOD.Studio.EventInstance ei)
		{
			ChannelGroup cg;
			ei.getChannelGroup(out cg);
			return cg;
		}

		private static string get_path(FMOD.Studio.EventDescription edesc)
		{
			string path;
			edesc.getPath(out path);
			return path;
		}

		private static Func<T> get_prop_func<T>(FMOD.Studio.USER_PROPERTY p)
		{
			// Chooses a reader for T and returns null for any other type.
			Type t = typeof(T);
			if (t == typeof(string))
			{
				return () => (T)(object)p.stringValue();
			}
			else if (t == typeof(int))
			{
				return () => (T)(object)p.intValue();
			}
			else if (t == typeof(float))
			{
				return () => (T)(object)p.floatValue();
			}
			else if (t == typeof(bool))
			{
				return () => (T)(object)p.boolValue();
			}
			return null;
		}

		#endregion // Internal Stuff
	}
}
