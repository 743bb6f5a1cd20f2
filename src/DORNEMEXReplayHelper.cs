/*
 * Provides a fixed-capacity ring buffer and builds three replay recorders on it: a fixed-interval
 * sampler that interpolates, a variable-interval sampler keyed by rigidbody sleep state, and
 * per-tick logs of user states and user events. Each recorder is fed during recording through Add
 * or UpdateRecording and is read back on playback by absolute tick. It turns that tick into a
 * buffer position either by arithmetic or by binary search over stored ticks. The rigidbody
 * helper, state handler and event handler register with the global replay controller and clear
 * their buffers when it announces StartNewRecording. Once a buffer is full, each further add
 * replaces its oldest entry.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using DORNEMEX;

/**
	\brief A fixed-size, contiguous-memory circular buffer.
	\details Once the buffer is full, 'Add' overwrites the oldest element.  Elements are
	accessed by index from oldest to newest.
*/
class CircularBuffer<T> where T: class
{
    /// <summary>
    /// Backing storage; its length is the fixed capacity and does not change after construction.
    /// Reset leaves old references in place until they are overwritten.
    /// </summary>
    T[] m_list;
    /// <summary>
    /// Raw slot that the next Add writes; once the buffer is full it is also the raw slot of the
    /// oldest element.
    /// </summary>
    int m_wr;
    /// <summary>
    /// True once every slot has been filled; from then on Count() equals capacity and logical index
    /// 0 maps to m_wr.
    /// </summary>
    bool m_has_wrapped;
	public CircularBuffer(int n)
	{
		m_list=new T[n];
		Reset();
	}
	public void Reset()
	{
		m_wr=0;
		m_has_wrapped=false;
	}
	public enum AddResult {OverwrittenOldElement,Ordinary}
	/// <summary>
	/// The Add that fills the last free slot returns Ordinary and sets the wrapped flag; only later
	/// Adds, which replace the oldest element, return OverwrittenOldElement.
	/// </summary>
	public AddResult Add(T t)
	{
		m_list[m_wr]=t;
		m_wr=next_packet(m_wr);
		if(m_has_wrapped)
		{
			return AddResult.OverwrittenOldElement;
		}
		if(m_wr==0)
		{
			m_has_wrapped=true;
		}
		return AddResult.Ordinary;
	}
	public bool ContainsAnyElements()
	{
		// A buffer that has just been filled has m_wr back at 0, so the wrap flag must also be
		// checked to tell it from an empty one.
		return m_wr!=0||m_has_wrapped;
	}
	public int Count()
	{
		return get_packet_count();
	}
	/// <summary>
	/// Index 0 is the oldest element and Count()-1 the newest; get_packet_idx maps the logical
	/// index to a raw slot.
	/// </summary>
	public T GetByIndex(int idx)
	{
		DORNEMEXDebug.Assert(idx>=0);
		DORNEMEXDebug.Assert(idx<get_packet_count());
		DORNEMEXDebug.Assert(m_list[idx]!=null);
		return m_list[get_packet_idx(idx)];
	}
	public delegate int BinarySearchComparable<KeyT>(KeyT key,T o);
	/// <summary>
	/// Searches logical positions 0..Count()-1 and needs the elements ordered by key; f returns a
	/// negative value when key sorts before the element.
	/// </summary>
	public int BinarySearch<KeyT>(KeyT key,BinarySearchComparable<KeyT> f)
	{
		//Returns the index when found, otherwise the negated insertion position.
		int first=0;
		int last=Count();
		while(first<last)
		{
			int mid=(last+first)/2;
			int comparison=f(key,m_list[get_packet_idx(mid)]);
			if(comparison==0)
			{
				return mid;
			}
			if(comparison<0)
			{
				last=mid;
			}
			else
			{
				first=mid+1;
			}
		}
		// On a miss first and last meet at the insertion position, which is returned negated.
		return -last;
	}
	public delegate int GetTickFunc(T o);
	/// <summary>
	/// Returns the position of the newest element whose tick is at or before absolute_tick. It
	/// clamps to 0 before the first element and to Count()-1 after the last. The buffer must be
	/// non-empty.
	/// </summary>
	public int GetIndexByTick(int absolute_tick,GetTickFunc get_tick)
	{
		DORNEMEXDebug.Assert(ContainsAnyElements());
		DORNEMEXDebug.Assert(absolute_tick>=0);
		T t0=GetByIndex(0);
		if(absolute_tick<=get_tick(t0))
		{
			return 0;
		}
		T t1=GetByIndex(Count()-1);
		if(absolute_tick>=get_tick(t1))
		{
			return Count()-1;
		}
		// Reached only when the tick lies strictly between the first and last ticks, so a miss has
		// an insertion position of at least 1. Example with ticks 0, 6, 12 and tick 8: mid=1 gives
		// 8-6>0, so first=2; mid=2 gives 8-12<0, so last=2; the loop ends and -2 is returned.
		int r=BinarySearch(absolute_tick,(int k,T o)=>k-get_tick(o));
		if(r>=0)
		{
			return r;
		}
		// Insertion position minus one is the element just before the tick: in the example 2-1=1,
		// the entry at tick 6.
		int fr=-r;
		fr--;
		DORNEMEXDebug.Assert(fr>=0&&fr<Count());
		DORNEMEXDebug.Assert(fr<Count()-1);
		return fr;
	}
	
