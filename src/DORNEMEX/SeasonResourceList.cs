using System;
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX
{
	/// <summary>
	/// Asset holding season entries, created from the DORNEMEX/Season/Season List menu.
	/// </summary>
	[Serializable]
	[CreateAssetMenu( fileName = "New Season List.asset", menuName = "DORNEMEX/Season/Season List" )]
	public class SeasonResourceList : IdResourceList<SeasonInfo, ISeasonInfo, SeasonId>
	{
	}
}
