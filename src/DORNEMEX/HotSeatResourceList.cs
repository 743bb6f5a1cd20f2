/*
 * Creatable asset listing hot seat entries, which its base class makes searchable by id once
 * enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DORNEMEX
{
	[Serializable]
	[CreateAssetMenu( fileName = "New Hot Seat List.asset", menuName = "DORNEMEX/Career/Hot Seat List" )]
	public class HotSeatResourceList : IdResourceList<HotSeatInfo, IHotSeat, HotSeatId> {}
}