	//Index arithmetic helpers
	static int wrap_add(int idx,int adv,int n)
	{
		DORNEMEXDebug.Assert(adv>=0);
		DORNEMEXDebug.Assert(idx>=0);
		DORNEMEXDebug.Assert(n>0);
		return (idx+adv)%n;
	}
	int next_packet(int idx)
	{
		return wrap_add(idx,1,m_list.Length);
	}
	/// <summary>
	/// Maps a logical index (0 = oldest) to a raw slot. Before wrapping, slots fill from 0, so the
	/// two coincide; afterwards the oldest sits at m_wr. Example with capacity 4 after six adds:
	/// m_wr=2, so logical 0 is raw 2 and logical 3 is raw (2+3)%4=1.
	/// </summary>
	int get_packet_idx(int raw_idx)
	{
		if(!m_has_wrapped)
		{
			return raw_idx;
		}
		return wrap_add(m_wr,raw_idx,m_list.Length);
	}
	int get_packet_count()
	{
		if(!m_has_wrapped)
		{
			return m_wr;
		}
		return m_list.Length;
	}
}

/**
	\brief Records one packet every TICKS_PER_REPLAY_PACKET ticks and interpolates between
	packets on playback.
*/
class SingleObjectConstantRateInterpolatedReplayStream<ReplayPacket>
	where ReplayPacket:class,IMGIInterpolatable<ReplayPacket>
{
    /// <summary>
    /// Packets carry no tick: packet i belongs to tick m_start_tick+i*TICKS_PER_REPLAY_PACKET.
    /// </summary>
    CircularBuffer<ReplayPacket> m_buffer;
    /// <summary>
    /// Tick of the oldest stored packet, or -1 before the first Add after Reset.
    /// </summary>
    int m_start_tick;
    int m_prev_tick;
    const int TICKS_PER_SEC=60;
    const int TICKS_PER_REPLAY_PACKET=6;
    const int MAX_DURATION_MINUTES=30;
    const int MAX_DURATION_SEC=60*MAX_DURATION_MINUTES;
    /// <summary>
    /// 60*1800/6 = 18000 packets, which covers thirty minutes at sixty ticks per second before old
    /// packets are overwritten.
    /// </summary>
    const int MAX_PACKETS=TICKS_PER_SEC*MAX_DURATION_SEC/TICKS_PER_REPLAY_PACKET;
	public SingleObjectConstantRateInterpolatedReplayStream()
    {
		m_buffer=new CircularBuffer<ReplayPacket>(MAX_PACKETS);
		Reset();
    }
    public void Reset()
    {
		m_buffer.Reset();
		m_start_tick=-1;
		m_prev_tick=-1;
    }
    public bool ShouldAdd(int tick)
    {
		// The first tick after Reset is accepted and fixes the phase; after that only ticks a
		// whole multiple of 6 after m_start_tick qualify.
		return m_start_tick<0||(tick-m_start_tick)%TICKS_PER_REPLAY_PACKET==0;
    }
    public void Add(int tick,ReplayPacket rp)
    {
		DORNEMEXDebug.Assert(ShouldAdd(tick));
		if(m_start_tick<0)
		{
			m_start_tick=tick;
		}
		else
		{
			// No sampling tick may be skipped, because playback derives each packet's tick from
			// its position.
			DORNEMEXDebug.Assert(tick-m_prev_tick==TICKS_PER_REPLAY_PACKET);
			DORNEMEXDebug.Assert((tick-m_start_tick)%TICKS_PER_REPLAY_PACKET==0);
		}
		var add_result=m_buffer.Add(rp);
		if(add_result==CircularBuffer<ReplayPacket>.AddResult.OverwrittenOldElement)
		{
			// Dropping the oldest packet shifts every position down by one, so the start tick
			// moves forward one interval to keep the position-to-tick arithmetic right.
			m_start_tick+=TICKS_PER_REPLAY_PACKET;
		}
		m_prev_tick=tick;
    }
    public bool CanGet()
    {
		return m_buffer.ContainsAnyElements();
    }
    public ReplayPacket Get(int absolute_tick)
    {
		DORNEMEXDebug.Assert(CanGet());
		DORNEMEXDebug.Assert(absolute_tick>=0);
		// Example with m_start_tick 100 and absolute_tick 115: elapsed 15, packet_idx 2,
		// packet_tick 3, t 0.5, which is halfway between the packets for ticks 112 and 118.
		int elapsed=absolute_tick-m_start_tick;
		if(elapsed<=0)
		{
			//Cannot get before start
			return m_buffer.GetByIndex(0);
		}
		int packet_idx=elapsed/TICKS_PER_REPLAY_PACKET;
		// The last packet has no successor to blend toward, so positions at or beyond Count()-1
		// return it unchanged.
		if(packet_idx>=m_buffer.Count()-1)
		{
			//past end, so just return the last thing in the buffer
			return m_buffer.GetByIndex(m_buffer.Count()-1);
		}
		int packet_tick=elapsed%TICKS_PER_REPLAY_PACKET;
		float t=packet_tick/(float)TICKS_PER_REPLAY_PACKET;
		var a=m_buffer.GetByIndex(packet_idx);
		var b=m_buffer.GetByIndex(packet_idx+1);
		return a.Interpolate(b,t);
    }
}

