/*
 * Showcase list built over a showcase resource asset, adding only a constructor here.
 */
using DORNEMEX;
using UnityEngine;

namespace DORNEMEX
{
	public class ShowcaseInfoList : IdDataList<ShowcaseInfoResourceList, ShowcaseInfo, IShowcaseInfo, ShowcaseId>, IShowcaseInfoList
	{
		public ShowcaseInfoList(ShowcaseInfoResourceList sirl) : base(sirl)
		{
		}
	}
}
