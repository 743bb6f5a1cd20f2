/*
 * Looks up a car's garage setup and upgrades by car number, returning them through out parameters.
 */
namespace NHostData
{
    public interface ICarDataProvider
    {
        void GetSetupByCarNumber(out GarageSetup setup, int car_number);
        void GetUpgradesByCarNumber(out CarUpgrades up, int car_number);
    }
}