/**
	\brief Records a packet whenever the status changes, and every TICKS_PER_REPLAY_PACKET
	ticks while awake.  Playback interpolates only between awake packets.
*/
class SingleObjectVariableRateInterpolatedReplayStream<Packet>
	where Packet:IMGIInterpolatable<Packet>
{
    /// <summary>
    /// Entries store their own tick because the gap between them varies; GetIndexByTick's binary
    /// search needs those ticks to increase with position.
    /// </summary>
    CircularBuffer<ReplayPacket> m_buffer;
    const int MAX_PACKETS=512;
    const int TICKS_PER_REPLAY_PACKET=6;
	public SingleObjectVariableRateInterpolatedReplayStream()
    {
		m_buffer=new CircularBuffer<ReplayPacket>(MAX_PACKETS);
    }
	public enum Status {Asleep,Awake,Unknown}
	/// <summary>
	/// Returns only Awake or Asleep; Unknown is reserved for a stream with no packet since Reset.
	/// </summary>
	public static Status GetRigidbodyStatus(Rigidbody rb)
	{
		bool awake=!rb.IsSleeping();
		if(awake)
		{
			return Status.Awake;
		}
		else
		{
			return Status.Asleep;
		}
	}
	class ReplayPacket
	{
		public int tick;
		public Status status;
		public Packet p;
		public ReplayPacket(int tick,Status status,Packet p)
		{
			this.tick=tick;
			this.status=status;
			this.p=p;
		}
	}
    /// <summary>
    /// Unknown differs from any real status, so the next ShouldAdd after Reset returns true.
    /// </summary>
    public void Reset()
    {
		m_buffer.Reset();
		m_status=Status.Unknown;
		m_prev_tick=-1;
    }
    Status m_status;
    int m_prev_tick;
    //The status change itself counts as being recordable.  There can be arbitrarily
    //many packets with the same status.
	public bool ShouldAdd(int tick,Status s)
	{
		DORNEMEXDebug.Assert(s!=Status.Unknown);
		if(s!=m_status)
		{
			return true;
		}
		// While the body is awake, a packet is due exactly 6 ticks after the previous one. A
		// sleeping body records nothing more until its status changes.
		return m_status==Status.Awake&&tick-m_prev_tick==TICKS_PER_REPLAY_PACKET;
	}
	public void Add(int tick,Status s,Packet rp)
	{
		DORNEMEXDebug.Assert(ShouldAdd(tick,s));
		DORNEMEXDebug.Assert(s!=Status.Unknown);
		m_buffer.Add(new ReplayPacket(tick,s,rp));
		m_prev_tick=tick;
		m_status=s;
	}
    public bool CanGet()
    {
		return m_buffer.ContainsAnyElements();
    }
    /// <summary>
    /// Finds the newest packet at or before absolute_tick by binary search; the buffer must be
    /// non-empty.
    /// </summary>
    public Packet Get(int absolute_tick)
    {
		int idx=m_buffer.GetIndexByTick(absolute_tick,o=>o.tick);
		var packet=m_buffer.GetByIndex(idx);
		// An asleep packet's pose is held rather than blended toward the next packet. The newest
		// packet has nothing to blend toward.
		if(packet.status==Status.Asleep||idx==m_buffer.Count()-1)
		{
			return packet.p;
		}
		var next=m_buffer.GetByIndex(idx+1);
		// Because gaps vary, t is measured against the actual gap. Example: packets at ticks 12
		// and 18 with tick 15 give t=3/6=0.5. A status change can be recorded fewer than 6 ticks
		// after the previous packet.
		float t=(absolute_tick-packet.tick)/(float)(next.tick-packet.tick);
		return packet.p.Interpolate(next.p,t);
    }
}
/**
	\brief Records a rigidbody's position and rotation and moves its transform to the
	recorded values during playback.
*/
class DORNEMEXRigidBodyReplayHelper:MonoBehaviour,IReplayableElement
{
	/// <summary>
	/// Created in Awake and reset whenever the replay controller announces StartNewRecording.
	/// </summary>
	SingleObjectVariableRateInterpolatedReplayStream<SimpleTransformReplayPacket> m_stream;
	Rigidbody m_rb;
	//Only position and rotation are recorded
	class SimpleTransformReplayPacket:IMGIInterpolatable<SimpleTransformReplayPacket>
	{
		public Vector3 position;
		public Quaternion rotation;
		public SimpleTransformReplayPacket(Vector3 pos,Quaternion rot)
		{
			position=pos;
			rotation=rot;
		}
		/// <summary>
		/// Quaternion.Lerp normalizes its result, so the blended rotation stays a unit quaternion.
		/// </summary>
		SimpleTransformReplayPacket IMGIInterpolatable<SimpleTransformReplayPacket>.Interpolate(SimpleTransformReplayPacket b,float t)
		{
			var a=this;
			var p=Vector3.Lerp(a.position,b.position,t);
			var r=Quaternion.Lerp(a.rotation,b.rotation,t);
			return new SimpleTransformReplayPacket(p,r);
		}
		public SimpleTransformReplayPacket(Transform src)
		{
			position=src.position;
			rotation=src.rotation;
		}
		public void UpdateTargetTransform(Transform dst)
		{
			dst.position=position;
			dst.rotation=rotation;
		}
	}
	/// <summary>
	/// The replay controller is not looked up here; hooking into it waits for the race relayer's
	/// late-start event.
	/// </summary>
	void Awake()
	{
		m_rb=GetComponent<Rigidbody>();
		m_stream=new SingleObjectVariableRateInterpolatedReplayStream<SimpleTransformReplayPacket>();
		MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnLateStart+=do_late_start;
	}
	void do_late_start()
	{
		var rc=DORNEMEXReplayController.GetGlobal();
		rc.StatusListener+=notify_replay_status;
		rc.Register(this);
	}
	void notify_replay_status(DORNEMEXReplayController.Mode mode)
	{
		if(mode==DORNEMEXReplayController.Mode.StartNewRecording)
		{
			m_stream.Reset();
		}
	}
	/// <summary>
	/// Samples the transform's world pose on each tick the stream reports as due.
	/// </summary>
	void IReplayableElement.UpdateRecording(int tick)
	{
		var status=SingleObjectVariableRateInterpolatedReplayStream<SimpleTransformReplayPacket>.GetRigidbodyStatus(m_rb);
		if(m_stream.ShouldAdd(tick,status))
		{
			m_stream.Add(tick,status,new SimpleTransformReplayPacket(transform));
		}
	}
	/// <summary>
	/// Nothing is applied until at least one packet has been recorded.
	/// </summary>
	void IReplayableElement.UpdatePlayback(int tick)
	{
		if(m_stream.CanGet())
		{
			var p=m_stream.Get(tick);
			p.UpdateTargetTransform(transform);
		}
	}
}

