/*
 * Tire skid manager: initialize with settings, add cars by index, update, destroy.
 */
namespace DORNEMEX
{
    public interface ISkidMaster
    {
        void Initialize(TireSkidSettings settings);

        void AddCar(int car_idx);

        void UpdateSkids();

        void Destroy();
    }
}
