/// <summary>
/// Builds the race's field in the simulation, one car for each entry of the car list in car
/// number order.
/// </summary>
public static class DORNEMEXCarCreator
{
    public static void CreateCars(CarList cl)
    {
        for (int i = 0; i < cl.Count(); ++i) {
            CarEntry e = cl[i];
            var d = new PhysType.CarPhobConstructionData();
            d.car_idx = i;
            d.car_type = e.car_type;
            var player = e as PlayerCarEntry;
            d.is_player = player != null;
            d.player_idx = player != null ? player.player_idx : -1;
            PhysDLL.PhysicsCreateCar(d);
        }
    }
}