/**
	\brief Records user state changes by tick and, on playback, hands the state that was
	current at the played tick to a callback.
*/
class DORNEMEXReplayStateHandler<UserState>:IReplayableElement
	where UserState:class
{
	/// <summary>
	/// Holds only the ticks at which the state changed; playback reports the latest change at or
	/// before the played tick.
	/// </summary>
	CircularBuffer<StateChangeEvent> m_buffer;
	public delegate void UpdateUserStateFunc(UserState u);
	UpdateUserStateFunc m_update_us_f;
	/// <summary>
	/// Latest state pushed since the last UpdateRecording; several pushes before one recording
	/// update keep only the last.
	/// </summary>
	UserState m_pending_state;
	class StateChangeEvent
	{
		public int tick;
		public UserState p;
		public StateChangeEvent(int tick,UserState p)
		{
			this.tick=tick;
			this.p=p;
		}
	}
	void install_handlers()
	{
		var rc=DORNEMEXReplayController.GetGlobal();
		rc.StatusListener+=notify_replay_status;
		rc.Register(this);
	}
	void reset()
	{
		m_buffer.Reset();
		m_pending_state=default(UserState);
	}
	void notify_replay_status(DORNEMEXReplayController.Mode mode)
	{
		if(mode==DORNEMEXReplayController.Mode.StartNewRecording)
		{
			reset();
		}
	}
	int get_packet_idx_for_tick(int absolute_tick)
	{
		if(!m_buffer.ContainsAnyElements())
		{
			return -1;
		}
		return m_buffer.GetIndexByTick(absolute_tick,o=>o.tick);
	}
	void IReplayableElement.UpdateRecording(int tick)
	{
		if(m_pending_state!=null)
		{
			// The change is stamped with the tick of the recording update that consumes it, not
			// with the time of the push.
			m_buffer.Add(new StateChangeEvent(tick,m_pending_state));
			m_pending_state=default(UserState);
		}
	}
	void IReplayableElement.UpdatePlayback(int tick)
	{
		int idx=get_packet_idx_for_tick(tick);
		if(idx<0)
		{
			return;
		}
		// Called on every playback tick even when the state is unchanged. Before the first change,
		// the oldest recorded state is passed, because GetIndexByTick clamps to 0.
		m_update_us_f(m_buffer.GetByIndex(idx).p);
	}
	/// <summary>
	/// The handler registers with the global replay controller as soon as it is constructed, then
	/// starts empty.
	/// </summary>
	public DORNEMEXReplayStateHandler(int max_state_change_events,UpdateUserStateFunc f)
	{
		m_buffer=new CircularBuffer<StateChangeEvent>(max_state_change_events);
		m_update_us_f=f;
		install_handlers();
		reset();
	}
	public void PushStateChangeEvent(UserState u)
	{
		m_pending_state=u;
	}
}

