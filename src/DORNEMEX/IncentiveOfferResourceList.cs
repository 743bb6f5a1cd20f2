/*
 * Creatable asset listing incentive offers, which its base class makes searchable by id once
 * enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace DORNEMEX
{
	[Serializable]
	[CreateAssetMenu( fileName = "New IncentiveOffer List.asset", menuName = "DORNEMEX/Career/Incentives/IncentiveOffer List" )]
	public class IncentiveOfferResourceList : IdResourceList<IncentiveOfferInfo, IIncentiveOfferInfo, IncentiveOfferId> {}
}
