/*
 * Creatable asset listing incentives, which its base class makes searchable by id once enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DORNEMEX
{
	[Serializable]
	[CreateAssetMenu( fileName = "New Incentive List.asset", menuName = "DORNEMEX/Career/Incentives/Incentive List" )]
	public class IncentiveResourceList : IdResourceList<IncentiveInfo, IIncentiveInfo, IncentiveId> {}
}
