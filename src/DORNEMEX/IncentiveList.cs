/*
 * Id-keyed list over incentive resources. It adds nothing beyond its base.
 */
namespace DORNEMEX
{
	public class IncentiveList : IdDataList<IncentiveResourceList, IncentiveInfo, IIncentiveInfo, IncentiveId>, IIncentiveList
	{
		public IncentiveList( IncentiveResourceList irl ) : base( irl ) {}
	}
}
