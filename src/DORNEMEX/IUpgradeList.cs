/*
 * An IDataList of upgrades keyed by UpgradeId that can also count upgrades of one type.
 */
namespace DORNEMEX
{
    public interface IUpgradeList : IDataList<global::IUpgradeInfo, global::UpgradeId>
    {
        int FindCountByUpgradeType(DORNEMEX.UpgradeData.UpgradeType upgrade_type);
    }
}
