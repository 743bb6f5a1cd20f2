/*
 * Builds the graphical objects the car simulation asks for, reading each car's entry from the
 * global CarList by index. Every car gets a shell from its appearance ID. Player cars also get a
 * cockpit parented to the shell, with the driver's uniform, steering wheel indices and a
 * per-chassis position nudge. Wheels are added to the wheel drawer from per-appearance wheel data.
 */
using UnityEngine;

using DORNEMEX;
using DORNEMEX.CarManager;

internal class CarGraphicalObjectCreator : ICarGraphicalObjectCreator
{
    public const float XFINITY_COCKPIT_NUDGE_Z = -0.105f;
    /// <summary>
    /// Adds the nudge to the cockpit's local position, so it must run after that position is reset
    /// to zero under the car.
    /// </summary>
    private static void adjust_cockpit_for_chassis(GameObject cockpit, ChassisId chassis)
    {
        IChassisInfo chassis_info = ChassisManager.GetChassisInfo(chassis);
        Transform t = cockpit.transform;
        Vector3 pos = t.localPosition;
        pos += chassis_info.GetMiscData().GetCockpitNudge();
        t.localPosition = pos;
    }

    GameObject ICarGraphicalObjectCreator.MakeCarShell(int car_idx)
    {
        CarList cars = CarList.GetGlobal();
        CarAppearanceId appearance_id = cars[car_idx].passport.appearance_id;

        GameObject go = CarManager.CreateSimCar(appearance_id, car_idx);

        // Only player cars get a cockpit; other shells are returned as created.
        if (cars[car_idx].IsPlayerCar())
        {
            CarInstancePlayer cip = go.AddComponent<CarInstancePlayer>();
            cip.SetCarNumber(car_idx);
            // The appearance supplies the cockpit, the chassis for the nudge and the driver's
            // uniform.
            ICarAppearance car_appearance = CarAppearanceManager.GetCarAppearance(appearance_id);
            GameObject cockpit = CarManager.CreateCockpit(car_appearance);
            Transform cockpit_xform = cockpit.transform;
            cockpit_xform.SetParent(go.transform);
            cockpit_xform.localPosition = Vector3.zero;
            cockpit_xform.localRotation = Quaternion.identity;
            adjust_cockpit_for_chassis(cockpit, car_appearance.chassis);

            DriverDashUniform ddu = cockpit.GetComponentInChildren<DriverDashUniform>();
            if (ddu != null)
            {
                ddu.SetUniform(car_appearance.uniform);
            }

            SteeringWheelController swc = DORNEMEXUtil.GetChildComponentInHierarchy<SteeringWheelController>(cockpit.transform);
            if(swc != null)
            {
                // The cast assumes every player car in CarList is a PlayerCarEntry.
                int player_idx = ((PlayerCarEntry)cars[car_idx]).player_idx;
                swc.SetCarIndex(car_idx, player_idx);
            }
            cip.SetCockpit(cockpit);
        }

        return go;
    }

    IGfxWheel ICarGraphicalObjectCreator.MakeCarWheel(int car_idx, int wheel_idx)
    {
        WheelInstanceData wheel_data = CarManager.GetWheelInstanceDataUsingCarAppearance(CarList.GetGlobal()[car_idx].passport.appearance_id, wheel_idx);
        return DORNEMEXWheelDrawer.Instance.AddWheel(wheel_data, car_idx);
    }
}
