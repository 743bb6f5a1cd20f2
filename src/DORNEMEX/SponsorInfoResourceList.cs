using System;
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX
{
	/// <summary>
	/// Asset holding sponsor entries, created from the DORNEMEX/Career/Sponsor Info List menu.
	/// </summary>
	[Serializable]
	[CreateAssetMenu( fileName = "New Sponsor Info List.asset", menuName = "DORNEMEX/Career/Sponsor Info List" )]
	public class SponsorInfoResourceList : IdResourceList<SponsorInfo, ISponsorInfo, SponsorId>
	{
	}
}
