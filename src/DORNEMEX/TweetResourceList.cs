using System;
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX
{
	/// <summary>
	/// Asset holding tweet entries, created from the DORNEMEX/Career/Tweet List menu.
	/// </summary>
	[Serializable]
	[CreateAssetMenu( fileName = "New Tweet List.asset", menuName = "DORNEMEX/Career/Tweet List" )]
	public class TweetResourceList : ResourceList<TweetInfo, ITweetInfo>
	{
	}
}
