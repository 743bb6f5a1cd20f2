/*
 * Result object for the display settings handler, carrying the exit action and a selection of EXIT
 * or NONE.
 */
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_VisualSettings
{	
	public class Options_VisualSettingsReturn : HandlerReturn
  {
		public enum ReturnValue
    {
			EXIT,
      NONE,
		}
    public ReturnValue selection;

    public Options_VisualSettingsReturn(HandlerAction action_to_exit) : base(action_to_exit)
    {
    }
  }
}
