using System;
using DORNEMEX;
using UnityEngine;
using System.Collections.Generic;

namespace DORNEMEX
{
	/// <summary>
	/// Asset holding upgrade entries, created from the DORNEMEX/Career/Upgrade List menu.
	/// </summary>
	[Serializable]
	[CreateAssetMenu( fileName = "New Upgrade List.asset", menuName = "DORNEMEX/Career/Upgrade List" )]
	public class UpgradeResourceList : IdResourceList<UpgradeInfo, IUpgradeInfo, UpgradeId>
	{
	}
}
