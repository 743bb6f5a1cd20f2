/*
 * Holds upgrade ids with their mod amounts, yields car upgrades per track type, and passes its
 * contents in and out through an untyped save object.
 */
namespace DORNEMEX.GameState
{
	public interface IUpgradeCollection
	{
		bool HasUpgrade(UpgradeId upgrade);
		void AddUpgrade(UpgradeId upgrade, UpgradeModAmount upgrade_mod_amount);
		NHostData.CarUpgrades GetCarUpgrades(DORNEMEX.TrackData.TrackType track_type);
		
		object GetSaveData();
		bool NotifyLoad(object data);
	}

}
