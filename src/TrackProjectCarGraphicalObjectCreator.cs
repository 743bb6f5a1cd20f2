using UnityEngine;
using DORNEMEX;
using DORNEMEX.Types;

class TrackProjectCarGraphicalObjectCreator : ICarGraphicalObjectCreator
{
  GameObject ICarGraphicalObjectCreator.MakeCarShell(int car_idx )
  {
    // The chassis is read from the league current at call time, not from car_idx. Shell and wheels
    // follow whichever league is active when each is made.
    ChassisId chassisid = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.id;
    GameObject shell = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateCarShellForTrackProject(chassisid);

    return shell;
  }

  IGfxWheel ICarGraphicalObjectCreator.MakeCarWheel(int car_idx, int wheel_idx)
  {
    ChassisId chassisid = DORNEMEX.Types.InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().chassisInfo.id;
    GfxWheelBehaviour wheelgfx = DORNEMEXPhysicsPrefabWarehouse.GetGlobal().InstantiateCarWheelForTrackProject(chassisid);

    // We hate this fact, but we must make this extra transform heirarchical level
    // also, given there are DORNEMEXCarGfxAccess*.cpp files that in legacy physics REQUIRE that heirarchical
    // pattern. When all that is consolidated in the future the extra level can go away
    wheelgfx.gameObject.name = string.Format("Wheel{0} of Car{1:00}", wheel_idx, car_idx);
    // Wheels are parented under the runtime root, so they do not move with the shell. The name
    // pads the car index, e.g. wheel 2 of car 5 gives "Wheel2 of Car05".
    GameObject root = DORNEMEXProviderManager.GetGlobal().GetPhysXProvider().GetRootRuntimeTree();
    wheelgfx.transform.SetParent(root.transform);

    return wheelgfx;
  }
}
