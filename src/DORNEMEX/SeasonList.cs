/*
 * Season list built over a season resource asset, adding only a constructor.
 */
using DORNEMEX;
using UnityEngine;

namespace DORNEMEX
{
	public class SeasonList : IdDataList<SeasonResourceList, SeasonInfo, ISeasonInfo, SeasonId>, ISeasonList
	{
		public SeasonList( SeasonResourceList srl ) : base( srl )
		{
		}
	}
}
