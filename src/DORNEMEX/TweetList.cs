/*
 * Tweet list over a tweet resource asset, using DataList without ids.
 */
using DORNEMEX;
using UnityEngine;

namespace DORNEMEX
{
	public class TweetList : DataList<TweetResourceList, TweetInfo, ITweetInfo>
	{
		public TweetList( TweetResourceList curl ) : base( curl )
		{
		}
	}
}
