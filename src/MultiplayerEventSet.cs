/*
 * Abstract ScriptableObject base for multiplayer event sets; subclasses supply the id, name,
 * description, single-event lock and event membership test.
 */
using UnityEngine;

// DORNEMEX
using DORNEMEX;

public abstract class MultiplayerEventSet : ScriptableObject, IMultiplayerEventSet
{
	public abstract string resourceId { get; }
	public abstract string setName { get; }
	public abstract string description { get; }
	public abstract bool ShouldLockToSingleEvent();
	public abstract bool ContainsEvent(IEventInfo ei);

}
