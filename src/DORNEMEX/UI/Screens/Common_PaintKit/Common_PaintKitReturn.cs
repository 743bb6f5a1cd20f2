/*
 * Result returned by Common_PaintKitHandler: the exit action, which of three outcomes happened
 * and, for SWITCH_SERIES_AND_MAKE only, the chassis and manufacturer to switch to.
 */
using UnityEngine;

using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_PaintKit
{
  public class Common_PaintKitReturn : HandlerReturn
  {
    public enum ReturnValue
    {
      EXIT,
      EXIT_AND_SAVED,
      SWITCH_SERIES_AND_MAKE
    }

    public ReturnValue selection;
    public ChassisId chassis_selected;
    public ManufacturerId mfr_selected;

    public Common_PaintKitReturn(HandlerAction action_to_exit) : base(action_to_exit)
    {
    }
  } // Common_PaintKitReturn
} // DORNEMEX.UI.Screens.Common_PaintKit
