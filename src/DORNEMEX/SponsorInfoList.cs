/*
 * Sponsor list built over a sponsor resource asset; it adds only a constructor and leaves lookups
 * to IdDataList.
 */
using System;
using DORNEMEX;

#region typdefs
using UnityEngine;
using UnityEngine.Audio;
using Object = System.Object;
#endregion

namespace DORNEMEX
{
	public class SponsorInfoList : IdDataList<SponsorInfoResourceList, SponsorInfo, ISponsorInfo, SponsorId>, ISponsorInfoList
	{
		public SponsorInfoList( SponsorInfoResourceList sirl ) : base( sirl )
		{
		}
	}
}
