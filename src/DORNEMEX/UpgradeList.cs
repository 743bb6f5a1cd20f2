/*
 * Upgrade list over an upgrade resource asset, adding a count by upgrade type.
 */
using DORNEMEX;
using UnityEngine;

namespace DORNEMEX
{
	public class UpgradeList : IdDataList<UpgradeResourceList, UpgradeInfo, IUpgradeInfo, UpgradeId>, IUpgradeList
	{
		public UpgradeList( UpgradeResourceList url ) : base( url )
		{
		}

	    public int FindCountByUpgradeType( UpgradeData.UpgradeType upgrade_type )
	    {
	        int num = 0;
	        // The foreach casts each element to UpgradeInfo; the count is 0 when no entry has the
	        // requested type.
	        foreach( UpgradeInfo ui in this )
	        {
	            if( ui.type == upgrade_type )
	            {
	                ++num;
	            }
	        }
	        return num;
	    }
	}
}
