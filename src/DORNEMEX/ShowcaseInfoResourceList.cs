using System;
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX
{
	/// <summary>
	/// Asset holding showcase entries, created from the DORNEMEX/Career/Showcase Info List menu.
	/// </summary>
	[Serializable]
	[CreateAssetMenu(fileName = "New Showcase Info List.asset", menuName = "DORNEMEX/Career/Showcase Info List")]
	public class ShowcaseInfoResourceList : IdResourceList<ShowcaseInfo, IShowcaseInfo, ShowcaseId>
	{
	}
}
