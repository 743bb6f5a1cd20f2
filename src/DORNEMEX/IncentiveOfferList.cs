/*
 * Id-keyed list over incentive offer resources. It adds nothing beyond its base.
 */
namespace DORNEMEX
{
	public class IncentiveOfferList : IdDataList<IncentiveOfferResourceList, IncentiveOfferInfo, IIncentiveOfferInfo, IncentiveOfferId>, IIncentiveOfferList
	{
		public IncentiveOfferList( IncentiveOfferResourceList erl ) : base( erl ) {}
	}
}