/**
	\brief Replay provides ticks, but not all ticks are ticks on which events occur.
	This wrapper packages tick numbers and events together.
*/
class DORNEMEXReplayEventHandler<UserEvent>:IReplayableElement,IPauseListener
	where UserEvent:class
{
	/// <summary>
	/// Several events can share one tick; they are stored in the order they were added.
	/// </summary>
	CircularBuffer<Event> m_buffer;
	/// <summary>
	/// Events added since the last UpdateRecording, all flushed under that update's tick.
	/// </summary>
	List<UserEvent> m_pending;
	class Event
	{
		public int tick;
		public UserEvent e;
		public Event(int tick,UserEvent e)
		{
			this.tick=tick;
			this.e=e;
		}
	}
	public delegate void UserEventHandlerFunc(UserEvent u);
	UserEventHandlerFunc m_handleevent_f;
	void install_handlers()
	{
		var rc=DORNEMEXReplayController.GetGlobal();
		rc.StatusListener+=notify_replay_status;
		rc.Register(this);
		var pc=DORNEMEXPauseController.GetGlobal();
		pc.Register(this);
	}
	void reset()
	{
		m_buffer.Reset();
		m_pending.Clear();
	}
	void notify_replay_status(DORNEMEXReplayController.Mode mode)
	{
		if(mode==DORNEMEXReplayController.Mode.StartNewRecording)
		{
			reset();
		}
	}
	bool m_is_paused;
	void IPauseListener.NotifyPauseStatus(bool is_paused)
	{
		m_is_paused=is_paused;
	}
	void IReplayableElement.UpdateRecording(int tick)
	{
		for(int i=0;i<m_pending.Count;++i)
		{
			m_buffer.Add(new Event(tick,m_pending[i]));
		}
		m_pending.Clear();
	}
	void IReplayableElement.UpdatePlayback(int tick)
	{
		// While paused, no recorded events are dispatched.
		if(m_is_paused)
		{
			return;
		}
		if(!m_buffer.ContainsAnyElements())
		{
			return;
		}
		int idx=m_buffer.GetIndexByTick(tick,o=>o.tick);
		// Binary search can land on any of several entries with equal ticks, so step back to the
		// first of them. When no entry has this tick, the index points at a different tick and
		// nothing moves.
		while(idx>0&&m_buffer.GetByIndex(idx-1).tick==tick)
		{
			idx--;
		}
		// Dispatches each event stamped with exactly this tick, in recording order; if none match,
		// the first check breaks at once.
		for(;idx<m_buffer.Count();++idx)
		{
			var packet=m_buffer.GetByIndex(idx);
			if(packet.tick!=tick)
			{
				break;
			}
			m_handleevent_f(packet.e);
		}
	}
	public DORNEMEXReplayEventHandler(int max_events,UserEventHandlerFunc f)
	{
		m_pending=new List<UserEvent>();
		m_buffer=new CircularBuffer<Event>(max_events);
		m_handleevent_f=f;
		install_handlers();
		reset();
	}
	public void AddEvent(UserEvent e)
	{
		m_pending.Add(e);
	}
}
