/*
 * Result object for the tab root handler, carrying the exit action and a selection of EXIT or
 * NONE.
 */
using DORNEMEX.UI.MachUI;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Options_TabRoot
{	
	public class Options_TabRootReturn : HandlerReturn
  {
		public enum ReturnValue
    {
			EXIT,
      NONE,
		}
    public ReturnValue selection;

    public Options_TabRootReturn(HandlerAction action_to_exit) : base(action_to_exit)
    {
    }
  }
} // Options_TabRoot
