/*
 * Id-keyed list over hot seat resources. It adds nothing beyond its base.
 */
using UnityEngine;



namespace DORNEMEX
{
    public class HotSeatList : IdDataList<HotSeatResourceList, HotSeatInfo, IHotSeat, HotSeatId>, IHotSeatList
	{
		public HotSeatList( HotSeatResourceList hsrl ) : base( hsrl ) {}
	}
}
